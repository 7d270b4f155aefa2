/*
 * Concrete component with an empty body over TargetAngleLogicValueBehaviorImpl.
 */
using UnityEngine;

public class TargetAngleLogicValueBehavior : TargetAngleLogicValueBehaviorImpl, iCoreBehavior {}
