using System.Collections.Generic;
using UnityEngine;

// Callbacks through which behaviour tree nodes take part in their hooks.

// Runs when a trigger linked to the reactor hook fires.
public delegate void Reaction(NodeHookBase reactorHook, NodeHookBase triggerHook);

// Takes a value delivered to an input hook.
public delegate void ValuePusher<T>(T value, NodeHookBase hook);

// Gives the value read from an output hook.
public delegate T ValuePuller<T>(NodeHookBase hook);

// Give the asset read from an output hook.
public delegate TextAsset TextAssetSender();

public delegate Renderer RendererSender();

public delegate GameObject ObjectSender();

public delegate List<GameObject> ObjectListSender();

public delegate AudioClip AudioClipSender();

public delegate AnimationClip AnimationClipSender();
