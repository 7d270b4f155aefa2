/*
 * Concrete component over FloatLogicBase, adding no members.
 */
using UnityEngine;

public class FloatLogic : FloatLogicBase, iCoreBehavior {}
