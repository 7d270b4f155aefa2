/*
 * Holds the configuration for the AR subsystem; Create adds an ARManager component to the
 * application container and initializes it from this data, and Equals compares the scanner data
 * element by element and then the target manager.
 */
using System;
using UnityEngine;

public class ARData : ManagerDataBase
{
	public ScannerData[] scannersData;
	public Targets.TargetManager targetManager; // Optional : Leave null for default target manager creation

	public ARData() : base()
	{
	}

	public ARData(ScannerData[] scannersData, Targets.TargetManager targetManager) : base()
	{
		this.scannersData = scannersData;
		this.targetManager = targetManager;
	}

	public override ConfigurationBase Create(ApplicationManager container)
	{
		ARManager manager = container.gameObject.AddComponent<ARManager>();
		AnalyticsReporter reporter = container.AnalyticsReporter;
		// The container's single analytics reporter fills all four analytics roles, and a null
		// targetManager lets Init build a default one.
		manager.Init(scannersData, container.RegisterChangedApplicationState, reporter, reporter, reporter, reporter, targetManager);
		return manager;
	}

	public override bool Equals(System.Object obj)
	{
		if (!(obj is ARData))
		{
			return false;
		}
		ARData arData = (ARData)obj;
		if (ReferenceEquals(this, arData))
		{
			return true;
		}

		if (scannersData.Length != arData.scannersData.Length)
		{
			return false;
		}

		// Order matters: two arrays with the same entries in a different order compare unequal.
		for (int i = 0; i < scannersData.Length; i++)
		{
			if (!scannersData[i].Equals(arData.scannersData[i]))
			{
				return false;
			}
		}

		// The static object.Equals returns true when both are null, false when only one is, and
		// otherwise compares the managers' three cap fields.
		return Equals(targetManager, arData.targetManager);
	}
}
