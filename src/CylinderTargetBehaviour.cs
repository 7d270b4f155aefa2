using UnityEngine;

/// <summary>
///   <para>Implementation of Cylinder Target Behaviour.</para>
/// </summary>
public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
{}
// class inherits from CylinderTargetAbstractBehaviour
// 	Class implementation details can be found in the AbstractBehaviour script
