/*
 * Holds the state for certificate validation: an unsignaled wait handle, fingerprint and root
 * collections created on first use, and a mutex and map shared by every instance.
 */
using System.Net.Security;
using System.Threading;
using System.Collections.Generic;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

public partial class MonoCertificateValidator : ICertificateValidation {
	/// <summary>
	/// Starts unsignaled, so any wait on it blocks until another call sets it.
	/// </summary>
	private ManualResetEvent rootCertsReadyEvent = new ManualResetEvent(false);
	private Dictionary<string, string> _fingerprints;
	/// <summary>
	/// Created on first read, so callers never see null.
	/// </summary>
	private Dictionary<string, string> Fingerprints {
		get {
			if (_fingerprints == null)
				_fingerprints = new Dictionary<string, string>();
			return _fingerprints;
		}
	}

	private X509Certificate2Collection _roots;
	private X509Certificate2Collection Roots {
		get {
			if (_roots == null)
				_roots = new X509Certificate2Collection();
			return _roots;
		}
	}

	/// <summary>
	/// Static, so one lock guards the single Accepted map that all instances share.
	/// </summary>
	private static Mutex validationMutex = new Mutex();
	private static Dictionary<string, string> _accepted;
	private static Dictionary<string, string> Accepted {
		get {
			if (_accepted == null)
				_accepted = new Dictionary<string, string>();
			return _accepted;
		}
	}

	public MonoCertificateValidator () {
		rootCertsReadyEvent.Reset();
	}
}
