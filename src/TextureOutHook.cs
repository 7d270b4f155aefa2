/*
 * Texture output that can link to many inputs. SetValue forwards the texture to each linked
 * TextureInHook.
 */
using UnityEngine;

public class TextureOutHook : OutHook<TextureInHook, Texture> {
    public TextureOutHook() {

    }
    public TextureOutHook(BehaviorTreeNode node, ValuePuller<Texture> puller)
        : base(node, puller, true) {
    }

    public override void SetValue(Texture value) {
        foreach (TextureInHook hook in Hooks) {
            hook.SetValue(value);
        }
    }
}
