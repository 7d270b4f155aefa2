using UnityEngine;
using System;

namespace UI.AppMenu.ArMenu {
	/// <summary>
	/// Button for ar menu tiers: Animates during closing.
	/// </summary>
	public class TierButton : MonoBehaviour {

		// Rotation animation per tier level.
		[SerializeField, EnumerateArray(typeof(TierLevel))] AnimationClip[] rotationClips = new AnimationClip[2];
		public UISprite Icon { get; private set; }

		public string ButtonName { get; private set; }
		public float targetLocalRotation;

		/// <summary>Time per frame to Lerp the animation state.</summary>
		private const float LERP_STRENGTH = 10f;
		private float animationLerp, currentRotation;
		private Transform rootTransform, transformCache;
		private TierLevel tierLevel;
		private Func<float> getGlobalRotation;

		private void Awake()
		{
			transformCache = transform;
			Icon = GetComponentInChildren<UISprite>();
			// Awake requires a UISprite in the children; without one this line throws.
			Icon.MakePixelPerfect();
		}
		private void Start()
		{
			// The button name comes from the parent object, not from this object.
			rootTransform = transformCache.parent;
			ButtonName = rootTransform.name;
			ATier tier = GetComponentInParent<ATier>();
			tierLevel = tier.Level;
			getGlobalRotation = () => tier.Rotation;
			// Registration happens in Start, after Awake has cached the icon, so the tier can read
			// the icon.
			tier.RegisterNewButton(this);
		}
		private void Update()
		{
			// Nothing animates until Start has bound the tier rotation.
			if (getGlobalRotation != null) rotation = NGUIMath.SpringLerp(rotation, targetRotation, LERP_STRENGTH, Time.deltaTime);
		}

		/// <summary>
		/// Tier Rotation, samples the rotation animation of this tier level at the clamped rotation.
		/// </summary>
		/// <value>The rotation.</value>
		private float rotation {
			get {
				return currentRotation;
			}
			set {
				currentRotation = value;
				// The clip is chosen by tier level, so rotationClips needs one entry per level;
				// the sample time is clamped to 0..1.
				gameObject.SampleAnimation(rotationClips[(int)tierLevel], Mathf.Clamp01(currentRotation));
			}
		}

		private float targetRotation {
			// The target rotation is the tier rotation plus this button's own offset.
			get { return getGlobalRotation() + targetLocalRotation; }
		}
	}
}
