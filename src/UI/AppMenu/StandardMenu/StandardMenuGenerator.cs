using System.Collections.Generic;
using System.Linq;
using UI.AppMenu.StandardMenu.Elements;
using UI.Cards;
using UnityEngine;

namespace UI.AppMenu.StandardMenu
{
	public class Data
	{
		/// <summary>
		/// Path that contains the menu icons.
		/// </summary>
		private string iconResourcePath						= "_AppMenu/_Textures";

		/// <summary>
		/// Contains the list of groups to display within the standard menu.
		/// </summary>
		private Dictionary<int, ElementGroupData> groups	= new Dictionary<int, ElementGroupData>();

		/// <summary>
		/// Initialize the generator based on the groups data
		/// </summary>
		public void Init()
		{
			StandardMenuGenerator.Init(groups, iconResourcePath);
		}
	}

	/// <summary>
	/// Holds the menu configuration and the layout cursor shared by all headers and buttons while
	/// the menu is built.
	/// </summary>
	public static class StandardMenuGenerator
	{
		/// <summary>
		/// Contains all the menu groups.
		/// </summary>
		private static Dictionary<int, ElementGroupData> groups		= new Dictionary<int, ElementGroupData>();

		/// <summary>
		/// Returns the number of groups within the generator.
		/// </summary>
		public static int groupCount								{get {return groups.Count;}}

		/// <summary>
		/// Path containing the menu icons.
		/// </summary>
		private static string iconResourcePath								= null;

		/// <summary>
		/// Position value to track the current element location within projection space.
		/// </summary>
		private static float currentElementPosition					= 0.0f;

		/// <summary>
		/// Delay value used to track the next element delay within projection space.
		/// </summary>
		private static float currentElementDelay					= 0.0f;

		/// <summary>
		/// Initialize the generator.
		/// </summary>
		/// <param name="groups">List of group data used by the generator to setup the groups (headers and elements).</param>
		/// <param name="iconResourcePath">Path containing the menu icons.</param>
		public static void Init(Dictionary<int, ElementGroupData> groups, string iconResourcePath)
		{
			// The dictionary is kept by reference, not copied, so later changes to the passed
			// dictionary show in the menu.
			StandardMenuGenerator.groups = groups;
			StandardMenuGenerator.iconResourcePath = iconResourcePath;
		}

		/// <summary>
		/// Instantiate the menu
		/// </summary>
		/// <param name="branch">Branch used to instantiate the menu to</param>
		public static void Instantiate(ViewElementBranch branch)
		{
			// set the static values
			currentElementPosition	= -50.0f;
			// Headers and buttons set themselves up afterwards through SetupHeader and
			// SetupButton, which advance these two cursors in their own call order.
			currentElementDelay		= 0.0f;

			// create the header local branch
			float totalDelay = 0;
			foreach(KeyValuePair<int, ElementGroupData> data in groups)
			{
				// totalDelay adds 0.15 for every header and 0.1 for every button; two groups of
				// three buttons give 0.9.
				data.Value.Instantiate(branch, data.Key, ref totalDelay);
			}

			// generate the menu animation
			GenerateMenuAnimation(branch.GetComponent<Animation>(), totalDelay + ElementGroupData.headerAnimationLength);
		}

		/// <summary>
		/// Setup the header.
		/// </summary>
		/// <param name="header">Header to setup</param>
		public static void SetupHeader(StandardMenuHeader header)
		{
			// get the index
			int index = ElementGroupData.GetIndex(header);

			// check to see if the index was invalid
			if(index != -1)
			{
				// setup the header
				groups[index].SetupHeader(header, ref currentElementPosition, ref currentElementDelay);
			}
			else
			{
				Utilities.Log.Error("UI.AppMenu.StandardMenu.StandardMenuGenerator: SetupHeader: Failed to determine index of header");
			}
		}

		/// <summary>
		/// Setup the button.
		/// </summary>
		/// <param name="button">Button to setup</param>
		public static void SetupButton(StandardMenuButton button)
		{
			// get both indexes
			int parentIndex, elementIndex;
			ElementData.GetIndex(button, out parentIndex, out elementIndex);

			// check to see if the either index was invalid
			if(parentIndex != -1 && elementIndex != -1)
			{
				// setup the button
				groups[parentIndex].SetupButton(button, elementIndex, iconResourcePath, ref currentElementPosition, ref currentElementDelay);
			}
			else
			{
				Utilities.Log.Error("UI.AppMenu.StandardMenu.StandardMenuGenerator: SetupButton: Failed to determine index of button");
			}
		}

		/// <summary>
		/// Generates and instantiates the menu animation.
		/// </summary>
		/// <param name="animation">Root animation used to animate the menu</param>
		/// <param name="totalDelay">The total duration of the menu animation</param>
		private static void GenerateMenuAnimation(Animation animation, float totalDelay)
		{
			// Without the menu Animation component no outro is added to the menu, though the
			// groups have already been created.
			if(animation == null)
			{
				Utilities.Log.Error("UI.AppMenu.StandardMenu.StandardMenuGenerator: GenerateMenuAnimation: Could not locate the menu animation.");
				return;
			}

			// create the animation clip
			AnimationClip clip			= new AnimationClip();
			clip.name					= "outro";
			clip.wrapMode				= WrapMode.Once;

			// create the animation curve
			List<Keyframe> frames		= new List<Keyframe>();
			Keyframe keyframe			= new Keyframe(0, 1);
			keyframe.inTangent			= keyframe.outTangent = 0;
			frames.Add(keyframe);

			// A flat z curve whose only purpose is to give the clip a length that lasts until the
			// last close event has run.
			keyframe					= new Keyframe(totalDelay, 1);
			keyframe.inTangent			= keyframe.outTangent = 0;
			frames.Add(keyframe);

			clip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", new AnimationCurve(frames.ToArray()));

			// create the close branch event
			AnimationEvent animEvent	= new AnimationEvent();
			animEvent.functionName		= "CloseBranch";
			animEvent.time				= 0;

			// Groups are walked in reverse so the last group closes first; the event time grows by
			// each step's delay, so closing runs bottom to top.
			foreach(KeyValuePair<int, ElementGroupData> data in groups.Reverse())
			{
				data.Value.GetOutroEventTime(ref clip, ref animEvent, data.Key);
			}

			// add the animation clip
			animation.AddClip(clip, "outro");
		}
	}
}
