/*
 * Describes a tappable image placed on a region of the target. It downloads the image when a URL
 * is set, and Create passes image, region and callback to LaunchButtonExperienceFactory, or
 * reports null when there is no image.
 */
using System;


using UnityEngine;

public class LaunchButtonExperience : AExperience
{
	private string imageURL;
	private string redirect;
	private Vector4 region;

	public LaunchButtonExperience()
	{
	}

	public LaunchButtonExperience(string imageURL, Vector4 region, string redirect)
	{
		this.imageURL = imageURL;
		this.redirect = redirect;
		this.region = region;
	}

	public override string Redirect 
	{
		get { return this.redirect; }
	}

	public override string[] Downloads
	{
		// Returns an empty array rather than null when there is no image.
		get { return String.IsNullOrEmpty(this.imageURL) ? new string[0] : new string[] {this.imageURL}; }
	}

	protected override void Create()
	{
		if(!string.IsNullOrEmpty(this.imageURL))
		{
			LaunchButtonExperienceFactory.CreateExperience(this.targetGameObject.transform, this.TargetSize, this.imageURL, this.region, this.HandleExperienceCreated);
		}
		else
		{
			this.HandleExperienceCreated(null);
		}
	}
}
