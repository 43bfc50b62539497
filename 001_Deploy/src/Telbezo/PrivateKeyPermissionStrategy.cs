using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Microsoft.Extensions.Logging;

namespace Telbezo.Deploy.Helper
{
    /// <summary>
    /// Grants or revokes read access to the private key file of a LocalMachine certificate
    /// (Windows only; the key files live under %ProgramData%\Microsoft\Crypto).
    /// </summary>
    public class PrivateKeyPermissionStrategy
    {
        private readonly ILogger _logger;

        public PrivateKeyPermissionStrategy(ILogger logger)
        {
            _logger = logger;
        }

        public bool Grant(string thumbprint, string identity)
        {
            var keyFile = GetKeyFile(thumbprint);
            if (keyFile == null)
            {
                return false;
            }

            var account = new NTAccount(identity);
            var security = keyFile.GetAccessControl();
            var exists = security.GetAccessRules(true, true, typeof(NTAccount))
                                 .OfType<FileSystemAccessRule>()
                                 .Any(x => x.IdentityReference == account && x.AccessControlType == AccessControlType.Allow && x.FileSystemRights.HasFlag(FileSystemRights.Read));
            if (exists)
            {
                _logger.LogInformation("{0} already can read the private key of {1}", identity, thumbprint);
                return true;
            }

            security.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Read, AccessControlType.Allow));
            keyFile.SetAccessControl(security);
            _logger.LogInformation("{0} can read the private key of {1}", identity, thumbprint);
            return true;
        }

        public bool Revoke(string thumbprint, string identity)
        {
            var keyFile = GetKeyFile(thumbprint);
            if (keyFile == null)
            {
                return false;
            }

            var account = new NTAccount(identity);
            var security = keyFile.GetAccessControl();
            var rules = security.GetAccessRules(true, false, typeof(NTAccount))
                                .OfType<FileSystemAccessRule>()
                                .Where(x => x.IdentityReference == account)
                                .ToArray();
            foreach (var rule in rules)
            {
                security.RemoveAccessRule(rule);
            }
            keyFile.SetAccessControl(security);
            _logger.LogInformation("{0} accessrules of {1} removed from the private key of {2}", rules.Length, identity, thumbprint);
            return true;
        }

        private FileInfo? GetKeyFile(string thumbprint)
        {
            if (!OperatingSystem.IsWindows())
            {
                _logger.LogWarning("Private key permissions are only supported on Windows");
                return null;
            }

            using var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            var cert = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).OfType<X509Certificate2>().FirstOrDefault();
            if (cert == null)
            {
                _logger.LogError("Certificate {0} not found in LocalMachine\\My", thumbprint);
                return null;
            }

            // CNG keys are stored under Crypto\Keys, keys of the old CryptoAPI under Crypto\RSA\MachineKeys.
            string? uniqueName = null;
            using (var rsa = cert.GetRSAPrivateKey())
            using (var ecdsa = rsa == null ? cert.GetECDsaPrivateKey() : null)
            {
                uniqueName = rsa switch
                {
                    RSACng cng => cng.Key.UniqueName,
                    RSACryptoServiceProvider csp => csp.CspKeyContainerInfo.UniqueKeyContainerName,
                    _ => (ecdsa as ECDsaCng)?.Key.UniqueName,
                };
            }
            if (string.IsNullOrEmpty(uniqueName))
            {
                _logger.LogError("Certificate {0} has no accessible private key", thumbprint);
                return null;
            }

            var crypto = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Microsoft", "Crypto");
            var file = new[] { Path.Combine(crypto, "Keys", uniqueName), Path.Combine(crypto, "RSA", "MachineKeys", uniqueName) }.FirstOrDefault(File.Exists);
            if (file == null)
            {
                _logger.LogError("Key file {0} of certificate {1} not found", uniqueName, thumbprint);
                return null;
            }
            return new FileInfo(file);
        }
    }
}
