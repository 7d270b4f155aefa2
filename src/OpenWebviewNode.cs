/*
 * On react, asks the tree's handler to open a webview at the node's url, logging an error instead
 * when the url is empty or there is no handler.
 */
using Newtonsoft.Json;
using UnityEngine;

public class OpenWebviewNode : BehaviorNode, iReactorNode
{
    [JsonIgnore]
    private const string URL_EMPTY_ERROR = "No value is assigned to URL";
    [JsonIgnore]
    private const string HANDLER_NULL_ERROR = "Experience handler is null";

    /// <summary>
    /// Public and not marked JsonIgnore, so Newtonsoft serializes it with the node; while it stays
    /// empty, every reaction only logs an error.
    /// </summary>
    public string url = string.Empty;

    public OpenWebviewNode() : base() { }

    protected override void SetupHooks() {
        base.SetupHooks();
        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
    }

    public override void CheckRequirements() {
        inputs["react"].hookState = HookState.Required;
        base.CheckRequirements();
    }

    public void React(NodeHookBase trigger, NodeHookBase hook) {
        // A null url is treated the same as an empty one.
        if (!string.IsNullOrEmpty(url)) {
            if (tree.handler != null) {
                tree.handler.OpenWebview(url);
            }
            else {
                Debug.LogError(HANDLER_NULL_ERROR);
            }
        }
        else {
            Debug.LogError(URL_EMPTY_ERROR);
        }
    }
}
