/*
 * Concrete component with an empty body over OnTrackingLostTriggerImpl.
 */
using UnityEngine;

public class OnTrackingLostTrigger : OnTrackingLostTriggerImpl, iCoreBehavior {}
