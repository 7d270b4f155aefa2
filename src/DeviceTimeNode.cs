/*
 * Outputs the device's current local time as a string, formatted again on every read of the
 * "string" output. A non-empty customFormat takes priority over the twelve-hour flag, and
 * twenty-four-hour time is the fallback.
 */
using UnityEngine;
using System;

public class DeviceTimeNode : BehaviorNode, iValueNode
{
	const string TWENTY_FOUR_HOUR_FORMAT = "HH:mm:ss";
	const string TWELVE_HOUR_FORMAT = "h:mm:ss";
	
	public bool twelveHourTime;

	public string customFormat;

	DateTime myTime;
	string timeString;
	
	public DeviceTimeNode()
	{
	}
	
	protected override void SetupHooks()
	{
		base.SetupHooks();
		
		outputs.Add("string", new StringOutHook(this, GetTime));
	}
	
	public override void CheckRequirements()
	{
		outputs["string"].hookState = HookState.Required;
		
		base.CheckRequirements();
	}
	
	/// <summary>
	/// Reads DateTime.Now on each call, so two reads in the same frame can differ. For 13:05:09,
	/// the twelve-hour format gives "1:05:09" with no AM/PM marker. An invalid custom format makes
	/// ToString throw a FormatException.
	/// </summary>
	string GetTime(NodeHookBase hook)
	{
		myTime = DateTime.Now;

		string timeFormat = TWENTY_FOUR_HOUR_FORMAT;

		if(!string.IsNullOrEmpty(customFormat))
		{
			timeFormat = customFormat;
		}
		else if(twelveHourTime)
		{
			timeFormat = TWELVE_HOUR_FORMAT;
		}

		timeString = myTime.ToString(timeFormat);

		return timeString;
	}
}
