/*
 * Concrete component with an empty body over ShaderParamActivityBehaviorImpl.
 */
using UnityEngine;

public class ShaderParamActivityBehavior : ShaderParamActivityBehaviorImpl, iCoreBehavior {}
