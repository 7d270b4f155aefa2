/*
 * Concrete component with an empty body over CosmosControllerBehaviorImpl.
 */
using UnityEngine;

public class CosmosControllerBehavior : CosmosControllerBehaviorImpl, iCoreBehavior {}
