/*
 * Concrete component with an empty body over ClearExtendedTrackingMapReactorImpl.
 */
using UnityEngine;

public class ClearExtendedTrackingMapReactor : ClearExtendedTrackingMapReactorImpl, iCoreBehavior {}
