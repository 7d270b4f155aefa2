// State of a node's hook, shown by the tree editor.
public enum HookState
{
	Disabled,
	Enabled,
	Required,
	Connected,
}
