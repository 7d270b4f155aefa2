/*
 * Single-link string input that returns an empty string, not null, when unlinked. The node-only
 * constructor leaves no pusher, so values pushed to it are ignored.
 */
using UnityEngine;

public class StringInHook : InHook<StringOutHook, string> {
    public StringInHook() {

    }

    public StringInHook(BehaviorTreeNode node)
        : this(node, null) { }
    public StringInHook(BehaviorTreeNode node, ValuePusher<string> pusher)
        : base(node, pusher, false) {

    }

    public override string GetValue() {
        if (Hook == null) {
            return string.Empty;
        }
        return Hook.GetValue();
    }
}
