/*
 * Single-link Color input. When no ColorOutHook is linked, it reports Color.white instead of a
 * zero color.
 */
using UnityEngine;

public class ColorInHook : InHook<ColorOutHook, Color> {
    public ColorInHook() {

    }
    public ColorInHook(BehaviorTreeNode node, ValuePusher<Color> pusher)
        : base(node, pusher, false) {

    }

    public override Color GetValue() {
        if (Hook == null) {
            return Color.white;
        }
        return Hook.GetValue();
    }
}
