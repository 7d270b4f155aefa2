/*
 * Concrete component over IntLogicBase, adding no members.
 */
using UnityEngine;

public class IntLogic : IntLogicBase, iCoreBehavior {}
