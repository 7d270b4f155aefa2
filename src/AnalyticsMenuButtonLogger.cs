/*
 * Menu input logger that reports presses with the input type "Button".
 */
using UnityEngine;
using Utilities;

public class AnalyticsMenuButtonLogger : AnalyticsMenuInputLogger
{
    protected override string InputType
    {
        get { return "Button"; }
    }
}
