using UnityEngine;

/// <summary>
///   <para>The background rendering behaviour renders the video background.</para>
/// </summary>
public class BGRenderingBehaviour : BGRenderingAbstractBehaviour
{}
// class inherits from BGRenderingAbstractBehaviour
//	Class implementation details can be found in the AbstractBehaviour script
