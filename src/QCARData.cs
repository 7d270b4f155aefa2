/*
 * Holds the settings for a QCARScanner and builds one on request. Create adds a QCARScanner
 * component to the ARManager's GameObject and initialises it with the stored settings: the preload
 * flag, the dat and xml paths, the target path dictionary and the download-only flag. It also
 * wires in the container's AR state registration and its target adder. Equals compares these
 * settings by value.
 */
using System;
using System.Collections.Generic;

public class QCARData : ScannerData
{
    private bool preload;
    private bool downloadOnly;
    private Dictionary<string, string> targetDataPathsAndroid;
    private string datPath;
    private string xmlPath;

    /// <summary>
    /// Private alias for targetDataPathsAndroid; both names refer to the same dictionary.
    /// </summary>
    private Dictionary<string, string> targetDataPaths { get { return targetDataPathsAndroid; } set { targetDataPathsAndroid = value; } }

    public QCARData()
    {
        targetDataPaths = new Dictionary<string, string>();
    }

    public QCARData(bool preload, string datPath, string xmlPath, Dictionary<string, string> targetDataPaths, bool downloadOnly=false)
    {
        this.preload = preload;
        this.datPath = datPath;
        this.xmlPath = xmlPath;
        this.targetDataPaths = targetDataPaths;
        this.downloadOnly = downloadOnly;
    }

    public override ScannerBase Create(ARManager container)
    {
        var qcar = container.gameObject.AddComponent<QCARScanner>();
        qcar.Init(preload, datPath, xmlPath, targetDataPaths, container.RegisterARStateChange, downloadOnly, container.AddTarget);
        return qcar;
    }

    public override bool Equals(Object obj)
    {
        var comparison = obj as QCARData;
        
        // Check types
        if (comparison == null)
            return false;

        // Check dictionaries & Their Values
        if (targetDataPaths.Keys.Count != comparison.targetDataPaths.Keys.Count)
            return false;
        // Dictionary keys are unique and the counts already match, so finding every key of this
        // instance in the other proves both key sets are equal. A null value in the other instance
        // makes the two unequal, even when this instance also holds null there.
        foreach (var key in targetDataPaths.Keys)
        {
            // Value For Key Missing
            if (!comparison.targetDataPaths.ContainsKey(key) || comparison.targetDataPaths[key] == null)
                return false;
            
            // Value for key is mismatched.
            if (targetDataPaths[key] != comparison.targetDataPaths[key])
                return false;
        }

        // Check other fields.
        return preload == comparison.preload && datPath == comparison.datPath && xmlPath == comparison.xmlPath && downloadOnly == comparison.downloadOnly;
    }

}
