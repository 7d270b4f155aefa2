/*
 * Declares three things: building an AnimationClip from the transition, behavior and target
 * GameObjects for a Direction, hooks that run before and after playback, and resetting a
 * GameObject.
 */
using Targets.Chapters.Data;

using UnityEngine;

namespace Targets.Chapters.Transitions.Animations
{
    public interface ITransitionAnimationBuilder
    {
        AnimationClip BuildAnimation( GameObject transitionGameObject,
                                      GameObject behaviorGameObject,
                                      GameObject targetGameObject,
                                      Direction direction );

        void PrePlayEvent  ();
        void PostPlayEvent ();

        void Reset         ( GameObject go );
    }
}
