/*
 * Builds a tappable textured quad for a launch button on a target. CreateExperience sizes and
 * positions the quad from a region of the target, and the constructor starts loading the image at
 * once. When the bytes arrive, a texture and mesh are built and the object is transformed. It then
 * gets a collider and a touch trigger that fires a Redirect component, and is passed inactive to
 * the callback. An empty image URL or a load error passes null to the callback instead.
 */
using UnityEngine;

public class LaunchButtonExperienceFactory : ExperienceFactory
{

    private readonly Vector3 size;
    private readonly string imageURL;
	
	private static readonly Vector3 PLANE_ROTATION = new Vector3(-90, 180, 0);
    
    /// <summary>
    /// The scale override cancels the parent's x lossy scale so the quad keeps its world size, and
    /// no scale override is used when that scale is zero; PLANE_ROTATION is always the local
    /// rotation.
    /// </summary>
    private LaunchButtonExperienceFactory(Transform parent, Vector3 positionOverride, Vector2 targetSize, string imageURL, Vector4 region, Vector3 size, System.Action<GameObject> callback) :
        base(parent, positionOverride, PLANE_ROTATION, parent.lossyScale.x != 0 ? Vector3.one / parent.lossyScale.x : default(Vector3?), callback)
    {
        this.size = size;
        this.imageURL = imageURL;

        GetTexture();
        
    }

    public static void CreateExperience(Transform parent, Vector2 targetSize, string imageURL, Vector4 region, System.Action<GameObject> callback)
    {
        // The quad size is the region's width and height in target units; for example, region z
        // 0.5 and w 0.2 on a 2 by 1 target give a 1 by 0.2 quad.
        var size = new Vector3(region.z * targetSize.x, region.w * targetSize.y, 0);

        new LaunchButtonExperienceFactory(parent, GeneratePositionFromRegion(targetSize, region, parent.lossyScale), targetSize, imageURL, region, size, callback);
    }

    private void GetTexture()
    {
        if (!string.IsNullOrEmpty(imageURL))
        {
            IOManager.GetBytes(IOManager.GetLocalPath(imageURL), GenerateTexture);
        }
        else
        {
            creationFinished?.Invoke(null);
        }
    }

    private void GenerateTexture(byte[] bytes, string localPath, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            //Provide no content.
            creationFinished?.Invoke(null);
            return;
        }

        //Generate our new texture.
        Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
        texture.filterMode = FilterMode.Bilinear;
        texture.wrapMode = TextureWrapMode.Clamp;
        // LoadImage replaces the zero-size placeholder dimensions with those of the decoded image.
        texture.LoadImage(bytes);
        texture.Apply();
        CreateGameObject(texture);
    }

    private void CreateGameObject(Texture2D texture)
    {
        var obj = new GameObject(string.Format("Launch Button"));
        var meshFilter = obj.AddComponent<MeshFilter>();
        var meshRenderer = obj.AddComponent<MeshRenderer>();

        Mesh mesh = null;

        new VideoPlayerInternal.VideoMesh(Vector2.zero, size, 0, meshRenderer, texture, Color.clear, Color.clear, 0, 0, out mesh);
        meshFilter.mesh = mesh;

        meshRenderer.enabled = true;

        ApplyTransformations(obj.transform);
        obj.AddComponent<BoxCollider>();

        var touchTrigger = obj.AddComponent<TouchTrigger>();
        touchTrigger.triggerObject = obj.gameObject;
        touchTrigger.fires.Add(obj.AddComponent<Redirect>());


        // The object is handed back inactive, so the receiver decides when it appears.
        obj.gameObject.SetActive(false);

        creationFinished?.Invoke(obj.gameObject);
    }

    
}
