/// <summary>
/// Receiving end of a trigger. React runs the stored reaction with this hook and the hook that
/// fired.
/// </summary>
public class ReactorHook : NodeHook<TriggerHook> {

    protected Reaction reaction;

    public ReactorHook(BehaviorTreeNode node, Reaction reaction) : base(node, true) { this.reaction = reaction; }

    public void React(NodeHookBase hook) { reaction.Invoke(this, hook); }
}
