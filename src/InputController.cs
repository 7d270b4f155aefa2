using System;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;

/// <summary>
/// Wraps up all of the UICameras in the system; singleton.
/// </summary>
public class InputController : MonoBehaviour
{    
    /// <summary>
    /// Input re-enables itself after this long even if an Allow call never comes.
    /// </summary>
    private const double TIMEOUT_DURATION = 5000; // 5 seconds

    private static int disallow_count;
    private static readonly HashSet<UICamera> ui_cameras = new HashSet<UICamera>();
    private static Timer timeoutTimer = null;

    void Awake()
    {
        ui_cameras.UnionWith(GetComponentsInChildren<UICamera>(true));
    }

    /// <summary>
    /// Adds the camera to the list of cameras to control.
    /// </summary>
    /// <param name="camera"> the camera to add.
    public static void AddCameraToControl(UICamera camera)
    {
        if (!ui_cameras.Contains(camera))
        {
            ui_cameras.Add(camera);
            // A camera registered while input is blocked starts disabled, so it matches the
            // others.
            if (disallow_count > 0)
                camera.enabled = false;
        }
    }

    /// <summary>
    /// Removes the camera from the list of cameras to control.
    /// </summary>
    /// <param name="camera"> the camera to remove.
    public static void RemoveCameraFromControl(UICamera camera)
    {
        if(ui_cameras.Contains(camera))
        {
            ui_cameras.Remove(camera);
        }
    }

    /// <summary>
    /// Allow input (if all casters agree to allow).
    /// </summary>
    public static void Allow()
    {
        // Calls must pair with Disallow; an extra Allow drives the count negative, and input then
        // stays on through the next Disallow.
        disallow_count--;
        if (disallow_count == 0)
            SetInputAllowed(true);
    }

    /// <summary>
    /// Disallow input.
    /// </summary>
    public static void Disallow()
    {
        // Only the first nested Disallow switches cameras off; later calls only add to the count.
        if (disallow_count++ == 0)
            SetInputAllowed(false);
    }

    static void SetInputAllowed(bool enabled)
    {
        foreach (var camera in ui_cameras)
        {
            if (camera)
                camera.enabled = enabled;
        }

        if (timeoutTimer != null)
        {
            timeoutTimer.Stop();
        }

        if (!enabled)
        {
            // This System.Timers timer fires on a worker thread, so the handler passes control to
            // the main thread through Loom before touching cameras.
            timeoutTimer = new Timer(TIMEOUT_DURATION);
            timeoutTimer.AutoReset = false;
            timeoutTimer.Elapsed += HandleTimeoutElapsed;
            timeoutTimer.Start();
        }
    }

    private static void HandleTimeoutElapsed(object sender, ElapsedEventArgs e)
    {
        Loom.QueueOnMainThread(EnableInput);
    }

    private static void EnableInput()
    {
        // This forces input back on without resetting disallow_count, so later Allow calls keep
        // counting down from the stale value.
        SetInputAllowed(true);
    }
}
