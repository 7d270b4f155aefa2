using UnityEngine;

/// <summary>
///   <para>Implementation of an Image Target Behaviour.</para>
/// </summary>
public class ImageTargetBehaviour : ImageTargetAbstractBehaviour
{}
// class inherits from ImageTargetAbstractBehaviour
// 	Class implementation details can be found in the AbstractBehaviour script
