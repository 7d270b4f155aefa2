// Stand-in for the Vuforia SDK: the behaviour component factory and the abstract behaviours whose work is the device's (rendering, masks, web cam).
using UnityEngine;

public interface IBehaviourComponentFactory
{
	ImageTargetAbstractBehaviour AddImageTargetBehaviour(GameObject gameObject);
}

// Creates the app's subclasses of the abstract behaviours; the app sets it at start-up.
public static class BehaviourComponentFactory
{
	public static IBehaviourComponentFactory Instance { get; set; }
}

public abstract class BGRenderingAbstractBehaviour : MonoBehaviour { }
public abstract class KeepAliveAbstractBehaviour : MonoBehaviour { }
public abstract class SetBGCameraLayerAbstractBehaviour : MonoBehaviour { }
public abstract class WebCamAbstractBehaviour : MonoBehaviour { }
public abstract class TurnOffAbstractBehaviour : MonoBehaviour { }
public abstract class TextRecoAbstractBehaviour : MonoBehaviour { }
public abstract class UserDefinedTargetBuildingAbstractBehaviour : MonoBehaviour { }
public abstract class VirtualButtonAbstractBehaviour : MonoBehaviour { }
public abstract class SmartTerrainAbstractBehaviour : MonoBehaviour { }

public abstract class MaskOutAbstractBehaviour : MonoBehaviour
{
	public Material maskMaterial;
}

// Draws the wireframe of a target's mesh on the device; nothing is drawn here.
public class WireframeBehaviour : MonoBehaviour { }
