/*
 * String output that passes each SetValue to every linked StringInHook. The node-only constructor
 * leaves its puller null.
 */
using UnityEngine;

public class StringOutHook : OutHook<StringInHook, string> {
    public StringOutHook() {

    }

    public StringOutHook(BehaviorTreeNode node)
        : this(node, null) { }
    public StringOutHook(BehaviorTreeNode node, ValuePuller<string> puller)
        : base(node, puller, true) {
    }

    public override void SetValue(string value) {
        foreach (StringInHook hook in Hooks) {
            hook.SetValue(value);
        }
    }
}
