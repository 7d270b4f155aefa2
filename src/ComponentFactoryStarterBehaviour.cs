using UnityEngine;

/// <summary>
///   <para>Setup class. Should be attached to a GameObject placed in the first scene that runs.</para>
/// </summary>
public class ComponentFactoryStarterBehaviour : MonoBehaviour
{
    /// <summary>
    /// Awake sets the factory before any Start in the scene runs.
    /// </summary>
    private void Awake()
    {
        BehaviourComponentFactory.Instance = new VuforiaBehaviourComponentFactory();
    }
}
