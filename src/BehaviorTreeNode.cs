using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

/// <summary>
/// A base Node class
/// </summary>
public abstract class BehaviorTreeNode {
    #region VARIABLES
    protected string nodeID = string.Empty;

    protected string nodeName = string.Empty;
    protected Rect nodeRect = new Rect(0, 100.0f, 200, 80.0f);
    protected string nodeComment = string.Empty;

    private Rect orginialRect = new Rect(0, 100.0f, 200, 80.0f);
    public Rect OriginalRect {
        get { return orginialRect; }
        set { orginialRect = value; }
    }

    protected string relativePath = string.Empty;

    /// <summary>
    /// A reference to the tree so information can
    /// be pulled across nodes
    /// </summary>
    [JsonIgnore]
    public BehaviorTreeBase tree;

    /// <summary>
    /// holds all the inputs
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, NodeHookBase> inputs;

    /// <summary>
    /// holds all the outputs
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, NodeHookBase> outputs;
    #endregion
 
    #region INITIAL
    /// <summary>
    /// Initializes a new instance of the <see cref="BehaviorTreeNode"/> class.
    /// </summary>
    public BehaviorTreeNode() {
        // IDs are the type name, a hyphen and a new GUID, so each node instance gets a distinct
        // ID.
        nodeID = GenerateGUID(GetType());

        nodeName = GetType().ToString();

        // Hooks must exist before CheckRequirements, which iterates inputs and outputs.
        SetupHooks();

        CheckRequirements();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BehaviorTreeNode"/> class.
    /// </summary>
    /// <param name="rect">The rect.</param>
    public BehaviorTreeNode(Rect rect)
        : this() {
        
        // Replaces the ID just made by the chained constructor with a fresh one.
        nodeID = GenerateGUID(GetType());
        
        nodeName = GetType().ToString();
        
        nodeRect = rect;
    }

    /// <summary>
    /// Runs on start of the tree
    /// </summary>
    /// <param name="tree">The Tree</param>
    public virtual void Init(BehaviorTreeBase tree) {
        this.tree = tree;

        // Fills in only what is missing, so an ID loaded from data is kept.
        if (string.IsNullOrEmpty(nodeID)) {
            nodeID = GenerateGUID(GetType());
        }

        if (string.IsNullOrEmpty(nodeName)) {
            nodeName = GetType().ToString();
        }
    }

    /// <summary>
    /// sets up the node's input and output hooks
    /// </summary>
    protected virtual void SetupHooks() {
        inputs = new Dictionary<string, NodeHookBase>();
        outputs = new Dictionary<string, NodeHookBase>();
    }
    #endregion

    #region VALIDATION
    /// <summary>
    /// If connected, updates the hook connection state.
    /// </summary>
    public virtual void CheckRequirements() {

        // Only sets Connected; a hook that loses its link keeps its previous state here.
        foreach (string key in inputs.Keys) {
            if (inputs[key].GetHook() != null) {
                inputs[key].hookState = HookState.Connected;
            }
        }

        foreach (string key in outputs.Keys) {
            if (outputs[key].GetHook() != null) {
                outputs[key].hookState = HookState.Connected;
            }
        }
    }
    #endregion

    #region HOOK HELPERS
    public string GetHookName(NodeHookBase hook) {
        if (inputs.ContainsValue(hook)) {
            foreach (string key in inputs.Keys) {
                if (inputs[key] == hook) {
                    return key;
                }
            }
        }
        else if (outputs.ContainsValue(hook)) {
            foreach (string key in outputs.Keys) {
                if (outputs[key] == hook) {
                    return key;
                }
            }
        }

        return null;
    }
    #endregion

    #region LINKS
    /// <summary>
    /// Gets the links.
    /// </summary>
    /// <returns></returns>
    public List<NodeLink> GetLinks() {
        List<NodeLink> links = new List<NodeLink>();

        if (outputs != null) {
            foreach (string outHookName in outputs.Keys) {
                List<NodeHookBase> outHooks = outputs[outHookName].GetHooks();
                if (outHooks != null) {
                    foreach (NodeHookBase hook in outHooks) {
                        if (hook != null) {
                            // Links are built only from outputs, so each link is listed once, by
                            // its source node.
                            links.Add(new NodeLink(nodeID, outHookName, hook.NodeID, hook.Name));
                        }
                    }
                }
            }
        }

        return links;
    }
    #endregion
    
    #region GUID
    private string GenerateGUID(Type nType) {
        // Example: a node of type TapNode gets an ID like "TapNode-" followed by a GUID string.
        string newGUID = nType.ToString() + "-" + Guid.NewGuid();
        return newGUID;
    }
    #endregion

    #region GETTERS AND SETTERS
        public string GetNodeID() {
            return nodeID;
        }

        public string GetNodeName() {
            return nodeName;
        }

        public void SetNodeName(string name) {
            nodeName = name;
        }

        public string GetNodeComment() {
            return nodeComment;
        }

        public void SetNodeComment(string comment) {
            nodeComment = comment;
        }

        public Rect GetNodeRect() {
            return nodeRect;
        }

        public void SetNodeRect(Rect rect) {
            nodeRect = rect;
        }
        #endregion

}
