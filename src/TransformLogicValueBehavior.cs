/*
 * Concrete component with an empty body over TransformLogicValueBehaviorImpl.
 */
using UnityEngine;

public class TransformLogicValueBehavior : TransformLogicValueBehaviorImpl, iCoreBehavior {}
