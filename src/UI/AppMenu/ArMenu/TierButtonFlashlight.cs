using UnityEngine;
using Metaio;

namespace UI.AppMenu.ArMenu {
	/// <summary>
	/// Handles Toggling the Flashlight state.
	/// </summary>
	public class TierButtonFlashlight : MonoBehaviour {
		/// <summary>
		/// State of the Flashlight. The lable is set using this enum. The total is used to make toggling easier.
		/// </summary>
		private enum FlashlightState {
			Off = 0,
			On = 1,
			Total = 2
		}

		// Array of the two button image names.
		private static readonly string[] flashlightStateIconNames = { "iconFlashlight", "iconFlashlightActive" };

		// current state
		private static FlashlightState state = FlashlightState.Off;

		// Cached state of flash light availability.
		private static bool? _flashLightAvailable;
		/// <summary>
		/// Availability is probed once by switching the light off, and the result is cached for the
		/// life of the app.
		/// </summary>
		public static bool flashLightAvailable {
			get {
				if (!_flashLightAvailable.HasValue) 
					_flashLightAvailable = PluginFactory.CameraDevice.SetFlashlightEnabled(false);
				return _flashLightAvailable.Value;
			}
		}

		/// <summary>
		/// Register callbacks.
		/// </summary>
		public static void Init() {
			ApplicationManager.DoOnApplicationPause += DoOnApplicationPause;
			ApplicationManager.DoOnApplicationQuit += DeInit;
		}

		private TierButton button;

		void Start() {
			// link button
			button = GetComponent<TierButton>();
			// update button state
			button.Icon.spriteName = flashlightStateIconNames[(int)state];
			button.Icon.MakePixelPerfect();
		}
		void OnClick() {
			// Off becomes On; On wraps through Total back to Off.
			int num = ((int)state) + 1;
			state = (FlashlightState) num;
			if (num == (int)FlashlightState.Total)
				state = FlashlightState.Off;
			PluginFactory.CameraDevice.SetFlashlightEnabled(state == FlashlightState.On);
			button.Icon.spriteName = flashlightStateIconNames[(int)state];
			button.Icon.MakePixelPerfect();
			
		}
		void OnApplicationPause(bool pause) {
			// refresh button state on resume
			if (!pause && button != null) {
				button.Icon.spriteName = flashlightStateIconNames[(int)state];
				button.Icon.MakePixelPerfect();
			}
		}
		
		/// <summary>
		/// Removes call back.
		/// </summary>
		private static void DeInit() {
			// Both handlers are removed so a later Init does not subscribe them twice.
			ApplicationManager.DoOnApplicationQuit -= DeInit;
			ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
		}
		/// <summary>
		/// Turn off the light when we pause, otherwise it can get left on forever.
		/// </summary>
		/// <param name="pause">If set to <c>true</c> pause.</param>
		private static void DoOnApplicationPause(bool pause) {
			if (pause) {
				NotifyFlashlightIsOff();
			}
		}
		/// <summary>
		/// Sets the flash light state to the off value and disables the light, but keeps track of everything.
		/// </summary>
		private static void NotifyFlashlightIsOff() {
			// The light is switched off only if availability was already probed and is true;
			// otherwise nothing is done.
			if (_flashLightAvailable.HasValue && _flashLightAvailable.Value) {
				state =	FlashlightState.Off;
				PluginFactory.CameraDevice.SetFlashlightEnabled(state == FlashlightState.On);
			}
		}
	}
}
