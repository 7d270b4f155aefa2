/// <summary>
/// Pushes AnimatorControllerNode transfer data forward by handing the value to every linked in-hook
/// in Hooks, one after another. With no links, SetValue does nothing.
/// </summary>
public class AnimatorControllerDataOutHook : OutHook<AnimatorControllerDataInHook, AnimatorControllerNode.AnimatorControllerTransferData> {
    public AnimatorControllerDataOutHook() { }
    public AnimatorControllerDataOutHook(BehaviorTreeNode node, ValuePuller<AnimatorControllerNode.AnimatorControllerTransferData> puller) : base(node, puller, true) { }

    public override void SetValue(AnimatorControllerNode.AnimatorControllerTransferData value) {
        foreach (AnimatorControllerDataInHook i in Hooks) {
            i.SetValue(value);
        }
    }
}
