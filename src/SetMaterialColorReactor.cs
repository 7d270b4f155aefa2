/*
 * Concrete component with an empty body over SetMaterialColorReactorImpl.
 */
using UnityEngine;

public class SetMaterialColorReactor : SetMaterialColorReactorImpl, iCoreBehavior {}
