/*
 * Lets registered objects pause, resume and reset. The controller adds one BehaviorHelper to each
 * object with a behavior, and the helper keeps two snapshots per component: a paused state, taken
 * in Awake and refreshed on every deactivation, and a reset state, taken in Start. Deactivation
 * stores and freezes the Animation speeds, the Animator speed and the AudioSource, and activation
 * restores them. ResetBehavior puts the transform back at once and copies each reset snapshot into
 * the paused slot, so the next activation resumes from the Start-time animation and audio state.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectState
{
	GameObject gameObject;
	public Vector3 localPosition;
	public Quaternion localRotation;
	public Vector3 localScale;
	public Transform parent;

	public GameObjectState(GameObject obj)
	{
		gameObject = obj;
		Store();
	}
    
	public void Store()
	{
		localPosition = gameObject.transform.localPosition;
		localRotation = gameObject.transform.localRotation;
		localScale = gameObject.transform.localScale;
		parent = gameObject.transform.parent;
	}

	public void Restore()
	{
		// The parent is set first so the stored local values are applied relative to it, not to
		// whatever parent the object has now.
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = localPosition;
		gameObject.transform.localRotation = localRotation;
		gameObject.transform.localScale = localScale;
	}
}

public class AnimationComponentState
{
	Animation animationComponent;
	/// <summary>
	/// Speed of each clip state by name, kept so a pause that zeroes the speeds can be undone.
	/// </summary>
	public Dictionary<string, float> animationSpeeds = new Dictionary<string, float>();
	public string animationPlaying = string.Empty;
	public float animationTime;

    public AnimationComponentState (Animation animationComponent)
    {
        this.animationComponent = animationComponent;
		Store(false);
	}

	public AnimationComponentState(AnimationComponentState state)
	{
		this.animationComponent = state.animationComponent;
		this.animationPlaying = state.animationPlaying;
		this.animationTime = state.animationTime;
		// The dictionary is copied, so storing into this copy leaves the source snapshot
		// unchanged.
		this.animationSpeeds = new Dictionary<string, float>(state.animationSpeeds);
	}

	public void Store(bool pause = true)
    {
        if(animationComponent != null)
        {
            foreach (AnimationState state in animationComponent)
            {
				// If more than one state is playing, the last one enumerated is recorded.
				if(animationComponent.IsPlaying(state.name))
				{
					animationPlaying = state.name;
					animationTime = state.normalizedTime;
				}
				if(animationSpeeds.ContainsKey(state.name))
				{
					animationSpeeds[state.name] = state.speed;
				}
				else
				{
					 animationSpeeds.Add(state.name, state.speed);
				}
				if(pause)
					state.speed = 0;
			}
		}
    }

	public void Update()
	{
		foreach(AnimationState state in animationComponent)
		{
			// While the component plays, records the first playing state and stops; when nothing
			// plays, the recorded clip is cleared so Restore will not restart it.
			if(animationComponent.isPlaying)
			{
				if(animationComponent.IsPlaying(state.name))
				{
					animationPlaying = state.name;
					animationTime = state.normalizedTime;
					break;
				}
			}
			else
			{
				animationPlaying = string.Empty;
			}
		}
	}

    public void Restore()
    {
        if(animationComponent != null)
        {
            foreach (AnimationState state in animationComponent)
            {
				// Only states seen by Store get their speed back, and only the recorded clip has
				// its normalized time set and is played again.
				if(animationSpeeds.ContainsKey(state.name))
				{
					state.speed = animationSpeeds[state.name];
	                if (animationPlaying == state.name)
	                {
	                    state.normalizedTime = animationTime;
	                    animationComponent.Play(state.name);
	                }
				}
            }
        }
    }
}

public class AnimatorComponentState
{
	Animator animator;
	float speed;

	public AnimatorComponentState(Animator animator)
	{
		this.animator = animator;
		Store(false);
	}

	public AnimatorComponentState(AnimatorComponentState state)
	{
		this.animator = state.animator;
		this.speed = state.speed;
	}

	public void Store(bool pause = true)
	{
		speed = animator.speed;
		if(pause)
			animator.speed = 0;
	}

	public void Restore()
	{
		animator.speed = speed;
	}
}

public class AudioSourceComponentState
{
	AudioSource source;
	bool playing;

	public AudioSourceComponentState(AudioSource source)
	{
		this.source = source;
		Store(false);
	}

	public AudioSourceComponentState(AudioSourceComponentState state)
	{
		this.source = state.source;
		this.playing = state.playing;
	}

	public void Store(bool pause = true)
	{
		playing = source.isPlaying;
		if(pause)
			source.Pause();
	}

	public void Restore()
	{
		// A source that was not playing when stored is left as it is.
		if(playing)
			source.Play();
	}
}

public class BehaviorHelper : BehaviorBase
{
	Animation animationComponent;
	Animator animatorComponent;
	AudioSource audioSourceComponent;


	GameObjectState gameobjectResetState;

	AnimationComponentState animationResetState;
	AnimationComponentState animationPausedState;

	AnimatorComponentState animatorResetState;
	AnimatorComponentState animatorPausedState;

	AudioSourceComponentState audioResetState;
	AudioSourceComponentState audioPausedState;

	void Awake()
	{
		// Registers in Awake so the helper joins the controller as soon as it is added.
		Register ();

		animationComponent = gameObject.GetComponent<Animation>();
		animatorComponent = gameObject.GetComponent<Animator>();
		audioSourceComponent = gameObject.GetComponent<AudioSource>();

		if(animationComponent != null)
		{
			// Taken with pause off, this snapshot only records the current state;
			// DeactivateBehavior later refreshes it and pauses.
			animationPausedState = new AnimationComponentState(animationComponent);
			animationComponent.cullingType = AnimationCullingType.BasedOnRenderers;
			animationComponent.cullingType = AnimationCullingType.AlwaysAnimate;
		}
		if(animatorComponent != null)
		{
			animatorPausedState = new AnimatorComponentState(animatorComponent);
		}
		if(audioSourceComponent != null)
		{
			audioPausedState = new AudioSourceComponentState(audioSourceComponent);
		}

	}

	void Start()
	{
		if(gameobjectResetState == null)
			gameobjectResetState = new GameObjectState(gameObject);
		if(animationComponent != null)
		{
			// Reset snapshots hold the state each component has at Start, and ResetBehavior
			// returns to them.
			animationResetState = new AnimationComponentState(animationComponent);
		}
		if(animatorComponent != null)
		{
			animatorResetState = new AnimatorComponentState(animatorComponent);
		}
		if(audioSourceComponent != null)
		{
			audioResetState = new AudioSourceComponentState(audioSourceComponent);
		}
	}

	public override void UpdateBehavior()
	{
		if(animationPausedState != null)
		{
			// Keeps the recorded clip and time current while live.
			animationPausedState.Update();
		}
	}

	public override void ResetBehavior ()
	{
		if(gameobjectResetState != null)
			gameobjectResetState.Restore();
		if(animationResetState != null)
			animationPausedState = new AnimationComponentState(animationResetState);
		if(animatorResetState != null)
			animatorPausedState = new AnimatorComponentState(animatorResetState);
		if(audioResetState != null)
			audioPausedState = new AudioSourceComponentState(audioResetState);
	}
	
	protected override void ActivateBehavior ()
	{
		if(animationPausedState != null)
			animationPausedState.Restore ();
		if(animatorPausedState != null)
			animatorPausedState.Restore();
		if(audioPausedState != null)
			audioPausedState.Restore();
		
		base.ActivateBehavior ();
	}
	
	protected override void DeactivateBehavior ()
	{
		base.DeactivateBehavior ();
		
		// Store defaults to pausing, so each component is recorded and then frozen.
		if(animationPausedState != null)
			animationPausedState.Store ();
		if(animatorPausedState != null)
			animatorPausedState.Store();
		if(audioPausedState != null)
			audioPausedState.Store();
	}
}
