/*
 * Adds to analytics registration the current tracking status, the time tracking was last lost, the
 * origin type, and calls to activate with effect callbacks, deactivate, mark extended tracking and
 * dispose.
 */
using System;
using Targets.Chapters.Data;
using Targets.Chapters.Transitions;
using TrackingEffects;
using UI.Cards;
using UnityEngine;

namespace Targets
{
    // Interface for all types of AR targets
    public interface IARTarget : IRegisterTarget
    {
        DateTime LastTrackingLost { get; }
        Type OriginType { get; }
        TrackingStatus CurrentTrackingStatus { get; }
        bool ExtendedTracking { get; }
        void Activate(ITrackingEffectsCallbacks effectsCallbacks);
        void Deactivate();
        void ExtendedTracked();
        void Dispose();
    }
}
