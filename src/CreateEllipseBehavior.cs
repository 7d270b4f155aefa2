/*
 * Concrete component with an empty body over CreateEllipseBehaviorImpl.
 */
using UnityEngine;

public class CreateEllipseBehavior : CreateEllipseBehaviorImpl, iCoreBehavior {}
