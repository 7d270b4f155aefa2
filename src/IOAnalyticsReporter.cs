/// <summary>
/// Replays analytics events stored in a file in the application cache folder. Once enqueue methods
/// are registered, the file's events are read, deserialized as an array and handed to the batch
/// enqueue delegate. The parameterless constructor leaves the path empty, so Flush finds nothing to
/// send.
/// </summary>
public class IOAnalyticsReporter : IAnalyticsReporter
{
	string filePath;
	ISerializationHandler serializationHandler;
	System.Action<AnalyticEvent[]> enqueueEvents;

	public IOAnalyticsReporter()
	{
		serializationHandler = new SerializationHandler();
	}

	public IOAnalyticsReporter( string filename, ISerializationHandler serializationHandler, System.Action<AnalyticEvent[]> enqueueEvents )
	{
		this.filePath = System.IO.Path.Combine( Utilities.DeviceData.ApplicationCachePath, filename );
		this.serializationHandler = serializationHandler;
		this.enqueueEvents = enqueueEvents;
	}

	public void RegisterEnqueueMethods( System.Action<AnalyticEvent> enqueueEvent, System.Action<AnalyticEvent[]> enqueueEvents, System.Action forceFlush )
	{
		// Flush runs only after the batch delegate is stored, so the events have somewhere to go.
		this.enqueueEvents = enqueueEvents;
		// Flush leftover analytics
		Flush();
	}

	public void Flush()
	{
		var leftoverEvents = ReadIOAnalytics();
		if (leftoverEvents != null)
		{
			// A deserialized array is passed on as a whole, even when it is empty.
			enqueueEvents( leftoverEvents );
		}
	}

	AnalyticEvent[] ReadIOAnalytics()
	{
		// The parameterless constructor leaves the path empty, so there is no file to read.
		if (string.IsNullOrEmpty( filePath ))
		{
			return null;
		}

		if (System.IO.File.Exists( filePath ))
		{
			var fileContent = System.IO.File.ReadAllText( filePath );
			// The whole file is read and deserialized as a single AnalyticEvent array.
			var events = serializationHandler.Deserialize<AnalyticEvent[]>( fileContent );
			return events;
		}

		return null;
	}
}
