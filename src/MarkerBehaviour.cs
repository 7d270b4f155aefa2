using UnityEngine;

/// <summary>
///   <para>Makes us able to use MarkerAbstractBehaviour in the editor.</para>
/// </summary>
public class MarkerBehaviour : MarkerAbstractBehaviour
{}
// class inherits from MarkerAbstractBehaviour
// Class implementation details can be found in the AbstractBehaviour script
