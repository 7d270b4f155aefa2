using UnityEngine;

/// <summary>
///   <para>Support for cloud based recognition.</para>
/// </summary>
public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
{}
// class inherits from CloudRecoAbstractBehaviour
// 	Class implementation details can be found in the AbstractBehaviour script
