/*
 * Manages named branches, each an empty child object under a trunk transform that loads a view
 * from a list of element paths. Setting elements first replaces any branch that has a running
 * transition, then plays a ViewTransition targeted at the branch by name. When a transition
 * finishes, an empty branch removes itself from the dictionary and is destroyed; a filled branch
 * stays and calls the finished callback with its name. Every setter does nothing while
 * ViewElementLoadingStatus.Disabled is set. OnEnable sets the default trunk, so it must run before
 * branches are created without a trunk name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using Utilities;

public class ViewElementBranch : MonoBehaviour 
{
	private Transform branchTrunk;

	private class SubBranch
	{
		public readonly string name;
		private Action<string> finishedMethod;
		private Action<SubBranch> removeFromTrunkMethod;

		private ViewTransition currentTransition = null;
		private bool destroyed = false;
		/// <summary>
		/// An empty list marks the branch as closing, so it is destroyed once its transition
		/// finishes.
		/// </summary>
		private string[] leafs = new string[0];

		public SubBranch(string name, Transform transform, Transform parent, Action<SubBranch> removeFromTrunkMethod)
		{
			this.name = name;
			this.transform = transform;
			// The object takes the branch name, which is also the name passed to
			// ViewTransition.Prepare as the target.
			this.transform.name = this.name;
			this.transform.parent = parent;
			this.removeFromTrunkMethod = removeFromTrunkMethod;
			this.transform.MakeLocalIdentity();
		}

		public Transform transform { get; private set; }
		public ViewTransition transition
		{
			get
			{
				return currentTransition;
			}
			set
			{
				// Any running transition is ended first, so its finish callback no longer reaches
				// this branch.
				ClearTransition();

				if(!destroyed)
				{
					currentTransition = value;
					if (currentTransition != null)
					{
						// The callback is wired before Play, so a finish that happens during Play
						// still reaches CheckBranch.
						currentTransition.on_finished = CheckBranch;
						currentTransition.Play(false);
					}
				}
			}
		}

		public void Destroy()
		{
			ClearTransition();

			if(transform != null)
			{
				// Unity destroys objects at the end of the frame, so the name is blanked to stop
				// the dying object from being found by name in the meantime.
				transform.name = string.Empty;
				UnityEngine.Object.Destroy(transform.gameObject);
				transform = null;
				// Calls RemoveBranch, which calls Destroy again; by then transform is null and the
				// callback has been cleared, so the second call does nothing.
				RemoveFromTrunk();
			}
		}

		public int leafCount { get { return leafs.Length; } }
		
		public void SetLeafs(string[] leafNames, System.Action<string> finishedMethod)
		{
			leafs = leafNames != null ? leafNames : new string[0];
			this.finishedMethod = finishedMethod;
		}
		
		private void ClearTransition()
		{
			if(currentTransition != null)
			{
				ViewTransition oldTransition = currentTransition;
				// Nulled before End, so a finish fired by End is ignored by CheckBranch's null
				// check.
				currentTransition = null;
				oldTransition.End();
				oldTransition.on_finished = null;
				oldTransition = null;
			}
		}
		
		private void RemoveFromTrunk()
		{
			if(removeFromTrunkMethod != null)
			{
				Action<SubBranch> method = removeFromTrunkMethod;
				removeFromTrunkMethod = null;
				method(this);
			}
		}
		
		private void CheckBranch()
		{
			// Ignores finishes from a transition that has already been replaced or cleared.
			if(currentTransition == null)
				return;
			currentTransition.on_finished = null;
			currentTransition = null;

			if(!destroyed)
			{
				// For example, CloseBranch("X") plays an empty view; when it finishes, "X" leaves
				// the dictionary, its callback receives "X", and then its object is destroyed.
				if(leafs.Length == 0)
					destroyed = true;
				
				if(destroyed)
					RemoveFromTrunk();

				Action<string> method = finishedMethod;
				finishedMethod = null;
				if(method != null)
					method(name);
			}

			if(destroyed)
				Destroy();

		}
	}

	/// <summary>
	/// One branch per name; the names are also the object names of the branch transforms.
	/// </summary>
	private Dictionary<string, SubBranch> branches = new Dictionary<string, SubBranch>();

	public Transform GetBranchTransform(string branchName)
	{
		return HasBranch(branchName) ? GetBranch(branchName).transform : null;
	}

	public void CloseBranch(string branchName)
	{
		SetBranchElements(branchName, new string[0]);
	}

	public void SetBranchElements(string branchName, string[] elements)
	{
		SetBranchElements(branchName, elements, null);
	}

	public void SetBranchElementsImmediate(string branchName, string[] elements)
	{
		// Same as SetBranchElements, but the transition is immediate and there is no finished
		// callback.
		if (ViewElementLoadingStatus.Disabled) {
            return;
		}

		SubBranch subBranch = GetBranch(branchName);
		subBranch = ClearSubBranchTransitions(subBranch);
		subBranch.SetLeafs(elements, null);
		subBranch.transition = ViewTransition.Prepare(View.FromElements(elements), ViewTransition.Intent.Immediate, subBranch.name);
	}
	
	public void SetBranchElements(string branchName, string[] elements, System.Action<string> finishedMethod)
	{
        if (ViewElementLoadingStatus.Disabled)
        {
            return;
        }

        SubBranch subBranch = GetBranch(branchName);
		subBranch = ClearSubBranchTransitions(subBranch);
		subBranch.SetLeafs(elements, finishedMethod);
		subBranch.transition = ViewTransition.Prepare(View.FromElements(elements), ViewTransition.Intent.Forward, subBranch.name);
	}

	public void SetBranchElements(string branchName, string[] elements, System.Action<string> finishedMethod, string trunkName)
	{
		if (ViewElementLoadingStatus.Disabled)
		{
			return;
		}

		// The named trunk is used only when the branch is created; if it is not found, the new
		// branch has no parent.
		SubBranch subBranch = GetBranch(branchName, trunkName);
		subBranch = ClearSubBranchTransitions(subBranch);
		subBranch.SetLeafs(elements, finishedMethod);
		subBranch.transition = ViewTransition.Prepare(View.FromElements(elements), ViewTransition.Intent.Forward, subBranch.name);
	}

	public bool HasBranch(string branchName)
	{
		return branches.ContainsKey(branchName);
	}

	public void CloseAllBranches(System.Action finishedMethod)
	{
		// Restarting cancels an earlier close-all wait, so its callback never runs.
		StopCoroutine("ProcessCloseAllBranches");
		StartCoroutine
			(
				"ProcessCloseAllBranches",
				finishedMethod != null ? finishedMethod : delegate { }
			);
	}

	protected virtual void DoOnEnable() {}

	void OnEnable() 
	{
		branchTrunk = this.transform;
		DoOnEnable();
	}

	private SubBranch ClearSubBranchTransitions(SubBranch subBranch)
	{
		// A branch with a running transition is destroyed and recreated empty, so the new elements
		// start from a fresh object.
		if(subBranch != null && subBranch.transition != null)
		{
			string leafName = subBranch.name;
			RemoveBranch(subBranch);
			subBranch = GetBranch(leafName);
		}
		return subBranch;
	}

	private IEnumerator ProcessCloseAllBranches(Action finishedMethod)
	{
		// Copied to an array because closing or removing branches changes the dictionary during
		// the loop.
		SubBranch[] branchArray = branches.Values.ToArray();
		
		foreach(SubBranch branch in branchArray)
		{
			// While view loading is disabled no transition can run, so the branch is removed directly.
			if (ViewElementLoadingStatus.Disabled)
				RemoveBranch(branch);
			else
				SetBranchElements(branch.name, new string[0]);
		}
		
		// Each closing branch leaves the dictionary when its transition finishes, so this waits
		// for all of them.
		while(branches.Count > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		
		finishedMethod();
	}
	
	private SubBranch GetBranch(string branchName)
	{
		return GetBranch(branchName, branchTrunk);
	}

	private SubBranch GetBranch(string branchName, string trunkName)
	{
		GameObject trunk = GameObject.Find(trunkName);
		if(!trunk)
		{
			Log.Warning("ViewElementBranch: GetBranch: Could not locate the desired branch");
		}
		return GetBranch(branchName, trunk ? trunk.transform : null);
	}

	private SubBranch GetBranch(string branchName, Transform trunk)
	{
		if (!branches.ContainsKey(branchName))
		{
			Transform branchTransform = new GameObject().transform;
			// The SubBranch constructor names and parents the new object, and receives
			// RemoveBranch as its own removal callback.
			branches.Add(branchName, new SubBranch(branchName, branchTransform, trunk, RemoveBranch));
		}
		return branches[branchName];
	}

	private void RemoveBranch(SubBranch subBranch)
	{
		if (subBranch == null)
			return;

		// A branch whose entry was already removed is still destroyed, which makes repeated calls
		// harmless.
		if(!string.IsNullOrEmpty(subBranch.name) && branches.ContainsKey(subBranch.name))
			branches.Remove(subBranch.name);

		subBranch.Destroy();
	}
}
