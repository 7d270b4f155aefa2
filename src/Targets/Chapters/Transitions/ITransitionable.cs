/*
 * Declares a named object that owns a transition GameObject, is prepared through a callback taking
 * an ITransitionable and a GameObject, is activated at an ExperienceLocation, and is deactivated
 * with a reason.
 */
using Targets.Chapters.Data;
using System;
using UnityEngine;

namespace Targets.Chapters.Transitions
{
    public interface ITransitionable
    {
        string      name                { get; }
        GameObject  transitionGameObject{ get; }

        void PrepareToActivate       ( Action<ITransitionable,GameObject> preparationCompleteCallback );
        void Activate                ( ExperienceLocation location );
        void Deactivate              ( AExperience.DeactivationReason reason );
    }
}
