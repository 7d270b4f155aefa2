/*
 * Takes a screenshot from a new, dedicated "ScreenShot" object that runs the capture coroutine,
 * optionally hiding the GUI camera so the UI is left out. Core supplies the filename. The callback
 * receives that filename after the capture completes and the GUI camera is re-enabled.
 * ScreenShotValues just carries a width, height and byte array.
 */
using UnityEngine;
using System.Collections;
using System;
using Utilities;

namespace UI.AppMenu.ArMenu
{
	public class ScreenShotValues
	{
		public ScreenShotValues(int width, int height, byte[] bytes)
		{
			this.width = width;
			this.height = height;
			this.bytes = bytes;
		}
		
		public readonly int width;
		public readonly int height;
		public readonly byte[] bytes;
	}
	
	public class ScreenShotTool : MonoBehaviour 
	{
		private bool deactivateGUICamera = false;
		private Action<string> finishedEvent = null;

		public static void TakeScreenShot(bool deactivateGUICamera, Action<string> finishedEvent)
		{
			GameObject go = new GameObject("ScreenShot");
			ScreenShotTool tool = go.AddComponent<ScreenShotTool>();
			tool.deactivateGUICamera = deactivateGUICamera;
			tool.finishedEvent = finishedEvent;

			// The coroutine runs on the new tool object, so it does not depend on the caller
			// staying alive.
			tool.StartCoroutine("TakeShot");
		}

		IEnumerator TakeShot()
		{
			// The lookup happens only when hiding is requested; a null camera skips both hiding
			// and restoring.
			Camera guiCamera = deactivateGUICamera ? NGUITools.FindCameraForLayer(LayerMask.NameToLayer("GUI")) : null;
			if (guiCamera != null)
				guiCamera.gameObject.SetActive(false);

			string filename = Core.GetTimestampedScreenshotFilename();
			Log.Debug("screenshot with filename: " + filename);

			yield return StartCoroutine(Core.TakeScreenShot(filename, () =>
			{
				if (guiCamera != null)
					guiCamera.gameObject.SetActive(true);
				if (finishedEvent != null)
					finishedEvent(filename);
			}));
		}
	}
}
