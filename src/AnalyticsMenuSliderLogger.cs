/*
 * Same press logging as the button logger, reporting the type "Slider".
 */
using UnityEngine;
using Utilities;

public class AnalyticsMenuSliderLogger : AnalyticsMenuInputLogger
{
    protected override string InputType
    {
        get { return "Slider"; }
    }
}
