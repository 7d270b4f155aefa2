using UnityEngine;

/// <summary>
/// This behavior returns when it catches an external message from another behavior.
/// </summary>
[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/Receive Message Trigger")]
public class ReceiveMessageTrigger : ReceiveMessageTriggerImpl, iCoreBehavior {}
