/*
 * Reads two numerical logic values as floats, compares them with the chosen operator and fires
 * every reactor in either the true list or the false list. Fire checks that both values are set,
 * and DoCompare does the conversion and the comparison. A null result from DoCompare means the
 * operator is not one it handles, and that stops the firing with an error.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Compares two numerical values and fires the true or false reactor list.
/// </summary>
public abstract class NumericalLogicCompareReactorImpl : FireReactorBase
{
	// Public

	public NumericalCompare compareType;

	public List<FireReactorBase> trueFireList = new List<FireReactorBase>();
	public List<FireReactorBase> falseFireList = new List<FireReactorBase>();

	public NumericalLogicBase firstValue;
	public NumericalLogicBase secondValue;

	/// <summary>
	/// Fire this instance.
	/// </summary>
	override public void Fire()
	{
		if (firstValue == null || secondValue == null)
		{
			Debug.LogError("First and/or second value are not set in  [ " + GetInstanceID() + " ] ");
			return;
		}

		bool didCompare;

		// Boxed as object so that null can report an unknown operator, separate from a false
		// result.
		object compareAnswer = DoCompare();

		if(compareAnswer == null)
		{
			Debug.LogError("Modifier type is unknown in  [ " + GetInstanceID() + " ] ");
			return;
		}

		didCompare = (bool)compareAnswer;

		if (didCompare)
		{
			FireTrueList();
		}
		else
		{
			FireFalseList();
		}
	}

	object DoCompare()
	{
		float firstValue = 0;
		float secondValue = 0;
		int intValue = 0;

		// Int values are widened to float before comparing, so ints above 16777216 can round to
		// the same float. A value of any other type stays 0.
		if(this.firstValue is FloatLogicBase)
		{
			firstValue = (float)this.firstValue.GetValue();
		}else if(this.firstValue is IntLogicBase)
		{
			intValue = (int)this.firstValue.GetValue();
			firstValue = intValue;
		}

		if(this.secondValue is FloatLogicBase)
		{
			secondValue = (float)this.secondValue.GetValue();
		}else if(this.secondValue is IntLogicBase)
		{
			intValue = (int)this.secondValue.GetValue();
			secondValue = intValue;
		}

		switch(compareType)
		{
		case NumericalCompare.Equal :
			return firstValue == secondValue;
		case NumericalCompare.GreaterThan :
			return firstValue > secondValue;
		case NumericalCompare.LessThan :
			return firstValue < secondValue;
		case NumericalCompare.GreaterThanOrEqualTo :
			return firstValue >= secondValue;
		case NumericalCompare.LessThanOrEqualTo :
			return firstValue <= secondValue;
		default :
			return null; 
		}
	}

	void FireTrueList ()
	{
		if (trueFireList.Count == 0)
		{
			return;
		}

		// Null entries are logged and skipped, so the rest of the list still fires in list order.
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

	public enum NumericalCompare
	{
		Equal,
		GreaterThan,
		LessThan,
		GreaterThanOrEqualTo,
		LessThanOrEqualTo
	}
}
