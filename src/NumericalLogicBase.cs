/*
 * Empty base that groups the int and float value logics under ValueLogicBase.
 */
using UnityEngine;

public abstract class NumericalLogicBase : ValueLogicBase 
{
}
