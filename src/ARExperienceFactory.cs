/*
 * Loads an asset bundle by URL, instantiates its main asset at the parent's position and rotation,
 * applies the base factory's override transforms, hides it and hands it to the callback. All the
 * work starts in the private constructor: the static CreateExperience only creates an instance,
 * and the constructor issues the IOManager request. The completion lambda calls InstantiateObject
 * on success. On a failed download or a null asset it completes with null and raises an error.
 * Analytics are logged after instantiation only when a reporter and parameters are present.
 */
using System;
using System.Diagnostics;
using Utilities;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

using UnityEngine;

public class ARExperienceFactory : ExperienceFactory
{
	private IAnalyticsExperience analyticsReporter;	
	/// <summary>
	/// Nullable so InstantiateObject can test HasValue before logging.
	/// </summary>
	private AnalyticsDefaultExperienceParameters? analyticsParameters;
	private string bundleURL;

	private ARExperienceFactory(IAnalyticsExperience analyticsReporter, AnalyticsDefaultExperienceParameters analyticsParameters, Transform parent, Vector2 targetSize, string bundleURL, Vector3? positionOverride, Vector3? rotationOverride, Vector3? scaleOverride, string redirect, Action<GameObject> callback) : base(parent, positionOverride, rotationOverride, scaleOverride, callback)
	{
		this.analyticsReporter = analyticsReporter;
		this.analyticsParameters = analyticsParameters;
		this.bundleURL = bundleURL;

		// Every error path below calls creationFinished(null) before raising its error.
		IOManager.GetAssetBundle(bundleURL, (data, url, error) =>
		{
			if(string.IsNullOrEmpty(error))
			{
                if (parent != null)
                {
                    if (data != null)
                    {
                        this.InstantiateObject(data);
                    }
                    else
                    {
                        this.creationFinished(null);
                        ErrorSystem.RaiseHardError(new UnityException("AR Experience Factory: Asset Bundle NULL"),
                            GlobalDataKeys.ErrorKeys.BUNDLE_ERROR);
                    }
                }
			}
			else
			{
				this.creationFinished(null);
				// Ordinal comparison: only the exact cancel key counts as a cancellation, which
				// raises a soft error; any other error text raises a hard download error.
				if(string.Compare(error,GlobalDataKeys.IO.CANCELED, StringComparison.Ordinal) != 0)
				{
					ErrorSystem.RaiseHardError(new UnityException("AR Experience Factory: Load Local File Failed: " + error), GlobalDataKeys.ErrorKeys.DOWNLOAD_ERROR);
				}
				else
				{
					ErrorSystem.RaiseSoftError(new UnityException("AR Experience Factory: Load Local File Failed: " + error));
				}
			}
		}, true);
	}

	public static void CreateExperience(IAnalyticsExperience analyticsReporter, AnalyticsDefaultExperienceParameters analyticsParameters,
        Transform parent, 
        Vector2 targetSize, 
        string bundleURL,
        Vector3? positionOverride,
        Vector3? rotationOverride,
        Vector3? scaleOverride,
        string redirect,
        Action<GameObject> callback) 
	{
		new ARExperienceFactory(analyticsReporter, analyticsParameters, parent, targetSize, bundleURL, positionOverride, rotationOverride, scaleOverride, redirect, callback);
	}

	private void InstantiateObject(Object mainAsset)
	{
		GameObject go = null;
		// A parent that has gone since the request began skips instantiation and falls through to
		// completing with null.
		if(parent != null)
		{
            Stopwatch sw = Stopwatch.StartNew();
			try
			{

				// Instantiation and the transform overrides run inside the try, so any exception
				// raises a hard bundle error and ends in the cleanup below.
				go = Object.Instantiate(mainAsset, this.parent.transform.position, this.parent.transform.rotation) as GameObject;
				this.ApplyTransformations(go.transform);

				// The object is handed over inactive; turning it on is left to the receiver.
				go.SetActive(false);

				this.creationFinished(go);

                // Milliseconds become seconds for analytics, e.g. 1500 ms gives 1.5.
                float assetLoadTime = (float) (sw.ElapsedMilliseconds * 0.001);
                string assetLoadURL = String.IsNullOrEmpty(bundleURL) ? "null" : bundleURL;
                string targetName = "[Target: Name=" + parent.name + "]";
                ProfileReport.Report(ProfileReport.ProfileType.TargetToInstatiate, ProfileReport.ProfileFlag.End, targetName);

                if (this.analyticsReporter != null && this.analyticsParameters.HasValue)
                {
                    this.analyticsReporter.LogExperienceInstantiationFinished(this.analyticsParameters.Value, assetLoadURL, assetLoadTime);
                }

				// Returning here skips the cleanup below, which only runs for a missing parent or
				// a caught exception.
				return;
			}
			catch(Exception e)
			{
				ErrorSystem.RaiseHardError(new UnityException("AR Experience Factory: Asset Bundle Instantiation Failed: " + e.Message), GlobalDataKeys.ErrorKeys.BUNDLE_ERROR);
			}
		}

		// Unity's implicit bool is false for null or destroyed objects, so only a real partial
		// instance is destroyed.
		if(go)
		{
			Object.Destroy(go);
		}

		this.creationFinished(null);
	}
}
