/*
 * Common base for media player factories. It stores size, URL and options, fixes rotation to
 * VIDEO_ROTATION and scales by the inverse of the parent's x lossy scale. Subclasses create a
 * named GameObject and a player and pass DoneLoading as the load callback. DoneLoading builds the
 * menu, applies the transforms, hides the object and completes creation.
 */
using System;


using Object = UnityEngine.Object;
using UnityEngine;

public abstract class MediaExperienceFactory : ExperienceFactory
{
	protected readonly Vector3 size;
	protected readonly string mediaURL;
	protected readonly MediaExperience.StartOptions startOptions;
	protected readonly MediaExperience.TouchOptions touchOption;
	protected readonly MediaExperience.EndOptions endOptions;

	protected static readonly Vector3 VIDEO_ROTATION = new Vector3(-90,180,0);

	/// <summary>
	/// E.g. a parent x scale of 2 gives a scale override of (0.5, 0.5, 0.5); an x scale of 0 passes
	/// null instead of dividing by zero.
	/// </summary>
	protected MediaExperienceFactory(Transform parent, Vector3 positionOverride, Vector2 targetSize, string mediaURL, Vector4 region, Vector3 size, MediaExperience.StartOptions startOptions, MediaExperience.TouchOptions touchOption, MediaExperience.EndOptions endOptions, Action<GameObject> callback) : base(parent, positionOverride, VIDEO_ROTATION, parent.lossyScale.x == 0 ? (Vector3?)null : Vector3.one / parent.lossyScale.x, callback)
	{
		this.size = size;
		this.mediaURL = mediaURL;
		this.startOptions = startOptions;
		this.touchOption = touchOption;
		this.endOptions = endOptions;
	}

	protected GameObject CreateMediaPlayerGameObject(string name)
	{
		GameObject go = 
		new GameObject(name);
		
		return go;
	}

	protected void AddCollider(GameObject mediaPlayerGo)
	{
		// Only the Redirect touch option gets a trigger box collider, and the object moves to the
		// layer named "GUI (3D)"; other options add nothing.
		if(this.touchOption.option == MediaExperience.TouchOptions.Option.Redirect)
		{
			BoxCollider collider = mediaPlayerGo.AddComponent<BoxCollider>();
			collider.isTrigger = true;
			mediaPlayerGo.layer = LayerMask.NameToLayer("GUI (3D)");
		}
	}

	protected void DoneLoading(MediaPlayer player)
	{
		// The menu is built for this player, and its instance is not kept here.
		new VideoPlayerInternal.Menu(player, this.size, this.touchOption, this.endOptions);

		this.ApplyTransformations(player.transform);
		// The object is hidden before handing it over, as in the other factories.
		player.gameObject.SetActive(false);
		this.creationFinished(player.gameObject);
	}
}
