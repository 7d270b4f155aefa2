using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

// Checks the certificates of the servers the app talks to.
public interface ICertificateValidation
{
	void InitializeCertificates(string roots, string localTrusted);

	void AddRemoteTrustedCertificates(string remoteTrusted);

	bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);
}
