using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

public partial class MonoCertificateConstants
{
	// Shipped in StreamingAssets: the root certificates chains must end in, and certificates
	// trusted by fingerprint alone.
	public const string ROOT_CERTIFICATES_FILE = "System Roots.pem";
	public const string TRUSTED_CERTIFICATES_FILE = "Trusted.pem";

	// Milliseconds.
	public const int ROOTS_READY_TIMEOUT = 30000;
	public const int VALIDATION_MUTEX_TIMEOUT = 60000;
	public const int REMOTE_TRUSTED_DOWNLOAD_TIMEOUT = 10000;
}
