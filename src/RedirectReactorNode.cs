/*
 * Forwards each react to the tree handler's Redirect call; it has no inputs besides the required
 * react hook, and a missing handler only produces a logged error.
 */
using Newtonsoft.Json;
using UnityEngine;

public class RedirectReactorNode : BehaviorNode, iReactorNode
{
    [JsonIgnore]
    private const string HANDLER_NULL_ERROR = "Experience handler is null";

    public RedirectReactorNode() : base() { }

    protected override void SetupHooks() {
        base.SetupHooks();
        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
    }

    public override void CheckRequirements() {
        inputs["react"].hookState = HookState.Required;
        base.CheckRequirements();
    }

    public void React(NodeHookBase trigger, NodeHookBase hook) {
        if (tree.handler != null) {
            tree.handler.Redirect();
        }
        else {
            Debug.LogError(HANDLER_NULL_ERROR);
        }
    }
}
