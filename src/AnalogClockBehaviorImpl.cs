/*
 * Drives analog clock hands from the system clock. OnEnable and every UpdateBehavior call set each
 * assigned hand's local z rotation from DateTime.Now. UpdateBehavior first compares the seconds
 * hand's current angle with the angle stored after the last tick. A difference means the previous
 * positioning moved the hand, so the tick clip plays and the stored angle is refreshed.
 */
using System;
using UnityEngine;

/// <summary>
/// All the code to align {hours, minutes, seconds} hands on an analog clock
/// </summary>
public abstract class AnalogClockBehaviorImpl : BehaviorBase
{
	/// <summary>
	/// Integer division happens before the float conversion, giving 30 degrees per hour here and 6
	/// per minute or second below.
	/// </summary>
	private const float hoursToDegrees = 360 / 12;
	private const float minutesToDegrees = 360 / 60;
	private const float secondsToDegrees = 360 / 60;
	public Transform secondsHand;
	public Transform minutesHand;
	public Transform hoursHand;
	public AudioClip tickSound;
	private float secondsStorage;
	private float secondsChecker;
	private DateTime myTime;
	private TimeSpan myTimespan;

	protected AnalogClockBehaviorImpl()
	{
	}

	void OnEnable()
	{
		PositionHands();
		// Storing the angle just after positioning keeps the first update from treating the hand's
		// initial angle as a tick.
		ResetSecondsStorage();
	}

	public override void UpdateBehavior()
	{
		secondsChecker = secondsHand != null ? secondsHand.localRotation.eulerAngles.z : secondsStorage;

		// The seconds hand moves only when the whole second changes, so this fires about once per
		// second, one frame after the move.
		if (secondsChecker != secondsStorage)
		{
			if (tickSound != null)
			{
				audio.PlayOneShot(tickSound);
			}
			ResetSecondsStorage();
		}
		PositionHands();
	}

	/// <summary>
	/// Sets the hands on the clock to proper rotations.
	/// </summary>
	public void PositionHands()
	{
		myTime = DateTime.Now;
		myTimespan = DateTime.Now.TimeOfDay;

		if (secondsHand != null)
		{
			secondsHand.localRotation = Quaternion.Euler(0,0, myTime.Second * secondsToDegrees);
		}

		if (hoursHand != null)
		{
			// TotalHours includes the fraction, so the hand sweeps smoothly: 15:30 gives 15.5 * 30
			// = 465 degrees, the same pose as 105.
			hoursHand.localRotation = Quaternion.Euler(0,0, (float)(myTimespan.TotalHours * hoursToDegrees));
		}

		if (minutesHand != null)
		{
			minutesHand.localRotation = Quaternion.Euler(0,0, (float)(myTimespan.TotalMinutes * minutesToDegrees));

		}
	}
	/// <summary>
	/// Resets the seconds storage.
	/// </summary>
	public void ResetSecondsStorage()
	{
		if (secondsHand != null)
		{
			secondsStorage = secondsHand.localRotation.eulerAngles.z;
		}
	}
}
