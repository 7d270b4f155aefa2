using UnityEngine;

/// <summary>
///   <para>MonoBehaviour implementation of the QCARAbstractBehaviour.</para>
/// </summary>
[RequireComponent(typeof(Camera))]
public class QCARBehaviour : QCARAbstractBehaviour
{
    /// <summary>
    /// Unity creates components itself, so this constructor runs even though it is private.
    /// </summary>
    private QCARBehaviour()
    {
        this.mAndroidUnityPlayer = new AndroidUnityPlayer();
    }
}
// class inherits from QCARAbstractBehaviour
//	Class implementation details can be found in the AbstractBehaviour script
