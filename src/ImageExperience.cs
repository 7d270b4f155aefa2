/*
 * Behaves exactly as LaunchButtonExperience and adds nothing of its own.
 */
using UnityEngine;

public class ImageExperience : LaunchButtonExperience
{
    public ImageExperience() : base()
    {
    }
}
