/*
 * Holds one configuration: a default state, the manager data used to build managers, and a device
 * list that decides whether the system sleep timeout applies.
 */
using System.Collections.Generic;

using UnityEngine;


public class Configuration
{
	public ApplicationManager.ApplicationState defaultState { get; private set; }

	public ManagerDataBase[] managersData;
	public DeviceData[] useSystemSleepTimeout { get; private set; }

	public Configuration() { }

	public Configuration(ManagerDataBase[] managersData)
	{
		this.managersData = managersData;
	}

	/// <summary>
	/// True if any non-null entry matches the running device; a null or empty list gives false.
	/// </summary>
	public bool UseSystemSleepTimeout()
	{
		if (useSystemSleepTimeout != null)
		{
			for (int i = 0; i < useSystemSleepTimeout.Length; i++)
			{
				if (useSystemSleepTimeout[i] != null && useSystemSleepTimeout[i].Matches)
					return true;
			}
		}

		return false;
	}

	public List<ConfigurationBase> GetManagers(ApplicationManager container)
	{
		List<ConfigurationBase> managers = new List<ConfigurationBase>();

		// Builds a new list on each call, one manager per data entry in array order.
		for (int i = 0; i < managersData.Length; i++)
			managers.Add(managersData[i].Create(container));

		return managers;
	}


	public override bool Equals(object obj)
	{
		Configuration config = obj as Configuration;
		if (config == null)
			return false;

		// Order-sensitive: equal-length arrays must match element by element, then defaultState
		// decides; the sleep-timeout devices are not compared.
		if (managersData.Length != config.managersData.Length)
			return false;

		for (int i = 0; i < managersData.Length; i++)
		{
			if (!managersData[i].Equals(config.managersData[i]))
				return false;
		}

		return defaultState == config.defaultState;
	}
}
