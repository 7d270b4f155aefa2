/// <summary>
/// On react, asks the tree's handler for a video URL, passing the identifier enum's numeric value
/// as an index, and has the handler play that URL full screen; nothing happens when the tree has no
/// handler.
/// </summary>
public class FullscreenVideoReactorNode : BehaviorNode, iReactorNode
{
    public NodeEnumTypes.VideoIdentifier identifier;

    public FullscreenVideoReactorNode() : base() {

    }

    protected override void SetupHooks() {
        base.SetupHooks();

        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
    }

    public override void CheckRequirements() {
        inputs["react"].hookState = HookState.Required;
        base.CheckRequirements();
    }

    public void React(NodeHookBase trigger, NodeHookBase hook) {
        if( tree.handler != null ) {
            string url = tree.handler.GetVideoUrlByIndex((int) identifier);

            tree.handler.PlayFullScreenMovie(url);
        }
    }
}
