/*
 * Writes the current local time, formatted, into every TextMesh in the list on each update.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// All the code to control a simple digital clock
/// </summary>
public abstract class ClockBehaviorImpl : BehaviorBase
{
	public List<TextMesh> meshes;
	public bool twelveHourTime;
	public string  customFormat;

	private DateTime myTime;
	private string timeString;

	protected ClockBehaviorImpl()
	{
	}

	public override void UpdateBehavior()
	{
		UpdateTime();
	}

	private void UpdateTime()
	{
		myTime = DateTime.Now;
		string format = "HH:mm:ss";
		// A non-empty custom format takes priority over the twelve-hour flag. The twelve-hour
		// pattern has no AM/PM marker, so 15:04:09 shows as "3:04:09".
		if (!string.IsNullOrEmpty(customFormat))
		{
			format = customFormat;
		}
		else if (twelveHourTime)
		{
			format = "h:mm:ss";
		}
		timeString = myTime.ToString(format);
		foreach (TextMesh mesh in meshes)
		{
			mesh.text = timeString;
		}
	}
}
