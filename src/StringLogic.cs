/*
 * Concrete, attachable form of the abstract StringLogicBase, adding no members.
 */
using UnityEngine;

public class StringLogic : StringLogicBase, iCoreBehavior {}
