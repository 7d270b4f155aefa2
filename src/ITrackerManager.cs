/*
 * Puts the AR SDK behind one interface with availability queries, start and stop calls that each
 * return a bool result, and data set creation and activation.
 */
using System.Collections.Generic;

// Image tracking, cloud recognition and data sets of the AR SDK.
public interface ITrackerManager
{
	bool ReInit(bool initAndStartTrackers);

	/// <summary>
	/// Callers can use the availability queries to check that a piece exists before using it.
	/// </summary>
	bool IsTrackerManagerAvailable();

	bool IsImageTrackerAvailable();

	bool IsImageTrackerActive();

	bool IsStateManagerAvailable();

	bool IsCloudRecognitionAvailable();

	bool IsCloudRecognitionActive();

	bool StartCloudRecognition();

	bool StopCloudRecognition();

	bool StopAndClearTrackables(bool restartCloudRecognition);

	bool ResetExtendedTracking();

	bool StartImageTracking();

	bool StopImageTracking();

	IEnumerable<DataSet> GetDataSets();

	bool ActivateDataSet(DataSet dataSet);

	DataSet CreateDataSet();

	bool StartExtendedTracking(ExtendedTrackable trackable);

	StateManager GetStateManager();

	bool SetPersistentMode(bool on);
}
