/*
 * Abstract behavior node that can hand out a Unity asset; by default it returns null.
 */
using System;

using UnityEditor;

using UnityEngine;

public abstract class AssetNode : BehaviorNode, iHiddenNode
{
    public AssetNode()
    {

    }

    public AssetNode(Rect rect) : base(rect) { }

    public virtual UnityEngine.Object GetAssetReference() { return null; }
}
