/*
 * Menu-listed VideoPlayerBehaviorImpl component; RequireComponent makes Unity keep a Renderer on
 * the same object.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Auto/Video Player Behavior")]
[RequireComponent(typeof(Renderer))]
public class VideoPlayerBehavior : VideoPlayerBehaviorImpl, iCoreBehavior 
{
}
