/*
 * Builds the touch controls for a media player from its touch and end options. It instantiates
 * control-set prefabs loaded from Resources, parents them under attach points created on demand on
 * the video transform, and wires button callbacks to the player's play, pause and reached-end
 * events. The constructor first sets up the object camera to receive 3D UI events on the GUI
 * layer. It then loads either the play/pause or the redirect control, an optional close button,
 * and either the end menu or automatic replay. Loaded prefabs are cached in a static array shared
 * by all menus, while attach points belong to each menu.
 */
using System;
using UnityEngine;
using VideoPlayerInternal;

namespace VideoPlayerInternal
{
    public class Menu
    {

        private enum AttachPoint
        {
            Middle = 0,
            TopRight,
            Total
        }

		/// <summary>
		/// Member names double as Resources prefab paths and instance names, so they must match the
		/// prefab names.
		/// </summary>
		private enum ControlSets
		{
			videoUITouchPlayPause = 0,
			videoUITouchEnd,
			videoUIEndMenu,
			videoUITouchRedirect,
			Total
		}

		private const string uiLayerName = "GUI (3D)";
        private static readonly GameObject[] prefabs = new GameObject[(int)ControlSets.Total];
		/// <summary>
		/// Indexed by ControlSets, one entry for each set before Total.
		/// </summary>
		private static readonly AttachPoint[] attachPointPositions = new[]
			{
				AttachPoint.Middle,
				AttachPoint.TopRight,
                AttachPoint.Middle,
                AttachPoint.Middle
			};

        private readonly MediaPlayer media;
        private readonly Transform videoTransform;
        private readonly Vector2 videoSize;
        /// <summary>
        /// Bit flags; a MenuButton is shown when all bits of its Type are set here.
        /// </summary>
        private readonly uint menuFlags;

        private readonly Transform[] attachPoints = new Transform[(int)AttachPoint.Total];

		public Menu(MediaPlayer media, Vector3 size, MediaExperience.TouchOptions touchOptions, MediaExperience.EndOptions endOptions)
        {
            this.media = media;
            this.videoTransform = media.transform;
			this.menuFlags = (uint)endOptions.menuOptions;

			EstablishValidCameraSetup();
			
            videoSize = size;
			if (touchOptions.option == MediaExperience.TouchOptions.Option.PlayPause)
			{
				// With the end menu enabled this passes false, so the play/pause button hides at
				// the end and returns on play.
				LoadTouchPlayPause(endOptions.option != MediaExperience.EndOptions.Option.Menu);
			}
			else if (touchOptions.option == MediaExperience.TouchOptions.Option.Redirect)
			{
				LoadTouchRedirect(media.GetComponent<BoxCollider>());
			}

			if (touchOptions.closeButton)
			{
				LoadCloseButton();
			}

			if (endOptions.option == MediaExperience.EndOptions.Option.Menu)
			{
				LoadEndMenu();
			}
			else if (endOptions.option == MediaExperience.EndOptions.Option.Replay)
			{
				EnableAutoReplay();
			}
		}

		private void EnableAutoReplay()
		{
			// Each time the end is reached, Play(true) is called on the player passed to the
			// event.
			media.RegisterForReachedEndEvent(videoPlayer => { videoPlayer.Play(true); });
		}

		private void LoadEndMenu()
        {
			Transform content = LoadControlSet(ControlSets.videoUIEndMenu);
			MenuButton[] buttons = content.GetComponentsInChildren<MenuButton>();
			// The prefab must hold one button per MenuOptions member; otherwise no end-menu button
			// is wired.
			int maxButtonCount = Enum.GetNames(typeof(MediaExperience.EndOptions.MenuOptions)).Length;
			if (buttons.Length != maxButtonCount)
			{
				Utilities.Log.Error(typeof(Menu).FullName + ": " + "LoadEndMenu: Could not locate all the buttons.");
				return;
			}

			// Sorting by Type makes the left-to-right layout follow the enum order.
			Array.Sort(buttons, (b1, b2) => b1.Type.CompareTo(b2.Type));

		    int enabledCount = 0;
		    // Clears the lowest set bit each pass, so the count is the number of set flags: 0b101
		    // gives 2.
		    for (uint currentMenuFlags = menuFlags; currentMenuFlags != 0; currentMenuFlags &= (currentMenuFlags - 1)) {
		        ++enabledCount;
		    }
		    MenuButton[] activeButtons = new MenuButton[enabledCount];

		    const float buttonSeparation = 0.25f;

		    for (int buttonIt = 0, activeBtnIt = 0; buttonIt < buttons.Length; buttonIt++)
			{
				MenuButton button = buttons[buttonIt];

				var show = (menuFlags & (uint)button.Type) == (uint)button.Type;
				button.gameObject.SetActive(show);

				if (show)
				{
				    activeButtons[activeBtnIt] = button;
					switch (button.Type)
					{
						case MediaExperience.EndOptions.MenuOptions.Exit:
							// Each lambda captures its loop iteration's own local button.
							button.Clicked += () =>
								{
									media.Back();
								};
							break;
						case MediaExperience.EndOptions.MenuOptions.Redirect:
							button.Clicked += () =>
								{
									button.Redirect();
								};
							break;
						case MediaExperience.EndOptions.MenuOptions.Replay:
							button.Clicked += () =>
								{
									media.Play(true);
								};
							break;
					}
                    // Centers the row: separation 0.25 with three active buttons gives x = -0.25,
                    // 0 and 0.25.
                    button.transform.localPosition = Vector3.right * (buttonSeparation * activeBtnIt++ - buttonSeparation * (enabledCount-1) * 0.5f);
				}
			}

            // End-menu buttons are disabled during playback and at load, and enabled only when the
            // end is reached.
            media.RegisterForPlayEvent(() =>
                {
                    for (int i = 0; i < enabledCount; ++i) {
                        activeButtons[i].enabled = false;
                    }
                });

            media.RegisterForReachedEndEvent(videoPlayer =>
                {
                    for (int i = 0; i < enabledCount; ++i) {
                        activeButtons[i].enabled = true;
                    }
                });
            for (int i = 0; i < enabledCount; ++i) {
                activeButtons[i].enabled = false;
            }
		}


		private void LoadCloseButton()
		{
			Transform content = LoadControlSet(ControlSets.videoUITouchEnd);
			Button button = content.GetComponentInChildren<Button>();
			if (button == null)
			{
				Utilities.Log.Error(typeof(Menu).FullName + ": " + "LoadCloseButton: Failed to locate the close button.");
				return;
			}

			// Each time it is enabled, the close button hides itself if the player cannot go back.
			button.Enabled += () =>
				{
					if (!media.CanGoBack())
					    button.gameObject.SetActive(false);
				};
			button.Clicked += () =>
				{
					media.Back();
				};
		}

		private void LoadTouchRedirect(BoxCollider colliderSource)
        {
            // Adds a new Button to the object holding the media's BoxCollider.
            Button button = colliderSource.gameObject.AddComponent<Button>();
			if (button == null)
			{
				Utilities.Log.Error(typeof(Menu).FullName + ": " + "EnableTouchRedirect: Failed to locate the redirect button.");
				return;
			}
			// Plain assignment replaces any Clicked handlers already set.
			button.Clicked = () =>
				{
					button.Redirect();
				};

            // Activation starts playback outside the editor; deactivation while playing redirects.
            button.Activated += () =>
                {
                    if (Application.isEditor)
                    {
						Utilities.Log.Debug(typeof(Menu).FullName + ": " + "LoadTouchPlayPause: Cannot play videos in editor");
                        return;
                    }

                    if (media.GetState() != AVideoPlayerHelper.MediaState.PLAYING)
                    {
                        media.Play(false);
                    }
                };
            button.DeActivated += () =>
                {
                    if (media.GetState() == AVideoPlayerHelper.MediaState.PLAYING)
                    {
                        button.Redirect();
                    }
                };
		}

        private void LoadTouchPlayPause(bool showPlayOnReachedEnd)
        {
			Transform content = LoadControlSet(ControlSets.videoUITouchPlayPause);
			Button button = content.GetComponentInChildren<Button>();
			if (button == null)
			{
				Utilities.Log.Error(typeof(Menu).FullName + ": " + "LoadTouchPlayPause: Failed to locate the button.");
				return;
			}
			// Activation starts playback when not playing; deactivation pauses a playing video and
			// logs when the pause fails.
			button.Activated += () =>
				{
					if (media.GetState() != AVideoPlayerHelper.MediaState.PLAYING)
					{
						media.Play(false);
					}
				};
			button.DeActivated += () =>
				{
					if (media.GetState() == AVideoPlayerHelper.MediaState.PLAYING)
					{
						if (!media.Pause())
						{
							Utilities.Log.Error(typeof(Menu).FullName + ": " + "LoadTouchPlayPause: Failed to pause video");
						}
					}
				};
			// The button shows its normal look while paused and the other look while playing; the
			// check below sets the initial look.
			media.RegisterForPauseEvent(() =>
				{
					button.ShowNormal(true);
				});

			media.RegisterForPlayEvent(() =>
				{
					button.ShowNormal(false);
				});

			if (media.GetState() == AVideoPlayerHelper.MediaState.PLAYING)
			{
				button.ShowNormal(false);
			}

			if (!showPlayOnReachedEnd)
			{
				media.RegisterForPlayEvent(() =>
					{
						button.gameObject.SetActive(true);
						button.ShowNormal(false);
					});

				media.RegisterForReachedEndEvent(videoPlayer =>
					{
						button.gameObject.SetActive(false);
					});
			}
        }

        /// <summary>
        /// After parenting, the instance's local transform is reset so it sits at the attach point.
        /// </summary>
        private Transform LoadControlSet(ControlSets controlSet)
        {
            var controlSetUI = GetControlSetInstance(controlSet);
			controlSetUI.parent = GetAttachPoint(attachPointPositions[(int)controlSet]);
			controlSetUI.MakeLocalIdentity();
			return controlSetUI;
        }

        /// <summary>
        /// Prefabs load once into the static cache; a missing prefab is logged and null is
        /// returned.
        /// </summary>
        private static Transform GetControlSetInstance(ControlSets controlSetPrefab)
        {
			if (prefabs[(int)controlSetPrefab] == null)
			{
				prefabs[(int)controlSetPrefab] = Resources.Load(controlSetPrefab.ToString()) as GameObject;
			}
			if (prefabs[(int)controlSetPrefab] == null)
			{
				Utilities.Log.Error(typeof(Menu).FullName + ": " + string.Format("GetControlSetInstance: Failed to load the video control set for the \"{0}\", make sure the prefab is in the resource folder.", controlSetPrefab.ToString()));
				return null;
			}

			GameObject instanceObj = UnityEngine.Object.Instantiate(prefabs[(int)controlSetPrefab]) as GameObject;
			instanceObj.name = controlSetPrefab.ToString();
			return instanceObj.transform;
        }

        private Transform GetAttachPoint(AttachPoint attachPoint)
        {
            if (attachPoints[(int) attachPoint] == null)
            {
                GameObject attachPointGO = new GameObject("Attach Point: " + attachPoint);
                attachPoints[(int) attachPoint] = attachPointGO.transform;
                attachPoints[(int) attachPoint].parent = videoTransform;
                // Scaled by the smaller video side and turned 180 degrees about Y; a 4×2 video
                // gives scale 2 and puts TopRight at (-2, 1, 0).
                attachPoints[(int) attachPoint].localScale = Vector3.one*Mathf.Min(videoSize.x, videoSize.y);
                attachPoints[(int)attachPoint].localRotation = Quaternion.Euler(Vector3.up*180);
                attachPoints[(int)attachPoint].localPosition = attachPoint == AttachPoint.Middle ? Vector3.zero : new Vector3(videoSize.x * -0.5f, videoSize.y * 0.5f, 0f);
            }
            return attachPoints[(int) attachPoint];
        }

        private void EstablishValidCameraSetup()
		{
			Camera container = ApplicationManager.ObjectCamera;
            if (container == null)
            {
				Utilities.Log.Error(typeof(Menu).FullName + ": " + "Establish Valid Camera Setup: Failed to find Object camera");
                return;
            }

            Camera cam = container.camera;
            if (cam == null)
            {
				Utilities.Log.Error(typeof(Menu).FullName + ": " + "Establish Valid Camera Setup: Failed to find camera of the Object camera");
                return;
            }

            UICamera uiCam = cam.GetComponent<UICamera>();
            if (uiCam == null)
            {
                uiCam = cam.gameObject.AddComponent<UICamera>();
            }
            uiCam.eventType |= UICamera.EventType.UI_3D;
            // NameToLayer returns -1 for an unknown layer, and masking with 31 keeps the shift in
            // range, turning -1 into layer 31.
            uiCam.eventReceiverMask = uiCam.eventReceiverMask | 1 << (LayerMask.NameToLayer(uiLayerName) & 31);
        }

    }
}
