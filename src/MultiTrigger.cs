/*
 * Concrete component with an empty body over MultiTriggerImpl.
 */
using UnityEngine;

public class MultiTrigger : MultiTriggerImpl, iCoreBehavior {}
