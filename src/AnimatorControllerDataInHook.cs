/// <summary>
/// Pulls AnimatorControllerNode transfer data from the connected out-hook when asked. GetValue
/// returns null when no out-hook is linked, so callers must handle a missing connection. The
/// one-argument constructor passes a null pusher.
/// </summary>
public class AnimatorControllerDataInHook : InHook<AnimatorControllerDataOutHook, AnimatorControllerNode.AnimatorControllerTransferData> {
    public AnimatorControllerDataInHook() { }
    public AnimatorControllerDataInHook(BehaviorTreeNode node) : this(node, null) { }
    public AnimatorControllerDataInHook(BehaviorTreeNode node, ValuePusher<AnimatorControllerNode.AnimatorControllerTransferData> pusher) : base(node, pusher, true) { }

    public override AnimatorControllerNode.AnimatorControllerTransferData GetValue() {
        if (Hook == null) return null;
        return Hook.GetValue();
    }
}
