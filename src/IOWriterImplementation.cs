using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Utilities;

public class IOWriterImplementation : AAnalyticsImplementation
{
    private const string APPENDED = ",";
    string filePath;
    long maxSizeBytes;
    SerializationDelegate serializationHandle;

    public IOWriterImplementation(AnalyticInterface interfaces, string filename, long maxSizeBytes, SerializationDelegate serializationHandle)
        : base(interfaces)
    {
        // The file sits in the application cache, and the name is combined under that folder.
        this.filePath = Path.Combine(Utilities.DeviceData.ApplicationCachePath, filename); 
        this.maxSizeBytes = maxSizeBytes;
        this.serializationHandle = serializationHandle;
    }

    protected override void EventQueueFire(Queue<AnalyticEvent> queue)
    {
        if (queue.Count > 0)
        {
            FireEvents(queue);
        }
    }

    private void FireEvents(Queue<AnalyticEvent> queue)
    {
        if (queue == null)
        {
            ErrorSystem.RaiseSoftError(new NullReferenceException("IO Writer: Event Queue Null"));
            return;
        }

        // The file holds a single JSON-style array. New batches are spliced in before the closing
        // bracket, so the file stays one array.
        using (var fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write))
        {
            //Second Check After We Open the File Because the File Size May Have Changed Between the Moment We Check and Open, close, and Write to the File
            if (maxSizeBytes == 0 || new FileInfo(filePath).Length < maxSizeBytes)
            {
                if (fs.Length > 2)
                {
                    //place the write head position just before the "]" character at the end of the file.
                    fs.Seek(-2, SeekOrigin.End);
                }
                using (var writer = new StreamWriter(fs, System.Text.Encoding.UTF8))
                {
                    var qData = serializationHandle(queue);
                    queue.Clear();
                    if (fs.Length > 2)
                    {
                        // since we are overriting the "]" character at the end of the file, add the "," to the start of the string
                        qData = APPENDED + qData.Substring(1);
                    } 

                    writer.Write(qData);
                    writer.Close(); 
                }
                fs.Close();
            }
            else
            {
                ErrorSystem.RaiseSoftError(new NullReferenceException("IO Writer: File Size Maximum Met"));
            }
        }
    }
}
