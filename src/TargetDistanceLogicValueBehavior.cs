/*
 * Concrete component with an empty body over TargetDistanceLogicValueBehaviorImpl.
 */
using UnityEngine;

public class TargetDistanceLogicValueBehavior : TargetDistanceLogicValueBehaviorImpl, iCoreBehavior {}
