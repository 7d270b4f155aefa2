/*
 * Bool output that can link to many inputs. SetValue forwards the value to every linked
 * BoolInHook, whose pusher delivers it.
 */
using UnityEngine;

public class BoolOutHook : OutHook<BoolInHook, bool> {
    public BoolOutHook() {
    }
    public BoolOutHook(BehaviorTreeNode node, ValuePuller<bool> puller)
        : base(node, puller, true) {
    }

    public override void SetValue(bool value) {
        foreach (BoolInHook hook in Hooks) {
            hook.SetValue(value);
        }
    }
}
