using UnityEngine;

/// <summary>
///   <para>Implements a surface in the world.</para>
/// </summary>
public class SurfaceBehaviour : SurfaceAbstractBehaviour
{}
// class inherits from SurfaceAbstractBehaviour
// 	Class implementation details can be found in the AbstractBehaviour script
