using UnityEngine;

/// <summary>
///   <para>Makes us able to use PropBehaviour in the editor.</para>
/// </summary>
public class PropBehaviour : PropAbstractBehaviour
{}
// class inherits from PropAbstractBehaviour
// 	Class implementation details can be found in the AbstractBehaviour script
