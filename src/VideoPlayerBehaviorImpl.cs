using UnityEngine;
using System.Collections;
using System;

[RequireComponent(typeof(Renderer))]
public abstract class VideoPlayerBehaviorImpl : BehaviorBase, iExperienceHandlerSubscriber 
{	
	private class UnlitShader
	{
		public Shader Value
		{
			// When no shader is cached, it is looked up by name on every access.
			get { return unlitShaderValue != null ? unlitShaderValue : Shader.Find ("Unlit/Alpha Transparent");}
		}
		
		private Shader unlitShaderValue;
	}
	
	public enum VideoIdentifier
	{
		A = 0,
		B = 1,
		C = 2,
		D = 3,
		E = 4,
		F = 5,
	}

	[SerializeField]
	private VideoIdentifier identifier;
	
	[SerializeField]
	private int materialForVideoIndex;
	
	[SerializeField]
	private bool autoReplay;
	
	[SerializeField]
	private bool useDefaultShader = true;
	
	private static UnlitShader unlitShader = new UnlitShader ();

	// This the actual means by which the video will be played.
	private VideoPlayer player;
	
	// The ExperienceHandler will give us the url to the content to play, once the app system has pulled it down.
	private ExperienceHandler handler;
	
	public void Play( bool reset )
	{
		PlayInternal(reset);
	}
			
	public void Stop()
	{
		StopInternal();
	}	
	
	public void SetExperienceHandler( object obj )
	{
		SetExperienceHandlerInternal(obj);
	}
	
	protected override void ActivateBehavior ()
	{
		if( player == null )
		{
			player = GetComponent<VideoPlayer>();
			if( player == null )
			{
				player = gameObject.AddComponent<VideoPlayer>();
			}
		}

		// Started by name so that DeactivateBehavior's StopAllCoroutines can halt it.
		StartCoroutine ("Init");
	}
	
	protected override void DeactivateBehavior ()
	{
		StopAllCoroutines();
		
		if( player != null )
		{
			player.Pause();
		}
	}
	
	#region Internal
	
	private void PlayInternal( bool reset )
	{
		if( player != null )
		{
			// Stops any earlier StartPlaying first, so repeated Play calls never leave two waits
			// pending.
			StopCoroutine("StartPlaying");
			StartCoroutine( "StartPlaying", reset );
		}
	}
	
	private void StopInternal()
	{
		// Pause is only called while media is loaded and playing.
		if( player != null && player.MediaLoaded && player.GetState() == AVideoPlayerHelper.MediaState.PLAYING )
		{
			StopCoroutine("StartPlaying");
			player.Pause();
		}
	}

	private void SetExperienceHandlerInternal( object obj )
	{
		handler = obj as ExperienceHandler;
	}
	
	private IEnumerator Init()
	{
		// This is sanity check to ensure that the chosen material is in bounds.  If this triggers, we're in trouble.
		if( materialForVideoIndex >= renderer.materials.Length )
		{
			Utilities.Log.Error ( string.Format ("Video Player Behavior: Init: \"{0}\" The video was asked to play on the material of index {1} when there where only {2} materials on the renderer.", name, materialForVideoIndex, renderer.materials.Length), null);
			enabled = false;
			yield break;
		}
		
		bool validShader = true;
		
		// If we are not using the default shader, we want to ensure that the one on the chosen material is set up to be the
		// one that is played.
		if( !useDefaultShader )
		{
			if( renderer.materials[materialForVideoIndex] == null )
			{
				Utilities.Log.Error ( string.Format ("Video Player Behavior: Init: \"{0}\" The video was asked to play on the material that was null, setting shader to default.", name), null);
				validShader = false;
			}
			else if( !renderer.materials[materialForVideoIndex].HasProperty("_Alpha") )
			{
				Utilities.Log.Error ( string.Format ("Video Player Behavior: Init: \"{0}\" The video was asked to play on the material that's shader did not have a float member named \"_Alpha\" which is required by the system to fade is video player material when it loaded, setting shader to default.", name), null);
				validShader = false;
			}
		}
		
		// If the behavior indicated that we use a default material, or if the supplied material was unsuitable.
		if( ( useDefaultShader || !validShader ) && !player.MediaLoaded )
		{
			SetMaterialToUseDefaultShader();
		}
		
		// Wait until the handler has been set up by our host,
		while( handler == null )
		{
			yield return new WaitForEndOfFrame();
		}

		// Media that is already loaded, for example after a deactivate and reactivate, resumes
		// without a reset and is not loaded again.
		if( !player.MediaLoaded )
		{	
			// Grab using the cached video index.
			string localVideoUrl = handler.GetVideoUrlByIndex((int)identifier);
			
			// If we didn't find anything, warn and disable ourselves.
			if( String.IsNullOrEmpty(localVideoUrl) )
			{
				Utilities.Log.Error ( string.Format ("Video Player Behavior: Init: \"{0}\" The video url could not be found, ensure that the experience this is spawning from is an AR experience.", name), null);
				enabled = false;
				yield break;
			}
			
			// Load the video using our internal player component.
			player.RegisterForPlayEvent( SetTransform );
			player.RegisterForReachedEndEvent( ReachedEndOfVideo );
			player.Init( localVideoUrl, true, 0f, 0f, null, renderer.materials[materialForVideoIndex], null, null);
			PlayerPlay(true);
		}
		else
		{
			PlayerPlay(false);
		}
	}
	
	private void SetMaterialToUseDefaultShader()
	{
		// The material array is copied, changed and assigned back, because changing the returned
		// array alone does not alter the renderer.
		Material[] materials = renderer.materials;
		materials[materialForVideoIndex] = new Material( unlitShader.Value );
		renderer.materials = materials;
		renderer.materials[materialForVideoIndex].name = "Video Material";
		renderer.materials[materialForVideoIndex].shader = unlitShader.Value;
		// The material starts fully transparent, with "_Alpha" at 0.
		renderer.materials[materialForVideoIndex].SetFloat( "_Alpha", 0f );
	}
	
	private IEnumerator StartPlaying( bool reset )
	{
		while( !player.MediaLoaded )
		{
			yield return null;
		}
			
		PlayerPlay(reset);
	}
	
	private void PlayerPlay( bool reset )
	{
		// An analytics event is sent on every play, including each automatic replay. This reads
		// handler.Experience, so the handler must already be set.
		Utilities.Core.VideoPlayedEvent( handler.GetVideoUrlByIndex((int)identifier), handler.Experience.id, handler.Experience.TargetID, handler.Experience.ProjectID, handler.Experience.ContentID, false, (int)player.Length, AnalyticsKeys.App.Parameters.VIDEO_SERVICE_STUDIO );
		player.Play(reset);
	}
	
	private void SetTransform()
	{
	}
		
	private void ReachedEndOfVideo( MediaPlayer mediaPlayer )
	{
		if( autoReplay )
		{
			PlayerPlay(true);
		}
		else
		{
			ResetTransform(mediaPlayer);
		}
	}
	
	private void ResetTransform( MediaPlayer mediaPlayer )
	{		
	}
	
	#endregion Internal

}
