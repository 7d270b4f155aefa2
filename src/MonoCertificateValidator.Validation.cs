using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Threading;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Checks server certificates in managed code: a certificate whose fingerprint is trusted is
/// accepted as it is, any other must chain up to one of the PEM roots shipped in StreamingAssets
/// and match the requested host. Accepted certificates are remembered per host.
/// </summary>
public partial class MonoCertificateValidator {

	/// <summary>
	/// Loads the root and the locally trusted certificates from StreamingAssets on a worker
	/// thread; validations wait on rootCertsReadyEvent until it is done.
	/// </summary>
	public void InitializeCertificates(string roots, string localTrusted) {
		string folder = Utilities.DeviceData.StreamingAssetsPath;
		string rootsPath = Path.Combine(folder, string.IsNullOrEmpty(roots) ? MonoCertificateConstants.ROOT_CERTIFICATES_FILE : roots);
		string trustedPath = Path.Combine(folder, string.IsNullOrEmpty(localTrusted) ? MonoCertificateConstants.TRUSTED_CERTIFICATES_FILE : localTrusted);

		rootCertsReadyEvent.Reset();

		Thread loader = new Thread(() => LoadCertificates(rootsPath, trustedPath));
		loader.IsBackground = true;
		loader.Start();
	}

	/// <summary>
	/// Downloads a PEM list from url on a worker thread and trusts its certificates by
	/// fingerprint. A failure is logged and leaves the trusted set as it was.
	/// </summary>
	public void AddRemoteTrustedCertificates(string remoteTrusted) {
		if (string.IsNullOrEmpty(remoteTrusted)) {
			Utilities.Log.Warning("MonoCertificateValidator: no URL for remote trusted certificates");
			return;
		}

		Thread downloader = new Thread(() => DownloadTrustedCertificates(remoteTrusted));
		downloader.IsBackground = true;
		downloader.Start();
	}

	public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
		if (certificate == null) {
			Utilities.Log.Warning("MonoCertificateValidator: no server certificate (" + sslPolicyErrors + "), rejecting");
			return false;
		}

		string host = GetRequestHost(sender);
		string hash = certificate.GetCertHashString();

		if (!rootCertsReadyEvent.WaitOne(MonoCertificateConstants.ROOTS_READY_TIMEOUT)) {
			Utilities.Log.Warning("MonoCertificateValidator: timed out waiting for the root certificates, rejecting '" + host + "'");
			return false;
		}

		if (!validationMutex.WaitOne(MonoCertificateConstants.VALIDATION_MUTEX_TIMEOUT)) {
			Utilities.Log.Warning("...timed out waiting for validationMutex in MonoCertificateValidator::ValidateServerCertificate");
			return false;
		}

		try {
			string acceptedHost;
			if (host != null && Accepted.TryGetValue(hash, out acceptedHost) && string.Equals(acceptedHost, host, StringComparison.OrdinalIgnoreCase)) {
				Utilities.Log.Debug("(MonoCertificateValidator accepting '" + host + "' based on previous result)");
				return true;
			}

			bool accept;
			string reason;
			if (Fingerprints.ContainsKey(hash)) {
				accept = true;
				reason = "trusted fingerprint";
			}
			else if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0) {
				accept = false;
				reason = "certificate name does not match the host";
			}
			else {
				accept = ChainsToRoots(certificate, chain, out reason);
			}

			string subject = certificate.Subject;
			if (accept) {
				Utilities.Log.Debug("MonoCertificateValidator: '" + host + "' (" + subject + "): " + reason + "...Accepting");
				if (host != null)
					Accepted[hash] = host;
			}
			else {
				Utilities.Log.Warning("MonoCertificateValidator: '" + host + "' (" + subject + "): " + reason + "...Rejecting");
			}
			return accept;
		}
		finally {
			validationMutex.ReleaseMutex();
		}
	}

	private void LoadCertificates(string rootsPath, string trustedPath) {
		try {
			X509Certificate2Collection roots = ReadPemFile(rootsPath);
			if (roots.Count == 0)
				Utilities.Log.Error("MonoCertificateValidator: no root certificates in " + rootsPath);

			X509Certificate2Collection trusted = File.Exists(trustedPath) ? ReadPemFile(trustedPath) : new X509Certificate2Collection();

			validationMutex.WaitOne();
			try {
				foreach (X509Certificate2 root in roots) {
					if (!Roots.Contains(root))
						Roots.Add(root);
				}
				AddFingerprints(trusted);
			}
			finally {
				validationMutex.ReleaseMutex();
			}

			Utilities.Log.Debug("MonoCertificateValidator: loaded " + roots.Count + " root and " + trusted.Count + " trusted certificates");
		}
		catch (Exception e) {
			Utilities.Log.Error("MonoCertificateValidator: could not load the certificates: " + e.Message);
		}
		finally {
			// Set even on failure, so validations reject at once instead of waiting for the timeout.
			rootCertsReadyEvent.Set();
		}
	}

	private void DownloadTrustedCertificates(string url) {
		try {
			string pem;
			using (CoreWebClient client = new CoreWebClient(MonoCertificateConstants.REMOTE_TRUSTED_DOWNLOAD_TIMEOUT)) {
				pem = client.DownloadString(url);
			}

			X509Certificate2Collection trusted = ParsePem(pem);

			validationMutex.WaitOne();
			try {
				AddFingerprints(trusted);
			}
			finally {
				validationMutex.ReleaseMutex();
			}

			Utilities.Log.Debug("MonoCertificateValidator: added " + trusted.Count + " remote trusted certificates from " + url);
		}
		catch (Exception e) {
			Utilities.Log.Error("MonoCertificateValidator: could not load remote trusted certificates from " + url + ": " + e.Message);
		}
	}

	/// <summary>
	/// Call with validationMutex held.
	/// </summary>
	private void AddFingerprints(X509Certificate2Collection certificates) {
		foreach (X509Certificate2 certificate in certificates)
			Fingerprints[certificate.Thumbprint] = certificate.Subject;
	}

	/// <summary>
	/// Builds the chain again with only the loaded roots as trust anchors; the certificates the
	/// server sent help to find intermediates but are not trusted themselves.
	/// </summary>
	private bool ChainsToRoots(X509Certificate certificate, X509Chain serverChain, out string reason) {
		if (Roots.Count == 0) {
			reason = "no root certificates loaded";
			return false;
		}

		using (X509Certificate2 leaf = new X509Certificate2(certificate))
		using (X509Chain customChain = new X509Chain()) {
			customChain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
			customChain.ChainPolicy.CustomTrustStore.AddRange(Roots);
			// The shipped roots name no revocation lists to check against.
			customChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			if (serverChain != null) {
				foreach (X509ChainElement element in serverChain.ChainElements)
					customChain.ChainPolicy.ExtraStore.Add(element.Certificate);
			}

			if (customChain.Build(leaf)) {
				reason = "chain ends in a trusted root";
				return true;
			}

			reason = "chain not trusted:";
			foreach (X509ChainStatus status in customChain.ChainStatus)
				reason += " " + status.Status;
			return false;
		}
	}

	private static string GetRequestHost(object sender) {
		HttpWebRequest request = sender as HttpWebRequest;
		if (request != null)
			return request.RequestUri.Host;

		SslStream stream = sender as SslStream;
		if (stream != null)
			return stream.TargetHostName;

		return null;
	}

	private static X509Certificate2Collection ReadPemFile(string path) {
		return ParsePem(File.ReadAllText(path));
	}

	/// <summary>
	/// Reads every CERTIFICATE block of a PEM text; other blocks are skipped.
	/// </summary>
	private static X509Certificate2Collection ParsePem(string pem) {
		X509Certificate2Collection certificates = new X509Certificate2Collection();
		if (!string.IsNullOrEmpty(pem))
			certificates.ImportFromPem(pem);
		return certificates;
	}
}
