/*
 * Exposes a Unity Transform and a size given as a Vector2.
 */
using UnityEngine;

namespace Targets
{
    public interface ITargetTransform
    {
        Transform Transform { get; }
        Vector2 Size { get; }
    }
}
