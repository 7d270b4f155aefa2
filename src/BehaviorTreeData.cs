using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Behavior Tree Data holds all of the information for all of the tree's nodes,
/// links, and editor enum data.
/// </summary>
public class BehaviorTreeData {
    /// <summary>
    /// The version of the toolkit last used to edit this file
    /// </summary>
    public string toolkitVersion;

    /// <summary>
    /// To record which nodes were broken upon load, along with what type they thought they were. This is to 
    /// distinguish node types that disappear due to versioning errors, as well as to try to determine if the node is just
    /// missing because the user doesn't have the proper package installed.
    /// key: NodeID, value: NodeType
    /// </summary>
    public Dictionary<string, string> brokenNodes;

    /// <summary>
    /// To record what hooknames were attached to each broken node, in case the node is later re-imported.
    /// Without this, the links will be removed from the tree, which could destroy any links to the node.
    /// key: NodeID, value: string[] of hookNames (ex. "InputA.InputB.OutputA"); for multi hooks, add "." and the number
    /// </summary>
    public Dictionary<string, List<string>> brokenNodeHooks;

    /// <summary>
    /// The nodes that belong to this behavior tree.
    /// </summary>
    public List<BehaviorTreeNode> nodes;

    /// <summary>
    /// The links between all the nodes.
    /// </summary>
    public List<NodeLink> links;

    #region LINK MAINTAINENCE
    /// <summary>
    /// Updates the links.
    /// </summary>
    public void UpdateLinks() {
        List<NodeLink> updatedLinks = new List<NodeLink>();

        foreach (BehaviorTreeNode bt in nodes) {
            updatedLinks.AddRange(bt.GetLinks());
        }

        links = updatedLinks;
    }

    /// <summary>
    /// Updates the references.
    /// </summary>
    public void UpdateReferences() {
        // Assumes every stored link resolves; a missing node or hook name throws here, as
        // UpdateReference does not validate.
        foreach (NodeLink link in links) {
            UpdateReference(link);
            UpdateRequirments(link);
        }
    }

    private void UpdateReference(NodeLink link) {
        BehaviorTreeNode outNode = FindNode(link.outNodeID);
        BehaviorTreeNode inNode = FindNode(link.inNodeID);

        // Dictionary indexer throws KeyNotFoundException for an unknown hook name rather than
        // returning null.
        NodeHookBase outHook = outNode.outputs[link.outHookName];
        NodeHookBase inHook = inNode.inputs[link.inHookName];

        // Both sides are linked so either hook can reach the other.
        outHook.AddHook(inHook);
        inHook.AddHook(outHook);
    }

    private void RemoveReference(NodeLink link) {
        BehaviorTreeNode outNode = FindNode(link.outNodeID);
        BehaviorTreeNode inNode = FindNode(link.inNodeID);

        NodeHookBase outHook = outNode.outputs[link.outHookName];
        NodeHookBase inHook = inNode.inputs[link.inHookName];

        outHook.RemoveHook(inHook);
        inHook.RemoveHook(outHook);
    }

    private bool ValidateLink(NodeLink link) {
        BehaviorTreeNode outNode = FindNode(link.outNodeID);
        BehaviorTreeNode inNode = FindNode(link.inNodeID);

        if (outNode == null) {
            Debug.LogWarning("Couldn't find node " + link.outNodeID);
            return false;
        }
        if (inNode == null) {
            Debug.LogWarning("Couldn't find node " + link.inNodeID);
            return false;
        }

        // These lookups leave the hook null on an unknown hook name, so the null checks below handle it.
        NodeHookBase outHook;
        NodeHookBase inHook;
        outNode.outputs.TryGetValue(link.outHookName, out outHook);
        inNode.inputs.TryGetValue(link.inHookName, out inHook);

        if (outHook == null) {
            Debug.LogWarning("Couldn't find hook " + link.outHookName);
            return false;
        }
        if (inHook == null) {
            Debug.LogWarning("Couldn't find hook " + link.inHookName);
            return false;
        }

        if (!outHook.ValidTypes().Contains(inHook.type)) {
            Debug.LogWarning("Hook " + link.outHookName + " doesn't accept hook " + link.inHookName);
            return false;
        }
        if (!inHook.ValidTypes().Contains(outHook.type)) {
            Debug.LogWarning("Hook " + link.inHookName + " doesn't accept hook " + link.outHookName);
            return false;
        }

        // A non-multi hook rejects the link if any link already uses it, including an identical
        // one.
        if (!outHook.multi && links.Find(l => l.outNodeID == link.outNodeID && l.outHookName == link.outHookName) != null) {
            Debug.LogWarning("Hook " + link.outHookName + " only accepts one link");
            return false;
        }
        if (!inHook.multi && links.Find(l => l.inNodeID == link.inNodeID && l.inHookName == link.inHookName) != null) {
            Debug.LogWarning("Hook " + link.inHookName + " only accepts one link");
            return false;
        }

        // Checked last, so for single hooks the "only accepts one link" warning is logged instead.
        if (links.Find(l => l.Equals(link)) != null) {
            Debug.LogWarning("Link already exists");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Adds the link.
    /// </summary>
    /// <param name="link">The link.</param>
    /// <returns>
    /// True if the graph was changed, false if it already existed.
    /// </returns>
    public bool AddLink(NodeLink link) {
        if (!ValidateLink(link)) {
            return false;
        }

        links.Add(link);

        // Added to the list first so the new link is in place before hooks and requirements
        // update.
        UpdateReference(link);
        UpdateRequirments(link);

        return true;
    }

    /// <summary>
    /// Removes the link.
    /// </summary>
    /// <param name="link">The link.</param>
    /// <returns>
    /// True if the graph link no longer existed, otherwise false.
    /// </returns>
    public bool RemoveLink(NodeLink link) {
        if (links.Contains(link)) {
            // Hooks are detached before the link leaves the list, then requirements are rechecked
            // on both nodes.
            RemoveReference(link);

            links.Remove(link);

            UpdateRequirments(link);

            return true;
        }

        return false;
    }
    #endregion

    /// <summary>
    /// Finds the node.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>The node that has the specified node id. Otherwise null.</returns>
    public BehaviorTreeNode FindNode(string id) {
        if (nodes != null && id != null) {
            foreach (BehaviorTreeNode node in nodes) {
                if (node.GetNodeID() == id) {
                    return node;
                }
            }
        }

        // Reached on any miss, including null nodes or id, so a warning is logged each time.
        Debug.LogWarning("Can not find a node with this id: " + id + "!");

        return null;
    }

    /// <summary>
    /// If connected, updates the hook connection state.
    /// </summary>
    public void UpdateRequirments(NodeLink nodeLink) {
        // Throws if either node ID no longer resolves, since FindNode returns null.
        FindNode(nodeLink.inNodeID).CheckRequirements();
        FindNode(nodeLink.outNodeID).CheckRequirements();
    }
}
