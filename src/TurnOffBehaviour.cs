using UnityEngine;

/// <summary>
///   <para>Removes the mesh renderer and mesh filter on awake when QCAR is enabled.</para>
/// </summary>
public class TurnOffBehaviour : TurnOffAbstractBehaviour
{
    private void Awake()
    {
        // Mesh renderer and filter are removed only when QCAR is enabled; otherwise they stay
        // visible.
        if (QCARRuntimeUtilities.IsQCAREnabled())
        {
            MeshRenderer component = base.GetComponent<MeshRenderer>();
            UnityEngine.Object.Destroy(component);
            MeshFilter filter = base.GetComponent<MeshFilter>();
            UnityEngine.Object.Destroy(filter);
        }
    }
}
// class inherits from TurnOffAbstractBehaviour
// 	Class implementation details can be found in the AbstractBehaviour script
