/*
 * Concrete component with an empty body over ColorPickerBehaviorImpl.
 */
using UnityEngine;

public class ColorPickerBehavior : ColorPickerBehaviorImpl, iCoreBehavior {}
