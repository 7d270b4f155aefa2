/*
 * Shows download progress through an icon drawn by the subclass: the value is reset to zero on
 * Awake, drawn once on Start, then polled from IOManager each frame and redrawn only when it
 * changes.
 */
using UnityEngine;

public abstract class TargetLoader : MonoBehaviour
{
    private class LoadingUrl
    {
        public readonly string path;
        public readonly long total;
        public long received;

        public LoadingUrl(string path, long total)
        {
            this.path = path;
            this.total = total;
        }
    }

    private float percent;

    protected float Percent { get { return percent; } }

    protected void Reset()
    {
        percent = 0.0f;
    }

    protected abstract void UpdateIcon();

    protected virtual void DoOnAwake() { }

    private void Awake()
    {
        Reset();
    }

    private void Start()
    {
        UpdateIcon();
    }

    private void Update()
    {
        // Scaled by 100, so 0.25 becomes 25; the exact comparison skips UpdateIcon on frames where
        // the value stays the same.
        float newPercent = IOManager.DownloadPercent * 100f;
        if (newPercent == percent)
            return;

        percent = newPercent;

        UpdateIcon();
    }
}
