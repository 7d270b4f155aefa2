/*
 * Declares a tree node that holds a note text and adds no hooks.
 */
using Newtonsoft.Json;

public class NoteNode : BehaviorTreeNode
{
	string text = null;
	
	public NoteNode() {
	
	}
}
