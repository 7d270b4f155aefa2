using UnityEngine;

/// <summary>
///   <para>Behaviour to handle optical character recognition in the camera feed.</para>
/// </summary>
public class TextRecoBehaviour : TextRecoAbstractBehaviour
{}
// class inherits from TextRecoAbstractBehaviour
// 	Class implementation details can be found in the AbstractBehaviour script
