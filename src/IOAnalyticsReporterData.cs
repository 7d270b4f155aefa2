/// <summary>
/// Create builds an IOAnalyticsReporter for filename, wired to the container's EnqueueEvents.
/// </summary>
public class IOAnalyticsReporterData : DataBase<IAnalyticsReporter, IAnalyticsManager>
{
	public AnalyticInterface interfaces;
	public string filename;

	public override IAnalyticsReporter Create( IAnalyticsManager container )
	{
		return new IOAnalyticsReporter( this.filename, new SerializationHandler(), container.EnqueueEvents );
	}
}
