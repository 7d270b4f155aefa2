/*
 * Concrete component with an empty body over OnDestroyTriggerImpl.
 */
using UnityEngine;

public class OnDestroyTrigger : OnDestroyTriggerImpl, iCoreBehavior {}
