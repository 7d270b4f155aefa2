/*
 * Single-link Color32 input that reads from its linked Color32OutHook. When unlinked it yields a
 * default Color32, with every channel 0.
 */
using UnityEngine;

public class Color32InHook : InHook<Color32OutHook, Color32> {
    public Color32InHook() {

    }
    public Color32InHook(BehaviorTreeNode node, ValuePusher<Color32> pusher)
        : base(node, pusher, false) {
    }

    public override Color32 GetValue() {
        if (Hook == null) {
            return new Color32();
        }
        return Hook.GetValue();
    }
}
