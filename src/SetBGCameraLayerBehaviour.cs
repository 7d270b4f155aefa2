using UnityEngine;

/// <summary>
///   <para>A Behaviour to sets the background camera layer of the VideoBackgroundManager on start.</para>
/// </summary>
[RequireComponent(typeof(Camera))]
public class SetBGCameraLayerBehaviour : SetBGCameraLayerAbstractBehaviour
{}
// class inherits from SetBGCameraLayerAbstractBehaviour
// Class implementation details can be found in the AbstractBehaviour script
