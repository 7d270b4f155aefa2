/*
 * Describes an asset-bundle experience that lists what it must download, then asks
 * ARExperienceFactory to build its object under the target and waits for the callback. The
 * creating flag is set when a factory request starts and cleared in DoHandleExperienceCreated, so
 * further Create calls during a pending load start no second request.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class ARExperience : AExperience
{
	public string bundleURL;
	public Vector3? positionOverride;
	public Vector3? rotationOverride;
	public Vector3? scaleOverride;

	public string redirect;

	public VideoData[] videoURLs;

	private bool creating;

    public class VideoData
    {
        private string url;
        private bool streaming;

        public VideoData()
        {
        }

        public VideoData(string url, bool streaming)
        {
            this.url = url;
            this.streaming = streaming;
        }

        public string URL
        {
            get { return url; }
        }

        public bool Streaming
        {
            get { return streaming; }
        }
    }

	public ARExperience()
	{
	}

	public ARExperience(string bundleURL, VideoData[] videoURLs, Vector3? positionOverride, Vector3? rotationOverride, Vector3? scaleOverride, string redirect)
	{
		this.bundleURL = bundleURL;
		this.redirect = redirect;
		this.positionOverride = positionOverride;
		this.rotationOverride = rotationOverride;
		this.scaleOverride = scaleOverride;
		this.videoURLs = videoURLs;
	}

	public override string Redirect
	{
		get { return this.redirect; }
	}

	public override string[] Downloads
	{
		get
		{
			string[] bundleDownloadArray;
			if (this.videoURLs != null)
			{
				// Non-streaming video URLs come first and the bundle URL is appended last; e.g.
				// videos A (not streaming) and B (streaming) give [A, bundle].
				bundleDownloadArray = this.videoURLs.Where(videoData => !videoData.Streaming).Select(videoData => videoData.URL).ToArray();
				Array.Resize<string>(ref bundleDownloadArray, bundleDownloadArray.Length + 1);
				bundleDownloadArray[bundleDownloadArray.Length - 1] = this.bundleURL;
			}
			else
			{
				// With no video list the only download is the bundle itself.
				bundleDownloadArray = new string[] {this.bundleURL};
			}

			return bundleDownloadArray;
		}
	}

	protected override void Create()
	{
		if(!this.creating)
		{
			// An empty bundle URL completes at once with null, and the creating flag is left
			// unset.
			if(!string.IsNullOrEmpty(this.bundleURL))
			{
				this.creating = true;
				ARExperienceFactory.CreateExperience(this.analyticsExperience, this.analyticsDefaultParams, this.targetGameObject.transform, this.TargetSize,
					this.bundleURL, this.positionOverride, this.rotationOverride, this.scaleOverride, this.redirect, this.HandleExperienceCreated);
			}
			else
			{
				this.HandleExperienceCreated(null);
			}
		}
	}

	protected override void DoHandleExperienceCreated(GameObject experience)
	{
		this.creating = false;
	}

	protected override void DoDestory()
	{
		// Unity's overloaded == also reports true for an already destroyed object, so Destroy is
		// not called on it.
		if(gameObject == null)
		{
			return;
		}

		Object.Destroy(this.gameObject);
	}
}
