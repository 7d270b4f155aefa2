/*
 * Scans camera frames for QR codes on a background thread and opens each decoded text as a web
 * page. QRData carries the scan interval and creates the QRScanner component. The scanner starts
 * one thread per activation. Each pass reads a grayscale frame, decodes it with ZXing and passes
 * the text to addTarget as QRTargetData. Incrementing threadKey on activation and deactivation is
 * what ends an old thread's loop. QRTargetData presents the page and then reports failure, so no
 * tracked target is created.
 */
using System;
using System.Threading;

using UnityEngine;

using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.Datamatrix;

public class QRData : ScannerData
{
	/// <summary>
	/// Seconds between scans. Init turns positive values into milliseconds, for example 2 into
	/// 2000, and leaves -1 or 0 unchanged.
	/// </summary>
	int scanInterval = -1;
	
	public QRData ()
	{
	}
	public QRData (int scanInterval)
	{
		this.scanInterval = scanInterval;
	}

	public override ScannerBase Create (ARManager container)
	{
		QRScanner qrScanner = container.gameObject.AddComponent<QRScanner>();
		qrScanner.Init(scanInterval, container.RegisterARStateChange, container.AddTarget);
		return qrScanner;
	}

    /// <summary>
    /// Two configurations are equal when their scan intervals match.
    /// </summary>
    public override bool Equals(object obj)
    {
        QRData objAsQRData = obj as QRData;

        if (objAsQRData == null)
        {
            return false;
        }

        return this.scanInterval == objAsQRData.scanInterval;
    }
}

public class QRScanner : ScannerBase
{
	int scanInterval = -1;
	readonly QRCodeReader qrReader = new QRCodeReader ();
	volatile int threadKey;
	Thread qrThread;
	
	public void Init (int scanInterval, ARManager.ARStateChangedRegister register, Action<ScannerTargetData> addTarget)
	{
        Status = ObjectStatus.Init;

		Init (addTarget);
		RegisterARStateChanged(register);
		
		this.scanInterval = scanInterval;
		if (scanInterval > 0)
		{
			this.scanInterval = scanInterval * 1000;
		}

        Status = ObjectStatus.Inactive;
    }
	
	protected override bool DoActivate ()
	{
		Utilities.Log.Debug("QR Scanner: Activating");

		ARManager.WaitVuforiaInitialized(
	    ()=>
		{
				Loom.QueueOnMainThread(() =>
				{
					PluginFactory.CameraDevice.SetFrameFormat(CameraPixelFormat.GRAYSCALE, false);
					PluginFactory.CameraDevice.SetFrameFormat(CameraPixelFormat.GRAYSCALE, true);

					// Only one thread runs at a time. The key is incremented before Start so the
					// new thread captures the new value.
					if (qrThread == null)
					{
						threadKey++;
						qrThread = new Thread(Scan);
						qrThread.Name = "QR Scan Thread";
						qrThread.Start();
					}
				});
	        }
	    );

		return true;
	}
	
	protected override bool DoDeactivate ()
	{
		Utilities.Log.Debug("QR Scanner: Deactivating");

		if (qrThread != null)
		{
			// Changing the key makes the running loop exit after its current sleep; the thread is
			// not joined.
			threadKey++;
			qrThread = null;
		}

		return true;
	}
	
	protected override bool DoDestroy ()
	{
        if (Status == ObjectStatus.Active)
        {
            Deactivate();
        }

		Utilities.Log.Debug("QRScanner: Destroying");

		return true;
	}
	
	void Scan ()
	{
		// This value is compared on every pass to detect a newer activation or a deactivation.
		int currentThreadKey = threadKey;
		do
		{
			Image image = PluginFactory.CameraDevice.GetImage (CameraPixelFormat.GRAYSCALE);
			if(image != null)
			{
				BinaryBitmap binaryMap = new BinaryBitmap 
						(new HybridBinarizer (
						new RGBLuminanceSource (
						image.Pixels, 
						image.BufferWidth, 
						image.BufferHeight, 
						RGBLuminanceSource.BitmapFormat.Gray8
						)
						));
				
				ZXing.Result decodedResult = qrReader.decode (binaryMap);
				
				if (decodedResult != null)
				{
					addTarget (new QRTargetData (decodedResult.Text));
				}
			}
			
			// Clamps the unconverted -1 to zero so Sleep never receives a negative value.
			Thread.Sleep (Math.Max (scanInterval, 0));
		} while (currentThreadKey == threadKey && this.Status == ObjectStatus.Active);
	}
}

public class QRTargetData : ScannerTargetData
{
	string url;
	
	public QRTargetData (string result)
	{
		url = result;
	}

	public override void Create (Targets.TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingFound, Targets.TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingLost, Targets.TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingExtended, Targets.TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingDestroyed, Action<Targets.IInitializableTarget, ScannerTargetData> addTarget, Action<ScannerTargetData> targetCreationFailed)
	{
		// Opens the decoded text as a page and then reports creation as failed, since a QR code
		// yields no trackable target.
		Utilities.Presentations.PresentWebPage(url, string.Empty, GlobalDataKeys.ShareType.NONE, true, "-1", "-1", "-1", "-1");
		targetCreationFailed(this);
	}
}
