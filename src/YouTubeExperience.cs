/*
 * Describes a YouTube experience that downloads nothing and builds only an inactive placeholder
 * under the target. Activation logs the URL, then passes it with the id and the analytics target,
 * project and content ids to Presentations.PresentYoutubeWithURL. Redirect returns the same URL.
 */
using Utilities;


using UnityEngine;

public class YouTubeExperience : AExperience
{
	private string url;

	public YouTubeExperience()
	{
	}

	public YouTubeExperience(string id, string url)
	{
		this.id = id;
		this.url = url;
	}

	public override string Redirect
	{
		get { return this.url; }
	}

	public override string[] Downloads
	{
		get { return new string[0]; }
	}

	protected override void DoDestory()
	{
	}

	protected override void DoActivate()
	{
		Log.Debug("ACTIVITATE: " + this.url);
		Presentations.PresentYoutubeWithURL(this.url, this.id, this.analyticsDefaultParams.targetId, this.analyticsDefaultParams.projectId, this.analyticsDefaultParams.contentId);
	}

	protected override void Create()
	{
		GameObject go = new GameObject("YouTube Experience: " + this.url);
		// Parenting places the placeholder under the target, and it stays inactive until handed
		// over.
		go.transform.parent = this.targetGameObject.transform;
		go.SetActive(false);
		this.HandleExperienceCreated(go);
	}
}
