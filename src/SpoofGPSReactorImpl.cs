using UnityEngine;

/// <summary>
/// Sets or clears spoofed GPS coordinates.
/// </summary>
public abstract class SpoofGPSReactorImpl : FireReactorBase
{
	// Public
	public float lat;
	public float lng;
	public bool clear;

    /// <summary>
    /// Fire this instance.
    /// </summary>
    override public void Fire()
    {
        // Clearing only drops the spoofed value; AllowGPS is left as it was.
        if (clear)
        {
            Utilities.LocationProvider.spoofedCoords = null;
        }
        else
        {
            // GPS is switched on so the spoofed result is used; the location is refreshed below in
            // both branches.
            Utilities.LocationProvider.AllowGPS = true;
            Utilities.LocationProvider.spoofedCoords = new CoordinateResult();
            Utilities.LocationProvider.spoofedCoords.acquired = true;
            Utilities.LocationProvider.spoofedCoords.enabled = true;
            Utilities.LocationProvider.spoofedCoords.failed = false;
            // Stored as (lat, lng) in x and y order.
            Utilities.LocationProvider.spoofedCoords.coordinates = new Vector2(lat, lng);
        }
        // A location already acquired, or given up on, is read again, so the change takes effect.
        Utilities.LocationProvider.ResetLocationProvider();
        Utilities.LocationProvider.UpdateLocation();
    }
}
