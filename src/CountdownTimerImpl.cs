/*
 * Shows the time left until a fixed UTC date. ActivateBehavior builds the target from the six
 * integer fields. Each update subtracts the current UTC time and writes days, hours, minutes and
 * seconds into their TextMesh lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Debug = UnityEngine.Debug;

/// <summary>
/// This behavior displays remaining time before a specified date.
/// </summary>
public abstract class CountdownTimerImpl : BehaviorBase
{
    /// <summary>
    /// Pads to at least two digits, so 7 shows as "07" and 120 days shows as "120".
    /// </summary>
    private const string TIME_FORMAT = "00";

	public int targetYear;
	public int targetMonth;
	public int targetDay;
	public int targetHour;
	public int targetMinute;
	public int targetSecond;

	/// <summary>
	/// Keeps this construction-time value when the fields form no valid date (month 0, for
	/// example), so the countdown soon reads all zeros.
	/// </summary>
	private DateTime targetDate = DateTime.UtcNow;
	private TimeSpan timeLeft;

	/// <summary>
	/// Lists of Days/Hours/Minutes/Seconds TextMeshes
	/// </summary>
	public List<TextMesh> days;
	public List<TextMesh> hours;
	public List<TextMesh> minutes;
	public List<TextMesh> seconds;

	protected CountdownTimerImpl()
	{
	}

	protected override void ActivateBehavior()
	{
		base.ActivateBehavior();

		try
		{
			targetDate = new DateTime(targetYear, targetMonth, targetDay, targetHour, targetMinute, targetSecond, DateTimeKind.Utc);
		}
		catch (ArgumentOutOfRangeException ex)
		{
			Debug.LogException(ex);
		}
	}

	public override void UpdateBehavior()
	{
		UpdateTime();
	}

	private void UpdateTime()
	{
		// Both sides are UTC, so the local time zone does not shift the result.
		timeLeft = targetDate.Subtract(DateTime.Now.ToUniversalTime());
		// A past target clamps to zero instead of showing negative parts.
		if (timeLeft < TimeSpan.Zero)
		{
			timeLeft = TimeSpan.Zero;
		}

		foreach (TextMesh mesh in days)
		{
			// Days is whole days, while Hours, Minutes and Seconds are the remainders. 1 day
			// 2:03:04 left shows "01", "02", "03", "04".
			mesh.text = timeLeft.Days.ToString(TIME_FORMAT);
		}

		foreach (TextMesh mesh in hours)
		{
			mesh.text = timeLeft.Hours.ToString(TIME_FORMAT);
		}

		foreach (TextMesh mesh in minutes)
		{
			mesh.text = timeLeft.Minutes.ToString(TIME_FORMAT);
		}

		foreach (TextMesh mesh in seconds)
		{
			mesh.text = timeLeft.Seconds.ToString(TIME_FORMAT);
		}
	}
}
