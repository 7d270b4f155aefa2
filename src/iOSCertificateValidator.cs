/*
 * Decides whether to accept an HTTPS server certificate by handing the whole chain, as base64, to
 * a native iOS routine that checks it against the request's hostname. Accepted certificates are
 * cached by hash along with their DNS name, so later requests can skip the native call when their
 * host matches that name. The cache is checked once without locking and again after taking a
 * process-wide mutex, so only one native check runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;

using System.Runtime.InteropServices; // Allows us to call native iOS library
using System.Collections;


public class iOSCertificateValidator : ICertificateValidation {

    [DllImport ("__Internal")]
    private static extern bool verifySSLCertificateAgainstHostname(string  base64CertData, string hostname);
    private SerializationHandler serializationHandler = new SerializationHandler();

    /// <summary>
    /// Guards the native check and cache writes; held for at most one validation and released on
    /// every return after it is acquired.
    /// </summary>
    private static Mutex validationMutex = new Mutex();
    /*
     * Cache of accepted certificate hashes and the hostname each was validated for
     */
    private static Dictionary<String, String> _accepted;
    /// <summary>
    /// Creates the cache lazily on first use; entries are never removed.
    /// </summary>
    private static Dictionary<String, String> Accepted {
        get {
            if (_accepted == null) {
                _accepted = new Dictionary<String, String>();
            }
            return _accepted;
        }
    }

    public void InitializeCertificates(String roots, String localTrusted) {
    }

    public void AddRemoteTrustedCertificates(String remoteTrusted) {
    }




    public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
        // Only HttpWebRequest senders are validated, because the hostname comes from the request
        // URI; any other sender is rejected.
        if (!(sender is HttpWebRequest)) {

            Utilities.Log.Error("Unsupported SSL sender class '{0}'; we should look into this", sender.GetType().ToString());
            return false;
        }
        HttpWebRequest req = (HttpWebRequest)sender;

        // Check result cache
        String matchedHostname = null;
        // The stored name becomes an anchored pattern: "*.host.test" escapes to "\*\.host\.test",
        // then the wildcard becomes "([^.]+\.)?", giving "^([^.]+\.)?host\.test$", which matches
        // "host.test" and "api.host.test" but not "a.b.host.test".
        if (Accepted.TryGetValue(certificate.GetCertHashString(), out matchedHostname) && // we've seen this
            Regex.IsMatch(req.RequestUri.Host, "^" + Regex.Escape(matchedHostname).Replace("\\*\\.", "([^.]+\\.)?").Replace("\\?", ".") + "$")) {
            Utilities.Log.Debug(String.Format("(iOSCertificateValidator accepting '{0}' as match for '{1}' based on previous result)", req.RequestUri.Host, matchedHostname));
            return true;
        }

        // Use a mutex for the remainder of this method
        if (!validationMutex.WaitOne(60000)) {
            Utilities.Log.Warning("...timed out waiting for validationMutex in iOSCertificateValidator::ValidateServerCertificate");
            return false;
        }

        // Check the result cache again...
        if (Accepted.TryGetValue(certificate.GetCertHashString(), out matchedHostname) && // we've seen this
            Regex.IsMatch(req.RequestUri.Host, "^" + Regex.Escape(matchedHostname).Replace("\\*\\.", "([^.]+\\.)?").Replace("\\?", ".") + "$")) {

            Utilities.Log.Debug(String.Format("(iOSCertificateValidator (synchronized) accepting '{0}' as match for '{1}' based on previous result)", req.RequestUri.Host, matchedHostname));

            validationMutex.ReleaseMutex();
            return true;
        }


        // log a bit of info about the certificate chain        
        String errorMessages = String.Empty;
        errorMessages += String.Format("CertificatePolicy::ValidateServerCertificate request hostname: {0}{1}", req.RequestUri.Host, Environment.NewLine);
        errorMessages += String.Format("({0} certificates in chain)", chain.ChainElements.Count);

        // collect all the certificates in the chain as base64
        ArrayList certList = new ArrayList();
        // The chain elements are exported in order, so the native routine gets the leaf first,
        // followed by its issuers.
        foreach (X509ChainElement x509Element in chain.ChainElements) {
            certList.Add(Convert.ToBase64String(x509Element.Certificate.Export(X509ContentType.Cert)));
        }
        string serializedCertificatesForChain=
            serializationHandler.Serialize(certList, false);

        if (verifySSLCertificateAgainstHostname(serializedCertificatesForChain, req.RequestUri.Host)) {
            Utilities.Log.Debug(errorMessages + "...Accepting");
            // Update our cache
            try {
                X509Certificate2 issuerCert = new X509Certificate2(certificate);
                // The leaf certificate's DNS name, not the request host, is what gets cached and
                // later matched as a pattern.
                String subject = issuerCert.GetNameInfo(X509NameType.DnsName, false);
                Utilities.Log.Debug(String.Format("Adding {0} as hostname for hash '{1}'", subject, certificate.GetCertHashString()));
                // Add throws on a duplicate hash; the catch logs it and the certificate is still
                // accepted.
                Accepted.Add(certificate.GetCertHashString(), subject);
            }
            catch (Exception e) {
                Utilities.Log.Error(String.Format("iOSCertificateValidator - Error adding result to trusted cache: '{0}'", e.Message));
            }

            validationMutex.ReleaseMutex();
            return true;
        }

        Utilities.Log.Warning(errorMessages + "...Rejecting");
        validationMutex.ReleaseMutex();
        return false;
    }
}
