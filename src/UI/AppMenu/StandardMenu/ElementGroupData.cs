using System.Collections.Generic;
using System.Linq;

using UI.AppMenu.StandardMenu.Elements;

using UnityEngine;

namespace UI.AppMenu.StandardMenu
{
	/// <summary>
	/// Configuration for one menu group: a header text key and its buttons keyed by element index.
	/// </summary>
	public struct ElementGroupData
	{
		public const string resourcePath				= "_StandardMenuElements/";

		/// <summary>
		/// The path to the header within the element projections
		/// </summary>
		private const string headerPath					= resourcePath + "Element Header";

		/// <summary>
		/// Appended to the header name to ensure the name is unique so that is can be animated correctly.
		/// </summary>
		private const string headerName					= " Header";

		/// <summary>
		/// Animation offset in order to ensure the animation is played in time with the projection containing the group.
		/// </summary>
		private const float headerIntroDelay			= 0.15f;

		/// <summary>
		/// Shared value used to set when the element should bounce into view.
		/// </summary>
		private const float timeToBounceStart			= 0.33f;

		/// <summary>
		/// Shared value used to specify how long the elements should bounce into view.
		/// </summary>
		private const float bounceLength				= 0.25f;

		/// <summary>
		/// Length of the header intro and outro animation - minus the intro delay
		/// </summary>
		public static float headerAnimationLength		{get {return 0.58000004f;}}

		/// <summary>
		/// The text key for the group.
		/// </summary>
		private string textKey;

		/// <summary>
		/// List of elements to display within the group.
		/// </summary>
		private Dictionary<int, ElementData> elements;

		/// <summary>
		/// Returns a new instance of this object to the default state.
		/// </summary>
		/// <returns>Default instance</returns>
		public static ElementGroupData GetDefault()
		{
			return new ElementGroupData()
			{
				textKey				= string.Empty,
				elements			= new Dictionary<int, ElementData>()
			};
		}

		/// <summary>
		/// Returns the name of the branch within the header projection.
		/// </summary>
		/// <param name="index">Index of the element group</param>
		/// <returns>Name of the branch</returns>
		public static string GetBranchName(int index)
		{
			// For index 2 this gives "2 Header"; GetIndex strips " Header" back out to find 2.
			return index + headerName;
		}

		/// <summary>
		/// Returns the index of the header
		/// </summary>
		/// <param name="header">Header to get the index of</param>
		/// <returns>Index of the header</returns>
		public static int GetIndex(StandardMenuHeader header)
		{
			// Returns -1 when the header has no parent or the parent name is not an integer once "
			// Header" is removed.
			if(header.transform.parent != null)
			{
				string indexName = header.transform.parent.name.Replace(headerName, string.Empty);
				int index;
				if(int.TryParse(indexName, out index))
				{
					return index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Instantiates the group within the given branch.
		/// </summary>
		/// <param name="branch">Branch to instantiate the group to</param>
		/// <param name="index">Index of the group</param>
		/// <param name="totalDelay">Offset used to ensure animations within group do not overlap with groups already loaded</param>
		public void Instantiate(ViewElementBranch branch, int index, ref float totalDelay)
		{
			// append the branch with the local branch
			branch.SetBranchElements(GetBranchName(index), new[] { headerPath });

			// update the delay to offset the next header
			totalDelay += headerIntroDelay;
			
			// add the element data
			foreach(KeyValuePair<int, ElementData> pair in elements)
			{
				pair.Value.Instantiate(branch, index, pair.Key, ref totalDelay);
			}
		}

		/// <summary>
		/// Populates the animation clip with the correct animation out events.
		/// </summary>
		/// <param name="animationClip">Animation clip to populate with an animation event</param>
		/// <param name="animEvent">Animation event to populate the animation clip with</param>
		/// <param name="index">Index of the group</param>
		public void GetOutroEventTime(ref AnimationClip animationClip, ref AnimationEvent animEvent, int index)
		{
			// pad the elements with a close branch event
			foreach(KeyValuePair<int, ElementData> element in elements.Reverse())
			{
				element.Value.GetOutroEventTime(ref animationClip, ref animEvent, index, element.Key);
			}

			// an animation event to close the branch used to animate out the header
			animEvent.stringParameter = GetBranchName(index);			
			animationClip.AddEvent(animEvent);

			// update the animevent with the length of this header animation
			animEvent.time += headerIntroDelay;
		}

		/// <summary>
		/// Setup the header and corresponding animations.
		/// </summary>
		/// <param name="header">Header to setup</param>
		/// <param name="currentElementPosition">Current position of elements within projection space.</param>
		/// <param name="currentDelay">Current length of the intro animation.</param>
		public void SetupHeader(StandardMenuHeader header, ref float currentElementPosition, ref float currentDelay)
		{
			// setup the localization text
			UILocalize localize									= header.gameObject.GetComponentInChildren<UILocalize>(true);
			// A missing UILocalize is logged, but the animation is still generated so the layout
			// cursor keeps moving.
			if(localize)
			{
				localize.key									= textKey;
				localize.value									= Localization.Get(textKey);
			}
			else
			{
				Utilities.Log.Error("UI.AppMenu.StandardMenu.ElementGroupData: SetupHeader: Failed to locate the UILocalize component within the header.");
			}

			// setup the animation clip appropriately
			GenerateAnimations(header, ref currentElementPosition, ref currentDelay, headerIntroDelay);
		}

		/// <summary>
		/// Setup the element button and corresponding animations.
		/// </summary>
		/// <param name="button">The button to setup</param>
		/// <param name="elementIndex">Index of the element to the button data belongs to</param>
		/// <param name="iconResourcePath">Path containing the menu icons.</param>
		/// <param name="currentElementPosition">Current position of elements within projection space.</param>
		/// <param name="currentDelay">Current length of the intro animation.</param>
		public void SetupButton(StandardMenuButton button, int elementIndex, string iconResourcePath, ref float currentElementPosition, ref float currentDelay)
		{
			// make sure the index is in use
			if(elements.ContainsKey(elementIndex))
				elements[elementIndex].SetupButton(button, iconResourcePath, ref currentElementPosition, ref currentDelay);
		}

		/// <summary>
		/// Generate the element intro and outro animations.
		/// </summary>
		/// <param name="element">Target element</param>
		/// <param name="currentElementPosition">Current position of elements within projection space.</param>
		/// <param name="currentDelay">Current length of the intro animation.</param>
		/// <param name="introDelay">The offset value to apply to account for the window the intro animation is being played within.</param>
		public static void GenerateAnimations(MonoBehaviour element, ref float currentElementPosition, ref float currentDelay, float introDelay)
		{
			// Each failed lookup below returns before the cursor moves, so the next element takes
			// this element's slot.
			Animation animation								= element.GetComponent<Animation>();
			if(!animation)
			{
				Utilities.Log.Error("UI.AppMenu.StandardMenu.ElementGroupData: GenerateAnimation: Could not locate the Animation component.");
				return;
			}

			// Both the anchor and the animated child are found by name anywhere under the element;
			// the first depth-first match wins.
			string menuAnchorName							= GetRelativeNameHierarchyToTransform(element.transform, "Menu Anchor");
			Transform menuAnchorTransform					= string.IsNullOrEmpty(menuAnchorName) ? null : element.transform.FindChild(menuAnchorName);
			UIWidget menuAnchorWidget						= menuAnchorTransform != null ? menuAnchorTransform.GetComponent<UIWidget>() : null;
			if(!menuAnchorWidget)
			{
				Utilities.Log.Error("UI.AppMenu.StandardMenu.ElementGroupData: GenerateAnimation: Could not locate The menu anchor within the header.");
				return;
			}

			string elementName								= GetRelativeNameHierarchyToTransform(element.transform, "Element");
			if(string.IsNullOrEmpty(elementName))
			{
				Utilities.Log.Error(string.Format("UI.AppMenu.StandardMenu.ElementGroupData: GenerateAnimation: Could not locate a child with the name \"{0}\" in the header.", "Element"));
				return;
			}

			Transform elementTarget							= element.transform.FindChild(elementName);
			UIWidget elementWidget							= elementTarget != null ? elementTarget.GetComponent<UIWidget>() : null;
			if(!elementWidget)
			{
				Utilities.Log.Error("UI.AppMenu.StandardMenu.ElementGroupData: GenerateAnimation: Could not locate The element to animate within the header.");
				return;
			}

			// add the intro function
			GenerateIntro(ref currentElementPosition, ref currentDelay, introDelay, animation, menuAnchorWidget, elementName, elementWidget);
			
			// add the outro function
			GenerateOutro(animation, menuAnchorWidget, elementName, currentElementPosition);

			// update the current element position
			currentElementPosition -= elementWidget.height * 1.0f;
		}

		#region Private Methods

		/// <summary>
		/// Generate the outro animation.
		/// </summary>
		/// <param name="animation">Root of the animation</param>
		/// <param name="menuAnchor">Menu anchor widget used to determine where the element origin is</param>
		/// <param name="path">Relative path to the element to animate</param>
		/// <param name="currentElementPosition">The final position of the element</param>
		private static void GenerateOutro(Animation animation, UIWidget menuAnchor, string path, float currentElementPosition)
		{
			// add the outro that drops the element out of view
			List<Keyframe> frames				= new List<Keyframe>();
			float currentTime					= 0.0f;

			// add the starting position
			Keyframe keyframe					= new Keyframe(currentTime, currentElementPosition);
			// The outro starts at the element's resting y and falls to below the anchor height
			// over 0.33s.
			keyframe.outTangent = keyframe.inTangent	= 0;		
			frames.Add(keyframe);

			// add a bit of a delay within the animation
			currentTime							+= timeToBounceStart;

			// next frame starts the bounce down and off projection space
			keyframe							= new Keyframe(currentTime, -menuAnchor.height);
			frames.Add(keyframe);

			// add the animation
			AnimationCurve curve				= new AnimationCurve(frames.ToArray());
			// Smoothing the last key's tangents gives the drop its eased shape.
			curve.SmoothTangents(1, 0);
			// create the animation clip
			AnimationClip clip					= new AnimationClip();
			clip.name							= "outro";
			clip.wrapMode						= WrapMode.Once;
			clip.SetCurve(path, typeof(Transform), "localPosition.y", curve);

			// add the clip to the animation
			animation.AddClip(clip, "outro");
		}

		/// <summary>
		/// Generate the intro animation.
		/// </summary>
		/// <param name="currentElementPosition">The final position of the element</param>
		/// <param name="currentDelay">Current length of the intro animation.</param>
		/// <param name="introDelay">The offset value to apply to account for the window the intro animation is being played within.</param>
		/// <param name="animation">Root of the animation</param>
		/// <param name="menuAnchor">Menu anchor widget used to determine where the element origin is</param>
		/// <param name="path">Relative path to the element to animate</param>
		/// <param name="widget">Widget to animate within the animation</param>
		private static void GenerateIntro(ref float currentElementPosition, ref float currentDelay, float introDelay, Animation animation, UIWidget menuAnchor, string path, UIWidget widget)
		{
			// add the intro that bounces the element into view
			List<Keyframe> frames				= new List<Keyframe>();
			float currentTime					= 0.0f;

			// add the starting position
			Keyframe keyframe					= new Keyframe(currentTime, -menuAnchor.height);
			keyframe.inTangent = keyframe.outTangent	= 0;		
			frames.Add(keyframe);

			// add a bit of a delay within the animation
			currentTime							+= currentDelay;
			keyframe							= new Keyframe(currentTime, -menuAnchor.height);
			keyframe.inTangent = keyframe.outTangent	= 0;		
			frames.Add(keyframe);

			// update the delay
			currentDelay						+= introDelay;

			// next frame starts the bounce down into view
			currentTime							+= timeToBounceStart;
			keyframe							= new Keyframe(currentTime, currentElementPosition);
			frames.Add(keyframe);

			// finally animate the bounce for several frames to get the final bounce affect (final position will actually be the same for several frames)
			currentTime							+= bounceLength;
			keyframe							= new Keyframe(currentTime, currentElementPosition);
			keyframe.outTangent					= 0;		
			frames.Add(keyframe);

			// add the animation
			AnimationCurve curve				= new AnimationCurve(frames.ToArray());
			// Smoothing only the key where the element reaches its position forms the bounce, with
			// the final key holding it in place.
			curve.SmoothTangents(2, 0);
			// create the animation clip
			AnimationClip clip					= new AnimationClip();
			clip.name							= "intro";
			clip.wrapMode						= WrapMode.Once;
			clip.SetCurve(path, typeof(Transform), "localPosition.y", curve);

			// add the clip to the animation
			animation.AddClip(clip, "intro");
		}

		/// <summary>
		/// Recursively iterate through each child of the provided transform until the name is found. The entire path is then returned.
		/// </summary>
		/// <param name="transform">Transform to start parsing through</param>
		/// <param name="name">Target name within the transform</param>
		/// <returns>Relative path to the target transform</returns>
		private static string GetRelativeNameHierarchyToTransform(Transform transform, string name)
		{
			// loop through each child
			for(int i = 0; i < transform.childCount; ++i)
			{
				// Searching starts at the children, so the element itself is never matched, and
				// the path excludes its own name as FindChild expects.
				string path							= GetNameHierarchyOfTransform(transform.GetChild(i), name);
				if(!string.IsNullOrEmpty(path)) return path;
			}

			// child was not found
			return null;
		}
		
		/// <summary>
		/// Recursively iterate through each child of the target transform to get the entire name hierarchy.
		/// </summary>
		/// <param name="transform">Transform to start parsing through</param>
		/// <param name="name">Target name within the transform</param>
		/// <returns>Name hierarchy of the child</returns>
		private static string GetNameHierarchyOfTransform(Transform transform, string name)
		{
			if(name.Equals(transform.name))
			{
				return name;
			}
			
			// iterate through the children of this object
			for(int i = 0; i < transform.childCount; ++i)
			{
				// check the child to see if any of the children contain our name, if it does update the path and return it
				string path							= GetNameHierarchyOfTransform(transform.GetChild(i), name);
				// Builds a slash path from the matching descendant up; for a match two levels down
				// this gives "Parent/Element".
				if(!string.IsNullOrEmpty(path)) return transform.name + "/" + path;
			}
			
			// we did not find a concrete child
			return null;
		}	
		#endregion
	}
}
