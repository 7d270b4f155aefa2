/*
 * When fired, sets each object's main texture to the texture at the same index in textures. The
 * textures array therefore needs at least as many entries as objects.
 */
using UnityEngine;

public abstract class ChangeTextureReactorImpl : FireReactorBase
{
    public GameObject[] objects;
    public Texture[] textures;

    public override void Fire()
    {
        int count = 0;
        foreach (GameObject go in objects)
        {
            go.transform.renderer.material.mainTexture = textures[count];
            count++;
        }
    }
}
