/*
 * Concrete component with an empty body over VectorControlTestTriggerImpl.
 */
using UnityEngine;

public class VectorControlTestTrigger : VectorControlTestTriggerImpl, iCoreBehavior {}
