using UnityEngine;

/// <summary>
///   <para>A behaviour to automatically configure the camera for use with QCAR.</para>
/// </summary>
[RequireComponent(typeof(Camera))]
public class WebCamBehaviour : WebCamAbstractBehaviour
{}
// class inherits from WebCamAbstractBehaviour
// Class implementation details can be found in the AbstractBehaviour script
