// Stand-in for the Vuforia SDK: the behaviour factory that creates the app's wrapper scripts.
using UnityEngine;

public class VuforiaBehaviourComponentFactory : IBehaviourComponentFactory
{
	public ImageTargetAbstractBehaviour AddImageTargetBehaviour(GameObject gameObject)
	{
		return gameObject.AddComponent<ImageTargetBehaviour>();
	}
}
