/*
 * Changes chapter by passing an integer from the "chapter" input to the tree's handler.
 */
using UnityEngine;
using Newtonsoft.Json;

public class ChangeChapterNode : BehaviorNode, iReactorNode {



	public ChangeChapterNode() {}

	protected override void SetupHooks()
	{
		base.SetupHooks();
		inputs.Add("chapter", new IntInHook(this, UpdateChapter));
	}

	public override void CheckRequirements()
	{
		inputs["chapter"].hookState = HookState.Required;
		base.CheckRequirements();
	}

	private void UpdateChapter(int chapter, NodeHookBase hook)
	{
		if (tree.handler != null)
		{
			// The handler gets one less than the input, so chapter 1 becomes ChangeChapter(0).
			tree.handler.ChangeChapter(chapter - 1);
		}
	}
}
