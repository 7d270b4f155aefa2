/*
 * On Awake, when QCAR is enabled, destroys this GameObject's MeshRenderer and, if one is found,
 * its child named Text.
 */
using UnityEngine;

public class TurnOffWordBehaviour : MonoBehaviour
{
    private void Awake()
    {
        if (QCARRuntimeUtilities.IsQCAREnabled())
        {
            MeshRenderer component = base.GetComponent<MeshRenderer>();
            UnityEngine.Object.Destroy(component);
            Transform transform = base.transform.FindChild("Text");
            if (transform != null)
            {
                UnityEngine.Object.Destroy(transform.gameObject);
            }
        }
    }
}
