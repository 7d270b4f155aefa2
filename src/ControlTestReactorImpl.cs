/*
 * Writes each control value to the log as the configured text, an equals sign and the number.
 */
using System.Xml.XPath;
using System.Xml.Xsl;

using UnityEngine;

/// <summary>
/// Logs the control value.
/// </summary>
public abstract class ControlTestReactorImpl : ControlReactorBase
{
    public string ControlText = "control";

    public override void Control(float val)
    {
        BehaviorBase.Log(ControlText + " = " + val.ToString(), null);
    }
}
