using UnityEngine;

/// <summary>
///   <para>Behaviour for virtual button support (touches).</para>
/// </summary>
public class VirtualButtonBehaviour : VirtualButtonAbstractBehaviour
{}
// class inherits from VirtualButtonAbstractBehaviour
// 	Class implementation details can be found in the AbstractBehaviour script
