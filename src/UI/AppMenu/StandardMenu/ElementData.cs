using UnityEngine;
using UI.AppMenu.StandardMenu.Elements;
using UI.Cards;

namespace UI.AppMenu.StandardMenu
{
	/// <summary>
	/// Configuration for one menu button: text, icon and whichever of view link, card column or web
	/// page it opens.
	/// </summary>
	public class ElementData
	{
		/// <summary>
		/// Appended to the button name to ensure the button name is unique so that it can be animated correctly.
		/// </summary>
		private const string BUTTON_NAME			= " Button";

		/// <summary>
		/// Path to the button to instantiate.
		/// </summary>
		private const string BUTTON_PATH		= "_StandardMenuElements/Element Button";

		/// <summary>
		/// Animation offset in order to ensure the animation is played in time with the element belongs to.
		/// </summary>
		private const float BUTTON_INTRO_DELAY	= 0.1f;

		/// <summary>
		/// Allow zoom value read from the CMS XML configuration
		/// </summary>
		private bool allowZoom;

		/// <summary>
		/// Allow pan value read from the CMS XML configuration
		/// </summary>
		private bool allowPan;

		/// <summary>
		/// Identifies if the web view should launch in an external browser
		/// </summary>
		private bool externalWebView;

		/// <summary>
		/// Text to display within the element - This is the key value for the text, not the actual text.
		/// </summary>
		private string textKey						= string.Empty;

		/// <summary>
		/// Name of the icon to display within the element.
		/// </summary>
		private string icon							= string.Empty;

		/// <summary>
		/// View key to link to within the app.
		/// </summary>
		private string linkView						= string.Empty;

		/// <summary>
		/// View containing the card column.
		/// </summary>
		private CardColumnType cardColumnType			= CardColumnType.Invalid;

		/// <summary>
		/// URL to link to within the web view control when linkView is set to the WebView key.
		/// </summary>
		private string webViewURL						= string.Empty;

		public override string ToString()
		{
			return string.Format("[ElementData: textKey={0}, icon={1}, linkView={2}, cardColumnType={3}, webViewURL={4}, allowZoom={5}, allowPan={6}, externalWebView={7}]", textKey, icon, linkView, cardColumnType, webViewURL, allowZoom, allowPan, externalWebView);
		}

		/// <summary>
		/// Returns the name of the branch within the element group projection.
		/// </summary>
		/// <param name="parentIndex">Index of the group</param>
		/// <param name="index">Index of the element within the group</param>
		/// <returns>Name of the branch</returns>
		public static string GetBranchName(int parentIndex, int index)
		{
			// For group 1 element 3 this gives "1:3 Button"; GetIndex parses the name back.
			return string.Format("{0}:{1}{2}", parentIndex, index, BUTTON_NAME);
		}

		/// <summary>
		/// Returns the index and parent index of the button.
		/// </summary>
		/// <param name="button">Button to get the index of</param>
		/// <param name="parentIndex">Index of the section containing the button</param>
		/// <param name="elementIndex">Index of the button</param>
		public static void GetIndex(StandardMenuButton button, out int parentIndex, out int elementIndex)
		{
			// default return values to identify an invalid index
			parentIndex = -1;
			// Both indices stay -1 unless the parent name splits into at least two parts around
			// ':'.
			elementIndex = -1;

			// check to make sure the button has a parent
			if(button.transform.parent == null) return;

			// remove the button name from the name of the parent
			string indexName							= button.transform.parent.name.Replace(BUTTON_NAME, string.Empty);

			// retrieve the both indices and parse
			string[] indices							= indexName.Split(new char[]{':'}, System.StringSplitOptions.RemoveEmptyEntries);
			// check to make sure we retrieved at least the element index
			if(indices.Length < 2) return;

			// parse both
			int.TryParse(indices[0], out parentIndex);
			// A part that fails to parse sets its index to 0 rather than leaving -1.
			int.TryParse(indices[1], out elementIndex);
		}

		/// <summary>
		/// Instantiates the element within the given branch.
		/// </summary>
		/// <param name="branch">Branch to instantiate the group to</param>
		/// <param name="parentIndex">Index of the group</param>
		/// <param name="index">Index of the element within the group</param>
		/// <param name="totalDelay">Offset used to ensure animations within group do not overlap with groups already loaded</param>
		public void Instantiate(ViewElementBranch branch, int parentIndex, int index, ref float totalDelay)
		{
			// append the branch with the local branch
			branch.SetBranchElements(GetBranchName(parentIndex, index), new[] { BUTTON_PATH });

			// update the delay to offset the next element
			totalDelay				+= BUTTON_INTRO_DELAY;
		}

		/// <summary>
		/// Populates the animation clip with the correct animation out events.
		/// </summary>
		/// <param name="animationClip">Animation clip to populate with an animation event</param>
		/// <param name="animEvent">Animation event to populate the animation clip with</param>
		/// <param name="groupIndex">Index of the group within the configuration</param>
		/// <param name="index">Index of the group animation clip to modify</param>
		public void GetOutroEventTime(ref AnimationClip animationClip, ref AnimationEvent animEvent, int groupIndex, int index)
		{
			// an animation event to close the branch used to animate out the button
			animEvent.stringParameter	= GetBranchName(groupIndex, index);			
			// The same event object is reused; AddEvent is given the current values, then the time
			// moves on by 0.1 for the next one.
			animationClip.AddEvent(animEvent);

			// update the animevent with the length of this button animation
			animEvent.time				+= BUTTON_INTRO_DELAY;
		}

		/// <summary>
		/// Setup the button and corresponding animations.
		/// </summary>
		/// <param name="button">The button to setup</param>
		/// <param name="iconResourcePath">Path containing the menu icons.</param>
		/// <param name="currentElementPosition">Current position of elements within projection space.</param>
		/// <param name="currentDelay">Current length of the intro animation.</param>
		public void SetupButton(StandardMenuButton button, string iconResourcePath, ref float currentElementPosition, ref float currentDelay)
		{
			// Text, icon and link come before the animation so a failed animation lookup still
			// leaves a usable button.
			SetupText(button);
			SetupIcon(button, iconResourcePath);
			SetupLink(button);

			// setup the animation clip appropriately
			ElementGroupData.GenerateAnimations(button, ref currentElementPosition, ref currentDelay, BUTTON_INTRO_DELAY);
		}

		#region Private Methods

		/// <summary>
		/// Setup the text of the button.
		/// </summary>
		/// <param name="button"></param>
		private void SetupText(StandardMenuButton button)
		{
			// setup the localization text
			UILocalize localize							= button.gameObject.GetComponentInChildren<UILocalize>(true);
			if(localize)
			{
				localize.key							= textKey;
				localize.value							= Localization.Get(textKey);
			}
			else
			{
				Utilities.Log.Error("UI.AppMenu.StandardMenu.ElementData: SetupButton: Failed to locate the UILocalize component within the button.");
			}
		}

		/// <summary>
		/// Setup the icon of the button.
		/// </summary>
		/// <param name="button"></param>
		private void SetupIcon(StandardMenuButton button, string iconResourcePath)
		{
			// setup the texture appropriately
			if(button.iconTexture != null)
			{
				// check to see if the path is valid
				if(!string.IsNullOrEmpty(icon))
				{
					// The icon is loaded from Resources as "path/icon", for example
					// "_AppMenu/_Textures/name".
					Texture2D texture		= Resources.Load<Texture2D>(string.Format("{0}/{1}", iconResourcePath, icon));
					if(texture != null)
					{
						button.iconTexture.mainTexture	= texture;
						button.iconTexture.MakePixelPerfect();
					}
					else
					{
						Utilities.Log.Error(string.Format("UI.AppMenu.StandardMenu.ElementData: SetupIcon: Failed to locate the texture within the resource folder {0} for the button {1}.", iconResourcePath, ToString()));
					}
				}
				else
				{
					// An empty icon name hides the icon instead of showing an empty texture.
					button.iconTexture.gameObject.SetActive(false);
				}
			}
			else
			{
				Utilities.Log.Error(string.Format("UI.AppMenu.StandardMenu.ElementData: SetupIcon: Failed to locate the component type UITexture"));
			}
		}

		/// <summary>
		/// Setup the link up appropriately.
		/// </summary>
		/// <param name="button"></param>
		private void SetupLink(StandardMenuButton button)
		{
			// check to see if we need to link it to a view
			if(!string.IsNullOrEmpty(linkView))
			{
				// setup the link as given
				button.linkView	= linkView;
			}

			// check to see if we need to link it to a column
			if(cardColumnType == default(CardColumnType) || cardColumnType == CardColumnType.Favorites || cardColumnType == CardColumnType.Offers)
			{
				// make sure the column has been setup, if not log an error
				if(CardManager.HasCardColumn(cardColumnType))
				{
					// setup the button with the card column
					button.cardColumnType	= cardColumnType;
				}
				else
				{
					Utilities.Log.Error(string.Format("UI.AppMenu.StandardMenu.ElementData: SetupButton: Button is set to open card column {0} and the CardManager does not have that column configured.", cardColumnType));
				}
			}

			// check to see if this button contains a webview link
			if(!string.IsNullOrEmpty(webViewURL))
			{
				// setup the webview with the url
				button.webViewSettings.webViewURL = DownloadSystem.PathDeserializer.Deserialize( webViewURL );
				// The zoom, pan and external browser settings are applied only when a web page URL
				// is set.
				button.webViewSettings.allowZoom = allowZoom;
				button.webViewSettings.allowPan = allowPan;
				button.webViewSettings.externalWebView = externalWebView;
			}
		}
		#endregion
	}
}
