/*
 * Describes a device by manufacturer, exact model or model pattern, and tests it against the
 * running Android device's build values.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class DeviceData
{
	private string manufacturer;
	private string model;
	private string modelRegex;

	public DeviceData() { }

	public bool Matches
	{
		get
		{
			AndroidJavaClass buildClass = new AndroidJavaClass("android.os.Build");

			string manufacturer = buildClass.GetStatic<string>("MANUFACTURER");

			// An empty manufacturer matches any device; a set one must equal the device's,
			// ignoring case.
			if (!string.IsNullOrEmpty(this.manufacturer)&& string.Compare(this.manufacturer, manufacturer, StringComparison.OrdinalIgnoreCase) != 0)
				return false;

			string model    		= buildClass.GetStatic<string>("MODEL");

			// Either an exact model ignoring case or a regex match suffices; with neither set the
			// result is false even if the manufacturer matched.
			if (!string.IsNullOrEmpty(this.model) && string.Compare(this.model, model, StringComparison.OrdinalIgnoreCase) == 0)
				return true;

			if (!string.IsNullOrEmpty(modelRegex) && Regex.IsMatch(model, modelRegex, RegexOptions.IgnoreCase))
				return true;

			return false;
		}
	}
}
