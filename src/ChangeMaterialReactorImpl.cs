/*
 * When fired, gives each object in objects the material at the same index in materials. The
 * materials array therefore needs at least as many entries as objects.
 */
using UnityEngine;

public abstract class ChangeMaterialReactorImpl : FireReactorBase
{
    public GameObject[] objects;
    public Material[] materials;

    public override void Fire()
    {
        int count = 0;
        foreach (GameObject go in objects)
        {
            go.transform.renderer.material = materials[count];
            count++;
        }
    }
}
