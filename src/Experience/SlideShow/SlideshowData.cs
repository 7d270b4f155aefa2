/*
 * Carries the settings for one slide show from SlideshowExperience.Create to the factory and
 * SlideShowBehavior, without checking them. Every field is readonly and the two properties have
 * private setters, so values can only be set by the constructor.
 */
using UnityEngine;

namespace Experience.SlideShow
{
	public class SlideshowData 
	{

		#region Data Members

		public readonly Transform targetGameObject;
		public readonly string[] imageURLs;
		public readonly float aspectRatio;
		public readonly float transitionInterval;
		public readonly float transitionDuration;
		public readonly Color backgroundColor;
		public readonly bool allowSwipe;
		public readonly bool touchPauseResumeDisabled;
		/// <summary>
		/// A struct, so the end option and redirect string are copied in here.
		/// </summary>
		public readonly SlideshowExperience.EndOptions endOptions;

		#endregion

		#region Calculated Fields

		public Vector2 targetSize { get; private set; }
		public Vector4 region { get; private set; }

		#endregion

		public SlideshowData(Transform targetGameObject, Vector2 targetSize, string[] imageURLs, Vector4 region, float aspectRatio, float transitionInterval, float transitionDuration, Color backgroundColor, bool allowSwipe, bool touchPauseResumeDisabled, SlideshowExperience.EndOptions endOptions)
		{
			this.targetGameObject = targetGameObject;
			this.targetSize = targetSize;
			this.imageURLs = imageURLs;
			this.region = region;
			this.aspectRatio = aspectRatio;
			this.transitionInterval = transitionInterval;
			this.transitionDuration = transitionDuration;
			this.backgroundColor = backgroundColor;
			this.allowSwipe = allowSwipe;
			this.touchPauseResumeDisabled = touchPauseResumeDisabled;
			this.endOptions = endOptions;
		}
	}
}
