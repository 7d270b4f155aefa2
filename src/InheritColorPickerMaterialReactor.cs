/*
 * Concrete component with an empty body over InheritColorPickerMaterialReactorImpl.
 */
using UnityEngine;

public class InheritColorPickerMaterialReactor : InheritColorPickerMaterialReactorImpl, iCoreBehavior {}
