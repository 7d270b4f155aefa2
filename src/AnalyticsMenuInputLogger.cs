/*
 * Unity component that reports a press on its game object to the assigned analytics service,
 * tagged with the subclass's input type and the object's name.
 */
using UnityEngine;
using Utilities;

public abstract class AnalyticsMenuInputLogger : MonoBehaviour
{
    [HideInInspector]
    public IAnalyticsApp analytics;

    protected abstract string InputType
    {
        get;
    }

    void OnPress(bool isPressed)
    {
        // Only the press-down call logs; the release call is ignored.
        if (isPressed)
        {
            if (analytics == null)
            {
                Log.Warning("Analytics Menu Button Logger: On Press: Analytics was null.");
                return;
            }

            analytics.LogMenuButtonPressed(InputType, this.name);
        }
    }
}
