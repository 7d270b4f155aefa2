/*
 * Concrete, attachable form of the abstract BoolLogicBase, adding no members.
 */
using UnityEngine;

public class BoolLogic : BoolLogicBase, iCoreBehavior {}
