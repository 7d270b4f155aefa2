using UnityEngine;

/// <summary>
/// This behavior returns true when the object is visible on the world (Targets are visible, normal objects are in front of the camera).
/// </summary>

public class RenderStateTrigger : RenderStateTriggerImpl, iCoreBehavior {}
