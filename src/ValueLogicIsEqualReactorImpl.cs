/*
 * Compares two logic values of the same runtime type and fires every reactor in the true list when
 * they are equal, or in the false list when they are not. Bool, float, int and string values are
 * handled. A type mismatch or any other type logs an error and fires neither list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Checks two values for equality and fires the true or false reactor list.
/// </summary>
public abstract class ValueLogicIsEqualReactorImpl : FireReactorBase
{
	// Public

	public List<FireReactorBase> trueFireList = new List<FireReactorBase>();
	public List<FireReactorBase> falseFireList = new List<FireReactorBase>();

	public ValueLogicBase firstValue;
	public ValueLogicBase secondValue;

	/// <summary>
	/// Fire this instance.
	/// </summary>
	override public void Fire()
	{

		// The exact runtime types must match, so two different subclasses are rejected here even
		// if both hold the same kind of value.
		if(firstValue.GetType ().UnderlyingSystemType != secondValue.GetType ().UnderlyingSystemType)
		{
			Debug.LogError("The values in  [ " + GetInstanceID() + " ]  are of different Logic behavoir types.");
			return;
		}

		if(firstValue is BoolLogicBase)
		{
			if((bool)firstValue.GetValue () == (bool)secondValue.GetValue())
			{
				FireTrueList();
			}
			else
			{
				FireFalseList();
			}
		}else if(firstValue is FloatLogicBase)
		{
			// Floats are compared exactly with no tolerance, so values that differ only by
			// rounding count as unequal.
			if((float)firstValue.GetValue () == (float)secondValue.GetValue())
			{
				FireTrueList();
			}
			else
			{
				FireFalseList();
			}
		}else if(firstValue is IntLogicBase)
		{
			if((int)firstValue.GetValue () == (int)secondValue.GetValue())
			{
				FireTrueList();
			}
			else
			{
				FireFalseList();
			}
		}else if(firstValue is StringLogicBase)
		{
			// The static string.Equals compares ordinally and treats two nulls as equal.
			if(string.Equals(firstValue.GetValue() as string, secondValue.GetValue() as string))
			{
				FireTrueList();
			}
			else
			{
				FireFalseList();
			}
		}
		else
		{
			Debug.LogError("This is an unknown Logic behavoir type assign in [ " + GetInstanceID() + " ] ");
			return;
		}
	}

	void FireTrueList ()
	{
		if (trueFireList.Count == 0)
		{
			return;
		}

		foreach (FireReactorBase fire in trueFireList)
		{
			if (fire != null)
			{
				fire.Fire();
			}
			else
			{
				Debug.LogError("Reactor not specified in trigger inside of  [ " + GetInstanceID() + " ] ");
			}
		}
	}

	void FireFalseList ()
	{
		if (falseFireList.Count == 0)
		{
			return;
		}
		
		foreach (FireReactorBase fire in falseFireList)
		{
			if (fire != null)
			{
				fire.Fire();
			}
			else
			{
				Debug.LogError("Reactor not specified in trigger inside of  [ " + GetInstanceID() + " ] ");
			}
		}
	}
}
