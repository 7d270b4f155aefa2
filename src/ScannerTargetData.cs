/*
 * Base for target descriptions. Their Create receives the four tracking callbacks, a success
 * callback taking the new target and this data, and a failure callback taking this data.
 */
using System;
using Targets;

public abstract class ScannerTargetData
{
    public abstract void Create(TargetManager.TrackingUpdate<IInitializableTarget> trackingFound, TargetManager.TrackingUpdate<IInitializableTarget> trackingLost, TargetManager.TrackingUpdate<IInitializableTarget> trackingExtended, TargetManager.TrackingUpdate<IInitializableTarget> trackingDestroyed,
                               Action<IInitializableTarget, ScannerTargetData> addTarget, Action<ScannerTargetData> targetCreationFailed);
}
