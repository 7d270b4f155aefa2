/*
 * Declares building a procedural transition from three GameObjects and a Direction, and playing it
 * with a done callback; both calls return a bool.
 */
using System;
using Targets.Chapters.Data;
using UnityEngine;

namespace Targets.Chapters.Transitions.Procedural
{
    public interface ITransitionProceduralBuilder
    {
        bool Build( GameObject transitionGameObject,
                    GameObject behaviorGameObject,
                    GameObject targetGameObject,
                    Direction direction );

        bool Play( Action doneCallback );
    }
}
