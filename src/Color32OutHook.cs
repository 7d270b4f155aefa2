/*
 * Color32 output open to many links. SetValue hands the color to each linked Color32InHook, which
 * calls its own node's pusher.
 */
using UnityEngine;

public class Color32OutHook : OutHook<Color32InHook, Color32> {
    public Color32OutHook() {
    }
    public Color32OutHook(BehaviorTreeNode node, ValuePuller<Color32> puller)
        : base(node, puller, true) {
    }

    public override void SetValue(Color32 value) {
        foreach (Color32InHook hook in Hooks) {
            hook.SetValue(value);
        }
    }
}
