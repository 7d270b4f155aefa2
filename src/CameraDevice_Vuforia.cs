/*
 * Adapts the platform-neutral ICameraDevice to Vuforia's CameraDevice singleton. Each call first
 * checks that the singleton exists; if it does not, a warning is logged and the call fails by
 * returning false, null or DEFAULT. Private switch helpers translate the cross-platform enums into
 * Vuforia's enums and back, and they throw NotImplementedException for any value they do not map.
 */
using System;
using UnityEngine;
using Vuforia;

public class CameraDevice_Vuforia : ICameraDevice
{
	public CameraDevice_Vuforia()
	{

	}

    public bool IsAvailable()
	{
		if (CameraDevice.Instance == null)
		{
			Utilities.Log.Warning("CameraDevice_Vuforia::IsAvailable -- CameraDevice.Instance == null!");
			return false;
		}
		return true;
	}

	public bool Init(CameraDirection crossPlatformDirection)
	{
		// The direction is mapped before availability is checked, so an unmapped value throws even
		// when no camera exists; && then skips Vuforia's Init when the camera is unavailable.
		CameraDevice.CameraDirection vuforiaDirection = GetVuforiaDirection(crossPlatformDirection);
		return IsAvailable() && CameraDevice.Instance.Init(vuforiaDirection);
	}

	public bool DeInit()
	{
		return IsAvailable() && CameraDevice.Instance.Deinit();
	}

	public bool Start()
	{
		return IsAvailable() && CameraDevice.Instance.Start();
	}

    public bool SetFocusMode(CameraFocusMode crossPlatformFocusMode)
	{
		// As in Init, an unmapped focus mode throws before the availability check.
		CameraDevice.FocusMode vuforiaFocusMode = GetVuforiaFocusMode(crossPlatformFocusMode);
		return IsAvailable() && CameraDevice.Instance.SetFocusMode(vuforiaFocusMode);
	}

	public bool SetFlashlightEnabled(bool enable)
	{
		// Maps the flashlight switch onto Vuforia's flash torch mode.
		return IsAvailable() && CameraDevice.Instance.SetFlashTorchMode(enable);
	}

	public bool SetFrameFormat(CameraPixelFormat crossPlatformPixelFormat, bool enable)
	{
		// An unmapped pixel format throws here before any availability check runs.
		Image.PIXEL_FORMAT vuforiaPixelFormat = GetVuforiaPixelFormat(crossPlatformPixelFormat);
		return IsAvailable() && CameraDevice.Instance.SetFrameFormat(vuforiaPixelFormat, enable);
	}

    public Image GetImage(CameraPixelFormat crossPlatformPixelFormat)
	{
		Image.PIXEL_FORMAT vuforiaPixelFormat = GetVuforiaPixelFormat(crossPlatformPixelFormat);
		// Returns null rather than throwing when the camera singleton is missing.
		return IsAvailable() ? CameraDevice.Instance.GetCameraImage(vuforiaPixelFormat) : null;
	}

	public CameraDirection GetDirection()
	{
		// Returns DEFAULT when the camera is unavailable, so callers cannot tell that case apart
		// from a genuine default direction.
		if (!IsAvailable())
		{
			return CameraDirection.DEFAULT;
		}
		CameraDevice.CameraDirection vuforiaCameraDirection = CameraDevice.Instance.GetCameraDirection();
		return GetCrossPlatformDirection(vuforiaCameraDirection);
	}

	/// <summary>
	/// Only continuous and trigger autofocus are mapped; every other mode throws.
	/// </summary>
	private CameraDevice.FocusMode GetVuforiaFocusMode(CameraFocusMode crossPlatformFocusMode)
	{
		CameraDevice.FocusMode vuforiaFocusMode = default(CameraDevice.FocusMode);
		switch (crossPlatformFocusMode)
		{
			case CameraFocusMode.CONTINUOUS_AUTO:
				vuforiaFocusMode = CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO;
				break;
			case CameraFocusMode.TRIGGER_AUTO:
				vuforiaFocusMode = CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO;
				break;
			default:
				throw new NotImplementedException();
		}
		return vuforiaFocusMode;
	}

	/// <summary>
	/// Only RGBA8888 and GRAYSCALE are mapped; any other format falls through to the throw.
	/// </summary>
	private Image.PIXEL_FORMAT GetVuforiaPixelFormat(CameraPixelFormat crossPlatformPixelFormat)
	{
		switch (crossPlatformPixelFormat)
		{
			case CameraPixelFormat.RGBA8888:
				return Image.PIXEL_FORMAT.RGBA8888;
			case CameraPixelFormat.GRAYSCALE:
				return Image.PIXEL_FORMAT.GRAYSCALE;
		}
		throw new NotImplementedException();
	}
	
	/// <summary>
	/// BACK, DEFAULT and FRONT each map one to one onto Vuforia's directions.
	/// </summary>
	private CameraDevice.CameraDirection GetVuforiaDirection(CameraDirection crossPlatformDirection)
	{
		CameraDevice.CameraDirection cameraDirection = default(CameraDevice.CameraDirection);
		switch (crossPlatformDirection)
		{
			case CameraDirection.BACK:
				cameraDirection = CameraDevice.CameraDirection.CAMERA_BACK;
				break;
			case CameraDirection.DEFAULT:
				cameraDirection = CameraDevice.CameraDirection.CAMERA_DEFAULT;
				break;
			case CameraDirection.FRONT:
				cameraDirection = CameraDevice.CameraDirection.CAMERA_FRONT;
				break;
			default:
				throw new NotImplementedException();
		}
		return cameraDirection;
	}
	
	/// <summary>
	/// This is the reverse of GetVuforiaDirection, so a direction round-trips unchanged, for
	/// example FRONT to CAMERA_FRONT and back to FRONT.
	/// </summary>
	private CameraDirection GetCrossPlatformDirection(CameraDevice.CameraDirection vuforiaCameraDirection)
	{
		CameraDirection crossPlatformDirection = CameraDirection.DEFAULT;
		switch (vuforiaCameraDirection)
		{
			case CameraDevice.CameraDirection.CAMERA_BACK:
				crossPlatformDirection = CameraDirection.BACK;
				break;
			case CameraDevice.CameraDirection.CAMERA_DEFAULT:
				crossPlatformDirection = CameraDirection.DEFAULT;
				break;
			case CameraDevice.CameraDirection.CAMERA_FRONT:
				crossPlatformDirection = CameraDirection.FRONT;
				break;
			default:
				throw new NotImplementedException();
		}
		return crossPlatformDirection;
	}

}
