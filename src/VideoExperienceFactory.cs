/*
 * Builds the scene object for a video experience: it derives the quad size from the region, makes
 * the keyframe texture, then creates a child object carrying a VideoMesh and a VideoPlayer. With a
 * keyframe URL the player is created only once the downloaded image has arrived; otherwise the
 * constructor creates it directly. The materials for the video, keyframe and border parts are
 * found through VideoMesh.GetPartIndex and passed to the player, with null for any part the mesh
 * lacks.
 */
using System;
using UnityEngine;
using VideoPlayerInternal;
using StartOptions = MediaExperience.StartOptions;
using TouchOptions = MediaExperience.TouchOptions;
using EndOptions = MediaExperience.EndOptions;

public class VideoExperienceFactory : MediaExperienceFactory
{
    protected readonly VideoExperience.ChromaSettings chromaSettings;
    protected readonly VideoExperience.BorderSettings borderSettings;

    private MeshFilter meshFilter;
    /// <summary>
    /// Stays null when there is no keyframe URL and the start option is not Paused, which gives the
    /// mesh no keyframe part.
    /// </summary>
    private Texture2D mKeyFrameTexture;

    protected VideoExperienceFactory(Transform parent, Vector3 positionOverride, Vector2 targetSize, string mediaURL, Vector4 region, Vector3 size, VideoExperience.ChromaSettings chromaSettings, VideoExperience.BorderSettings borderSettings, StartOptions startOptions, TouchOptions touchOption, EndOptions endOptions, Action<GameObject> callback)
        : base(parent, positionOverride, targetSize, mediaURL, region, size, startOptions, touchOption, endOptions, callback)
    {
        this.chromaSettings = chromaSettings;
        this.borderSettings = borderSettings;

        // CreateVideoPlayer hands mKeyFrameTexture to the mesh, so it runs once the keyframe is made: a
        // downloaded keyframe is read in the background, and its texture then creates the player.
        // A null texture means no keyframe part.
        GenerateKeyFrameTexture();

        if (string.IsNullOrEmpty(startOptions.keyframeURL))
            CreateVideoPlayer();
    }

    public static void CreateExperience(Transform parent, Vector2 targetSize, string videoURL, Vector4 region, VideoExperience.ChromaSettings chromaSettings, VideoExperience.BorderSettings borderSettings, StartOptions startOptions, TouchOptions touchOption, EndOptions endOptions, Action<GameObject> callback)
    {
        // region.z and region.w scale the target's width and height: a 2 by 1 target with z = 0.5
        // and w = 0.5 gives a 1 by 0.5 quad.
        Vector3 size = new Vector3(region.z * targetSize.x, region.w * targetSize.y, 0.0f);
        new VideoExperienceFactory(parent, ExperienceFactory.GeneratePositionFromRegion(targetSize, region, parent.lossyScale), targetSize, videoURL, region, size, chromaSettings, borderSettings, startOptions, touchOption, endOptions, callback);
    }

    /// <summary>
    /// With a keyframe URL, the image is read from its local download. Without one, only the Paused
    /// start option gets a black placeholder; otherwise there is no texture and no keyframe part.
    /// </summary>
    private void GenerateKeyFrameTexture()
    {
        if (!string.IsNullOrEmpty(startOptions.keyframeURL))
            IOManager.GetBytes(IOManager.GetLocalPath(startOptions.keyframeURL), CreateKeyFrameTexture);
        else if (startOptions.option == StartOptions.Option.Paused)
            CreateKeyFrameTexture(null, null, null);
    }

    private static Color32[] DEFAULT_KEYFRAME_COLORS = { new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255) };

    /// <summary>
    /// Serves both as the IOManager callback and as a direct call with nulls; a null byte array,
    /// from a failed read or from the Paused case, gives a 2 by 2 opaque black texture.
    /// </summary>
    private void CreateKeyFrameTexture(byte[] bytes, string localPath, string error)
    {
        bool success = bytes != null;

        // With bytes, LoadImage replaces this 0 by 0 RGB24 setup with the image's own size and
        // format; without them, 2 by 2 RGBA32 matches the four colors set below.
        Texture2D texture = new Texture2D(success ? 0 : 2, success ? 0 : 2, success ? TextureFormat.RGB24 : TextureFormat.RGBA32, true);
        texture.filterMode = FilterMode.Bilinear;
        texture.wrapMode = TextureWrapMode.Clamp;

        if (success)
            texture.LoadImage(bytes);
        else
            texture.SetPixels32(DEFAULT_KEYFRAME_COLORS);

        texture.Apply();

        mKeyFrameTexture = texture;
        // Only the keyframe-URL path creates the player here; the Paused case without a URL
        // returns to the constructor, which creates it itself, so the player is made once either
        // way.
        if (!string.IsNullOrEmpty(startOptions.keyframeURL))
            CreateVideoPlayer();
    }

    private void CreateVideoPlayer()
    {
        string movieLocalPath = IOManager.GetLocalPath(mediaURL);

        GameObject videPlayerGo = null;
        MeshRenderer meshRender = null;

        VideoMesh generator = null;
        // The object is named after the path relative to the downloads cache folder, so
        // "<cache>/downloads/clip.mp4" becomes Video Player "clip.mp4".
        CreateVideoPlayerGameObject(movieLocalPath.Replace(Utilities.DeviceData.ApplicationCachePath + "/downloads/", string.Empty), mKeyFrameTexture, out videPlayerGo, out generator, out meshRender);

        VideoPlayer videoPlayer = videPlayerGo.AddComponent<VideoPlayer>();
        // Each part's material is looked up by its submesh index, and -1 means the mesh has no
        // such part, so the player gets null for it. Playback starts on load only for the AutoPlay
        // option.
        videoPlayer.Init(movieLocalPath, startOptions.option == StartOptions.Option.AutoPlay, startOptions.fadeInSeconds, endOptions.fadeOutSeconds, DoneLoading, generator.GetPartIndex(VideoMesh.Part.Video) == -1 ? null : meshRender.materials[generator.GetPartIndex(VideoMesh.Part.Video)], generator.GetPartIndex(VideoMesh.Part.KeyFrame) == -1 ? null : meshRender.materials[generator.GetPartIndex(VideoMesh.Part.KeyFrame)], generator.GetPartIndex(VideoMesh.Part.Border) == -1 ? null : meshRender.materials[generator.GetPartIndex(VideoMesh.Part.Border)]);
    }

    private void CreateVideoPlayerGameObject(string name, Texture2D keyFrameTexture, out GameObject videoPlayerGo, out VideoMesh meshGenerator, out MeshRenderer meshRender)
    {
        videoPlayerGo = CreateMediaPlayerGameObject(string.Format("Video Player \"{0}\"", name));

        meshFilter = videoPlayerGo.AddComponent<MeshFilter>();
        meshRender = videoPlayerGo.AddComponent<MeshRenderer>();

        Mesh mesh = null;
        meshGenerator = new VideoMesh(Vector2.zero, size, borderSettings.thicknessPercent * 0.01f, meshRender, keyFrameTexture, borderSettings.color, chromaSettings.color, chromaSettings.threshold, chromaSettings.smoothing, out mesh);
        meshFilter.mesh = mesh;

        AddCollider(videoPlayerGo);

        // initially invisible, if a fadeIn is requested
        if (startOptions.fadeInSeconds > 0.0f)
            meshRender.enabled = false;
    }
}
