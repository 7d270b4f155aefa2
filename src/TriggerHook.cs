/// <summary>
/// Fire calls React on each linked ReactorHook, passing itself as the source.
/// </summary>
public class TriggerHook : NodeHook<ReactorHook> {

    public TriggerHook(BehaviorTreeNode node) : base(node, true) { }

    public void Fire() { foreach (ReactorHook hook in Hooks) { hook.React(this); } }
}
