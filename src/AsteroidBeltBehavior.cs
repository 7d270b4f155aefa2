/*
 * Concrete component with an empty body over AsteroidBeltBehaviorImpl.
 */
using UnityEngine;

public class AsteroidBeltBehavior : AsteroidBeltBehaviorImpl, iCoreBehavior {}
