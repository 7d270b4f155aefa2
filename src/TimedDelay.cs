/*
 * Tracks elapsed time toward a fixed length, clamped at that length. Each Update adds
 * Time.deltaTime, delta turns elapsed time into a 0–1 fraction through the cached reciprocal, and
 * finished turns true once the clamp is reached. A zero length is finished from the start.
 */
using UnityEngine;

public class TimedDelay
{
    public readonly float length;
    float currentTime;
    float toDelta;

    public TimedDelay(float delay)
    {
        length = delay;
        toDelta = length != 0f ? 1f / length : 1f;
    }

    public bool finished
    {
        get { return currentTime == length; }
    }

    public float delta
    {
        get { return toDelta * currentTime; }
    }

    public void Update()
    {
        currentTime = Mathf.Min(currentTime + Time.deltaTime, length);
    }

    public void Reset()
    {
        currentTime = 0f;
        toDelta = length != 0f ? 1f / length : 1f;
    }
}
