/*
 * Keeps one static GPS reading, gated by a stored user preference, a configuration flag and a
 * failure budget. Setting AllowGPS saves the choice, then either starts a coroutine that polls the
 * location service every few seconds or stops the service. Each poll replaces the current result.
 * Three failed polls with no success between them, or the user turning location off, make AllowGPS
 * false for the session until ResetLocationProvider clears the count. A spoofed result, when set,
 * overrides the reading.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Utilities
{
	public class LocationProvider {
		private const float GPS_RETRY_INTERVAL = 3.0f;
		private const int COORDINATE_RETRIES = 3;

		private static LocationServiceStatus previousStatus = LocationServiceStatus.Initializing;
		private static LocationServiceStatus currentStatus = LocationServiceStatus.Initializing;
		private static CoordinateResult currentCoordinates = new CoordinateResult();
		private static int coordinateRetryCount = 0;

		public static bool ConfigurationAllowsGPS = false;

		private static bool? _allowGPS = null;
		public static bool AllowGPS {
			get
			{
				if(!_allowGPS.HasValue)
				{
					// Without an identity no key can be built, so false is returned and nothing is
					// cached; the preference is read again on the next access.
					if (ConfigurationManager.CurrentIdentity == null) {
						return false;
					}
					_allowGPS = Convert.ToBoolean(PlayerPrefs.GetInt(ConfigurationManager.CurrentIdentity.AppBrand + GlobalDataKeys.PlayerPrefKeys.ALLOW_GPS_KEY, 0));
				}
				// For example, with the stored preference and the configuration flag both true but
				// three failures counted, this yields false, which ends the polling loop.
				return _allowGPS.Value && ConfigurationAllowsGPS && (coordinateRetryCount < COORDINATE_RETRIES);
			}

			set
			{
				// Assigning the value already stored does nothing, so no permission request,
				// restart or stop happens.
				if(!_allowGPS.HasValue || _allowGPS.Value != value)
				{
					DeviceData.RequestLocationPermission(false);
					_allowGPS = value;
					PlayerPrefs.SetInt(ConfigurationManager.CurrentIdentity.AppBrand + GlobalDataKeys.PlayerPrefKeys.ALLOW_GPS_KEY, Convert.ToInt32(value));

					if(ConfigurationAllowsGPS && value)
					{
						UpdateLocation();
					}
					else
					{
						if((Input.location.status != LocationServiceStatus.Stopped))
						{
							Input.location.Stop();
						}

						currentCoordinates.enabled = false;
						currentCoordinates.acquired = false;
					}
				}
			}
		}
		
		/// <summary>
		/// When set, Coordinates returns this object instead of the device's reading, bypassing
		/// the AllowGPS check.
		/// </summary>
		public static CoordinateResult spoofedCoords = null;
		public static CoordinateResult Coordinates {
			get
			{
				return spoofedCoords ?? currentCoordinates;
			}
		}

		public static void ResetLocationProvider()
		{
			previousStatus = LocationServiceStatus.Initializing;
			currentStatus = LocationServiceStatus.Initializing;
			currentCoordinates = new CoordinateResult();
			coordinateRetryCount = 0;
		}

		public static void UpdateLocation()
		{
			Loom.Current.StartCoroutine(AcquireLocation());
		}

		private static IEnumerator AcquireLocation()
		{
			// The loop ends once a reading is acquired without a failure, or once AllowGPS turns
			// false, such as when the retry budget runs out.
			while (AllowGPS && (Coordinates.failed || !Coordinates.acquired))
			{
				UpdateCoordinates();
                yield return new WaitForSeconds(GPS_RETRY_INTERVAL);	
			}
			yield break;
		}
		
		private static void UpdateCoordinates()
		{
			if (spoofedCoords != null )
			{
				currentCoordinates = spoofedCoords;
				return;
			}

			if (!AllowGPS)
			{
                return;
			}


            bool enabled = Input.location.isEnabledByUser;
            if (enabled)
            {
                // A fresh result on each attempt clears the failed flag left by the previous
                // attempt.
                currentCoordinates = new CoordinateResult();
                currentCoordinates.enabled = enabled;
                currentStatus = Input.location.status;

                if (currentStatus == LocationServiceStatus.Stopped)
                {
                    Input.location.Start();
                    // If the status read right after Start is not Running, this attempt counts as
                    // a failure and is retried after the interval.
                    currentStatus = Input.location.status;
                }

                if (currentStatus == LocationServiceStatus.Running)
                {
                    coordinateRetryCount = 0;
                    currentCoordinates.coordinates = new Vector2((float)Input.location.lastData.latitude, (float)Input.location.lastData.longitude);
                    currentCoordinates.acquired = true;
                }
                else
                {
                    Log.Error("LocationProvider::UpdateCoordinates - Location Service Failed On Attempt " + coordinateRetryCount.ToString() + " with status " + currentStatus.ToString());
                    currentCoordinates.failed = true;
                    coordinateRetryCount += 1;
                }

                // The service is left running only while GPS is still allowed and no reading has
                // come in, so the next poll can read it without starting it again.
                if (!AllowGPS || currentCoordinates.acquired || currentStatus == LocationServiceStatus.Failed)
                {
                    Input.location.Stop();
                }
                
                previousStatus = currentStatus;

            }
			else
			{
                Log.Error("LocationProvider::UpdateCoordinates - Location Service Disabled By User - Disabling Usage for Session");
                Input.location.Stop();
				// Setting the count to the limit makes AllowGPS false for the rest of the session.
				coordinateRetryCount = COORDINATE_RETRIES;
			}
		}
	}
}
