/*
 * Debug helper that, once startTest is set, sends the configured message to each listed UI object
 * every frame. Each entry joins its path into a slash-separated hierarchy path for
 * GameObject.Find. Targets whose layer's NGUI camera is disabled are skipped.
 */
using UnityEngine;
#pragma warning disable
namespace UI.Debugging
{
	/// <summary>
	/// UI test.
	/// </summary>
	public class UITest : MonoBehaviour
	{
		[SerializeField]
		private int startIndex = 0;
		public bool startTest = false;

		[SerializeField]
		private string message = "OnClick";

		[System.Serializable]
		private class UITestElement
		{
			public string[] path = new string[0];

			public UITestElement() {}
			public UITestElement(string[] path)	{ this.path = path; }

			public GameObject gameObject
			{
				get
				{
					GameObject returnObject = null;

					// For example, { "Top Menu(Clone)", "Anchor" } becomes "Top
					// Menu(Clone)/Anchor". An empty path skips the search and returns null.
					string s = path.Length > 0 ? path[0] : string.Empty;
					for (int i = 1; i < path.Length; i++)
						s += "/" + path[i];
					if (!string.IsNullOrEmpty(s))
					{
						returnObject = GameObject.Find(s);
						if (!returnObject)
							Debug.LogWarning("Could not find: " + s);
					}

					return returnObject;
				}
			}
		}

		[SerializeField]
		private UITestElement[] tests =
			new UITestElement[]
			{
				new UITestElement(new string[] { "29 Share With Your Friends", "(Header)" }),
				new UITestElement(new string[] { "Top Menu(Clone)", "Anchor", "Standard Menu Button", "bg" }),
			};

		private void Update()
		{
			if (!startTest || tests.Length <= 0 || startIndex >= tests.Length)
				return;

			int i = startIndex;
			// Visits each test once, starting at startIndex and wrapping around. For example, with
			// 3 tests and startIndex 1 the order is 1, 2, 0.
			do
			{
				GameObject target = tests[i].gameObject;
				if (target)
				{
					Camera cam = NGUITools.FindCameraForLayer(target.layer);
					if (cam.enabled)
					{
						Debug.LogWarning(Time.frameCount + " Sending message to: " + target.name);
						target.SendMessage(message);
					}
				}
				if (++i >= tests.Length)
					i = 0;
			} while (i != startIndex);
		}
	}
}
