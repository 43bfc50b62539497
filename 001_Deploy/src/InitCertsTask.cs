/*
 * Downloads a root certificate and a CA certificate over HTTP and makes this machine trust them.
 * RunAsync creates one HttpClient, and its local getcert function uses it for both downloads. On
 * Windows each certificate goes into a LocalMachine X509 store. Elsewhere it is saved as a PEM
 * file and update-ca-certificates is run. The root is handled before the CA, and if one fails the
 * other is still tried.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Cake.Common;
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;
using Telbezo.Deploy;

namespace Deploy;

[TaskName("InitCerts")]
public class InitCertsTask : AsyncFrostingTask<DeployContext>
{
    public override async Task RunAsync(DeployContext context)
    {
        // The server argument is required; without it an error is logged and nothing is fetched.
        var server = context.Arguments.GetArgument("server");
        if (string.IsNullOrEmpty(server))
        {
            context.Error("no server-address provided!");
            return;
        }

        using var handler = new HttpClientHandler();
        handler.ClientCertificateOptions = ClientCertificateOption.Manual;
        using var httpClient = new HttpClient(handler);

        var root = await getcert(new Uri(new Uri(server), "certs/root"));
        if (root != null)
        {
            if (context.IsRunningOnWindows())
            {
                EnsureCertIsInStore(context, root, StoreName.Root, StoreLocation.LocalMachine);
            }
            else
            {
                await EnsureTrust(context, root);
            }
        }

        var vault = context.Arguments.GetArgument("vault");
        var caUri = string.IsNullOrEmpty(vault) ? new Uri(new Uri(server), "certs/ca") : new Uri(new Uri(vault), "v1/pki/ca/pem");
        var ca = await getcert(caUri);

        if (ca != null)
        {
            if (context.IsRunningOnWindows())
            {
                EnsureCertIsInStore(context, ca, StoreName.CertificateAuthority, StoreLocation.LocalMachine);
            }
            else
            {
                await EnsureTrust(context, ca);
            }
        }

        // Returns null after logging a non-success status or any exception from the request or PEM
        // parsing, so the caller just skips installing.
        async Task<X509Certificate2?> getcert(Uri url)
        {
            try
            {
                context.Verbose("get cert from {0}", url);
                var response = await httpClient.GetAsync(url);
                if (!response.IsSuccessStatusCode)
                {
                    context.Error("failed to get certificate: {0}", response.ReasonPhrase);
                    return null;
                }
                return X509Certificate2.CreateFromPem((await response.Content.ReadAsStringAsync()));
            }
            catch (Exception ex)
            {
                context.Error(ex);
                return null;
            }
        }
    }

    private static async Task EnsureTrust(Cake.Core.ICakeContext context, X509Certificate2 cert)
    {
        var ca_dir = "/usr/local/share/ca-certificates/motile/";
        if (!Directory.Exists(ca_dir))
        {
            Directory.CreateDirectory(ca_dir);
        }
        // Spaces in the simple name become underscores, so My Root CA gives My_Root_CA.crt; if
        // that file exists, nothing is written or updated.
        var fileName = cert.GetNameInfo(X509NameType.SimpleName, false).Replace(" ", "_");
        var file = Path.Combine(ca_dir, fileName + ".crt");
        if (!File.Exists(file))
        {
            context.Verbose("save {0}", file);
            System.IO.File.WriteAllText(file, new string(PemEncoding.Write("CERTIFICATE", cert.RawData)));

            await context.RunProcess(new RunProcessConfig("update-ca-certificates", "-f").WithSudo());
        }
    }


    private static void EnsureCertIsInStore(Cake.Core.ICakeContext context, X509Certificate2 cert, StoreName storeName, StoreLocation storeLocation)
    {
        if (cert is null)
        {
            return;
        }
        try
        {
            using var store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.ReadWrite);
            // A match is found by thumbprint, so the same certificate is not added twice; any
            // exception is logged, not rethrown.
            if (!store.Certificates.Where(x => x.Thumbprint == cert.Thumbprint).Any())
            {
                context.Information("Certificate {0}, is added to {1}, of {2}", cert.Subject, storeName, storeLocation);
                store.Add(cert);
            }
            else
            {
                context.Debug("Certificate {0}, already is in {1}, of {2}", cert.Subject, storeName, storeLocation);
            }
        }
        catch (Exception ex)
        {
            context.Error(ex);
        }
    }
}
