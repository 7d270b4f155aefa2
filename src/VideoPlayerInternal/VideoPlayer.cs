/*
 * Defines two NGUI-driven controls. Button toggles between Normal and Active on click, shows the
 * matching sprite and raises Activated or DeActivated, then Clicked. Enabling resets it to Normal
 * without events and turns its child sprites and collider back on. FadingButton fades its own
 * sprite in while hovered or pressed and out after a delay, and forwards clicks to a Button.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Vuforia;

namespace VideoPlayerInternal
{
	[RequireComponent(typeof(BoxCollider))]
	public class Button : MonoBehaviour , iExperienceHandlerSubscriber
	{
		/// <summary>
		/// Empty delegates by default, so they can be invoked without null checks; assigning null
		/// would make the invocation throw.
		/// </summary>
		public Action Clicked = ()=>{};
		public Action Activated = ()=>{};
		public Action DeActivated = ()=>{};
		public Action Enabled = ()=>{};

		/// <summary>
		/// Entry 0 is shown in Normal state and entry 1 in Active state; missing entries are
		/// tolerated.
		/// </summary>
		[SerializeField] private UISprite[] images = new UISprite[2];
		UISprite[] attachedImages = new UISprite[0];
		MenuButtonState state;
		ExperienceHandler handler;

		BoxCollider boxCollider;
		
		public bool Active { get { return state == MenuButtonState.Active; } }

		#region iExperienceHandlerSubscriber implementation
		public void Redirect() 
		{ 
			// Handler is null until SetExperienceHandler supplies an ExperienceHandler.
			handler.Redirect();
		}
		
		public void ShowNormal(bool normal) 
		{ 
			// Sets the field directly, bypassing the State setter, so no Activated or DeActivated
			// event fires.
			state = normal ? MenuButtonState.Normal : MenuButtonState.Active;
			SetTextures();
		}
		#endregion
		
		public void OnClick()
		{
			// Goes through the State setter, so the toggle raises Activated or DeActivated before
			// Clicked.
			State = state == MenuButtonState.Normal ? MenuButtonState.Active : MenuButtonState.Normal;
			Clicked();
		}
		
		#region iExperienceHandlerSubscriber implementation
		public void SetExperienceHandler (object obj)
		{
			// Any object that is not an ExperienceHandler leaves the handler null.
			handler = obj as ExperienceHandler;
		}
		#endregion
		
		void OnEnable()
		{
			ShowNormal(true);
			foreach(UISprite attachedImage in attachedImages)
			{
				attachedImage.enabled = true;
			}
			if(boxCollider != null)
			{
				boxCollider.enabled = true;
			}
			Enabled();
		}
		
		void OnDisable()
		{
			if(boxCollider != null)
			{
				boxCollider.enabled = false;
			}
			foreach(UISprite attachedImage in attachedImages)
			{
				attachedImage.enabled = false;
			}
		}

		void Awake()
		{
			// Due to the nested UISprites it is easier to enable and disable the all images instead of fiddling with there layers.
			attachedImages = GetComponentsInChildren<UISprite>();
			boxCollider = GetComponent<BoxCollider>();
		}
		
		MenuButtonState State
		{
			set
			{
				// Only an actual change updates the sprites and raises an event.
				if(state != value)
				{
					state = value;
					SetTextures();
					if(state == MenuButtonState.Active)
					{
						Activated();
					}
					else
					{
						DeActivated();
					}
				}
			}
		}
		
		enum MenuButtonState
		{
			Normal,
			Active
		}
		
		#region Private Methods
		
		private void SetTextures()
		{
			if(images.Length > 0 && images[0] != null)
			{
				images[0].gameObject.SetActive(state == MenuButtonState.Normal);   
			}
			if(images.Length > 1 && images[1] != null)
			{
				images[1].gameObject.SetActive(state == MenuButtonState.Active);
			}
		}
		
		#endregion
	}

	[RequireComponent(typeof(BoxCollider), typeof(UISprite))]
	public class FadingButton : MonoBehaviour
	{	
		[SerializeField] private float duration = 1;
		[SerializeField] private float delay;
		[SerializeField] private Button passClickMessageTo;
		
		private bool startedHover;
		private UISprite sprite;
		
		void OnEnable()
		{
			// A touch already over this object when it is enabled keeps the sprite fully visible;
			// otherwise it fades out.
			startedHover = UICamera.currentTouch != null && UICamera.currentTouch.current == this.gameObject;
			if(sprite == null)
			{
				sprite = GetComponent<UISprite>();
			}
			if(startedHover && sprite != null)
			{
				sprite.alpha = 1;
			}
			else
			{
				StartFade(false);
			}
		}

		void StartFade(bool value)
		{
			// Started by name so StopCoroutine("Fade") can cancel the running fade, leaving only
			// one fade at a time.
			StopCoroutine("Fade");
			StartCoroutine("Fade", value);
		}
		
		void OnHover(bool value)
		{
			// Hover and press share startedHover, so a repeat of the current state is ignored.
			if(sprite == null || startedHover == value || !gameObject.activeInHierarchy)
			{
				return;
			}
			startedHover = value;
			StartFade(value);
		}
		
		void OnPress(bool value)
		{
			if(sprite == null || startedHover == value || !gameObject.activeInHierarchy)
			{
				return;
			}
			startedHover = value;
			StartFade(value);
		}

		void OnClick()
		{
			if(passClickMessageTo != null)
			{
				passClickMessageTo.OnClick();
			}
		}
		
		/// <summary>
		/// This method is a general purpose method for fading the alpha of the sprite.
		/// </summary>
		/// <returns>The fade.</returns>
		/// <param name="visible">true to make the sprite visible, false to make it invisible.</param>
		private IEnumerator Fade(bool visible)
		{
			float targetAlpha = visible ? 1 : 0;
			// Alpha change per second: a duration of 0.5 gives a step of 2, a full fade in half a
			// second.
			float step = 1.0f / duration;

			// Pre delay stuff
			if(!visible && sprite.alpha == 1)
			{
				float currentDelay = 0;
				while(currentDelay != delay)
				{
					currentDelay = Mathf.Min(currentDelay + Time.deltaTime, delay);
					yield return new WaitForEndOfFrame();
				}
			}

			while(sprite.alpha != targetAlpha)
			{
				// Clamping to 0 or 1 lets the exact comparison end the loop.
				sprite.alpha = visible ?  Mathf.Min(sprite.alpha + (step * Time.deltaTime), 1) : Mathf.Max(sprite.alpha - (step * Time.deltaTime), 0);
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
