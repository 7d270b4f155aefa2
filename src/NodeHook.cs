/*
 * Base classes for the typed connection points, called hooks, between behavior-tree nodes. Each
 * hook keeps a list of counterpart hooks of type T. An in hook pulls by asking its first linked
 * out hook, whose puller delegate queries that hook's node. An out hook pushes by handing a value
 * to its linked in hooks, whose pusher delegate delivers it to their node. Hooks built with a
 * parameterless constructor still need Init to get a node.
 */
using System.Collections.Generic;
using System;
using System.Linq;
public abstract class NodeHookBase {

    /// <summary>
    /// Set in Init to the runtime hook class, not to T.
    /// </summary>
    public Type type;
    /// <summary>
    /// InHook subclasses pass false here and OutHook subclasses pass true. The add and set methods
    /// do not consult it.
    /// </summary>
    public bool multi;
    public HookState hookState;
    public string NodeID { get { return node.GetNodeID(); } }
    protected List<Type> validTypes;

    [Newtonsoft.Json.JsonIgnore]
    protected BehaviorTreeNode node;
    [Newtonsoft.Json.JsonIgnore]
    private string name;
    [Newtonsoft.Json.JsonIgnore]
    public string Name {
        // Resolved from the owning node on first read and then cached, so the node must be set by
        // then. A later rename is not picked up.
        get {
            if (name == null) {
                name = node.GetHookName(this);
            }
            return name;
        }
    }

    public abstract void SetHook(NodeHookBase hookBase);
    public abstract void AddHook(NodeHookBase hookBase);
    public abstract void RemoveHook(NodeHookBase hookBase);
    public abstract NodeHookBase GetHook();
    public abstract List<NodeHookBase> GetHooks();
    public virtual void UpdateValue() { }
    public abstract List<Type> ValidTypes();

    protected NodeHookBase() {
    }
}

public abstract class NodeHook<T> : NodeHookBase where T : NodeHookBase {
    [Newtonsoft.Json.JsonIgnore]
    private List<T> hooks;
    [Newtonsoft.Json.JsonIgnore]
    public T Hook { get { if (hooks.Count < 1) { return null; } return hooks[0]; } set { if (hooks.Count > 0) { hooks[0] = value; } else { hooks.Add(value); } } }

    [Newtonsoft.Json.JsonIgnore]
    public List<T> Hooks { get { return hooks; } set { hooks = value; } }

    /// <summary>
    /// Leaves node, type and multi unset. Init fills them and replaces the list.
    /// </summary>
    public NodeHook() {
        hooks = new List<T>();
        hookState = HookState.Enabled;
    }

    public NodeHook(BehaviorTreeNode node, bool multi) {
        Init(node, multi);
    }

    public virtual void Init(BehaviorTreeNode node, bool multi) {
        type = GetType();
        this.multi = multi;
        this.node = node;
        hookState = HookState.Enabled;
        // Init starts a new, empty list, so any existing links are dropped.
        hooks = new List<T>();
    }
    public override void SetHook(NodeHookBase hookBase) {
        // A hook that is not a T becomes null through the as cast, and that null is stored.
        Hook = hookBase as T;
    }

    public override void AddHook(NodeHookBase hookBase) {
        T hook = (hookBase as T);
        // Duplicates are ignored, so linking the same pair twice leaves one entry.
        if (!Hooks.Contains(hook)) {
            Hooks.Add(hook);
        }
    }

    public override void RemoveHook(NodeHookBase hookBase) {
        T hook = (hookBase as T);
        if (Hooks.Contains(hook)) {
            Hooks.Remove(hook);
        }
    }

    public override NodeHookBase GetHook() {
        return Hook;
    }

    public override List<NodeHookBase> GetHooks() {
        // Returns a new list, so adding to or removing from it leaves the links unchanged.
        return Hooks.Cast<NodeHookBase>().ToList();
    }

    public override List<Type> ValidTypes() {
        // Built once and cached. The only valid counterpart is T; for example, a BoolInHook
        // accepts a BoolOutHook.
        if (validTypes == null) {
            validTypes = new List<Type>();
            validTypes.Add(typeof(T));
        }
        return validTypes;
    }
}

public abstract class InHook<T, U> : NodeHook<T> where T : NodeHookBase {
    [Newtonsoft.Json.JsonIgnore]
    private ValuePusher<U> pusher;
    public abstract U GetValue();

    public InHook() { }

    public InHook(BehaviorTreeNode node, ValuePusher<U> pusher, bool multi)
        : base(node, multi) {
        this.pusher = pusher;
    }
    public void Init(BehaviorTreeNode node, ValuePusher<U> pusher) {
        // This overload always marks inputs as single-link.
        base.Init(node, false);
        this.pusher = pusher;
    }

    public void SetValue(U value) {
        // With no pusher, the value is silently dropped.
        if (pusher != null) {
            pusher(value, this);
        }
    }

    public override void UpdateValue() {
        // Re-reads from the linked output and hands the result to this node. For example, a
        // FloatInHook linked to an output whose puller returns 3 calls pusher(3, this).
        SetValue(GetValue());
    }
}

public abstract class OutHook<T, U> : NodeHook<T> where T : NodeHookBase {
    [Newtonsoft.Json.JsonIgnore]
    private ValuePuller<U> puller;

    public abstract void SetValue(U value);

    public OutHook() { }

    public OutHook(BehaviorTreeNode node, ValuePuller<U> puller, bool multi)
        : base(node, multi) {
        this.puller = puller;
    }

    public void Init(BehaviorTreeNode node, ValuePuller<U> puller) {
        // This overload always marks outputs as multi-link.
        base.Init(node, true);
        this.puller = puller;
    }

    public U GetValue() {
        // Passes this hook to the puller, so one node method can serve several outputs and tell
        // them apart.
        return puller(this);
    }
}
