/*
 * Declares preparing a transition from two GameObjects and a Direction, which returns a bool, and
 * playing it with a callback for completion.
 */
using System;
using Targets.Chapters.Transitions.Animations;
using UnityEngine;

namespace Targets.Chapters.Transitions
{
    public interface ITransition
    {
        bool PrepareTransition  ( GameObject transitionGameObject,
                                  GameObject behaviorGameObject,
                                  Direction direction );

        void Play               ( Action transitionCompleteCallback );
    }
}
