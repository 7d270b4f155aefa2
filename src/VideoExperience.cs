/*
 * Describes a video experience by its source URL, target region, chroma-key and border settings,
 * and leaves construction to VideoExperienceFactory, whose callback reports the created object, or
 * null when there is no URL.
 */
using UnityEngine;

public class VideoExperience : MediaExperience
{
    /// <summary>
    /// The color is keyed out using threshold and smoothing; VideoMesh only applies the chroma-key
    /// shader when threshold is above zero.
    /// </summary>
    public struct ChromaSettings
    {
        public Color color;
        public float threshold;
        public float smoothing;

        public ChromaSettings(Color color, float threshold, float smoothing)
        {
            this.color = color;
            this.threshold = threshold;
            this.smoothing = smoothing;
        }

        public override string ToString()
        {
            return string.Format("[ChromaSettings] Color \"{0}\", Threshold \"{1}\"", color, threshold);
        }
    }

    public struct BorderSettings
    {
        /// <summary>
        /// A percentage of the full size: the factory turns 10 into 0.1, and a value of zero or
        /// less gives the mesh no border part.
        /// </summary>
        public float thicknessPercent;
        public Color color;

        public BorderSettings(float thicknessPercent, Color color)
        {
            this.thicknessPercent = thicknessPercent;
            this.color = color;
        }
    }

    public ChromaSettings chromaSettings;
    public BorderSettings borderSettings;

    public VideoExperience() { }

    public VideoExperience(string videoURL, Vector4 region, ChromaSettings chromaSettings, BorderSettings borderSettings, StartOptions startOptions, TouchOptions touchOptions, EndOptions endOptions)
        : base(videoURL, region, startOptions, touchOptions, endOptions)
    {
        this.chromaSettings = chromaSettings;
        this.borderSettings = borderSettings;
    }

    public VideoExperience(VideoExperienceFactory data) { }

    /// <summary>
    /// The video always comes first; the keyframe URL is added only when set, since the factory
    /// reads that image from its local download.
    /// </summary>
    public override string[] Downloads { get { return string.IsNullOrEmpty(startOptions.keyframeURL) ? new string[] { videoURL } : new string[] { videoURL, startOptions.keyframeURL }; } }

    protected override void Create()
    {
        if (!string.IsNullOrEmpty(videoURL))
            VideoExperienceFactory.CreateExperience(targetGameObject.transform, TargetSize, videoURL, region, chromaSettings, borderSettings, startOptions, touchOptions, endOptions, HandleExperienceCreated);
        else
        {
            // The callback still runs, with null, so the caller learns that creation ended without
            // an object.
            Utilities.Log.Warning("VideoExperience: Create: URL was null.");
            HandleExperienceCreated(null);
        }
    }
}
