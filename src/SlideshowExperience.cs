/*
 * Packs this experience's settings into a SlideshowData and hands it to the factory. The finished
 * GameObject comes back through HandleExperienceCreated.
 */
using Experience.SlideShow;
using UnityEngine;

public class SlideshowExperience : AExperience 
{
	private string[] imageURLs;
	private Vector4 region = Vector4.zero;
	private float aspectRatio;
	private float transitionInterval = 1;
	private float transitionDuration = 0.5f;
	private Color backgroundColor = Color.white;
	private bool allowSwipe;
	private bool touchPauseResumeDisabled;
	private EndOptions endOptions;

	/// <summary>
	/// Yields a target only when the end option is Redirect, and null otherwise.
	/// </summary>
	public override string Redirect { get { return endOptions.option == EndOptions.Option.Redirect ? endOptions.redirect : null; } }

	/// <summary>
	/// The slide image URLs are this experience's downloads.
	/// </summary>
	public override string[] Downloads { get { return imageURLs; } }

	protected override void Create ()
	{
		SlideshowExperienceFactory.CreateExperience(new SlideshowData(this.targetGameObject.transform, this.TargetSize, imageURLs, region, aspectRatio, 
			transitionInterval, transitionDuration, backgroundColor, allowSwipe, touchPauseResumeDisabled, endOptions), HandleExperienceCreated);
	}

	#region Nested Classes

	/// <summary>
	/// At the end of the slides, None stops, Replay loops back through a copy of the first slide,
	/// and Redirect calls ExperienceHandler.Redirect.
	/// </summary>
	public struct EndOptions
	{
		public enum Option
		{
			None,
			Replay,
			Redirect
		}
		public Option option;
		public string redirect;
	}
	#endregion
}
