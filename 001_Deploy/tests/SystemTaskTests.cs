using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace Deploy.Tests
{
    public class SystemTaskTests
    {
        [Fact]
        public void DotnetInstall_RunsAptGetThroughSudo_AndReportsItsFailure()
        {
            var bin = Path.Combine(DeployRunner.TempRoot, "fakebin");
            var calls = Path.Combine(bin, "calls.txt");
            // The sudo script records a line and then runs its arguments, so each apt-get call
            // appears right after a "sudo" line.
            DeployRunner.Script(Path.Combine(bin, "sudo"), $"echo sudo >> {calls}\nexec \"$@\"");
            // apt-get succeeds only for "update". Any other call fails with exit code 100 and an
            // error naming its third argument; for "install -y aspnetcore-runtime-8.0" that is the
            // package name.
            DeployRunner.Script(Path.Combine(bin, "apt-get"), $"echo \"apt-get $*\" >> {calls}\n[ \"$1\" = update ] && echo Hit && exit 0\necho \"E: Unable to locate package $3\" >&2\nexit 100");
            var path = Environment.GetEnvironmentVariable("PATH");
            DeployRunner.PrependPath(bin);
            try
            {
                // The asserts expect version 8.0.3 to become the package aspnetcore-runtime-8.0.
                var log = DeployRunner.Run("--target=DotnetInstall", "--dotnetversion=8.0.3");
                Assert.Contains("installing aspnetcore-runtime-8.0", log);
                Assert.Contains("[ERR] Fehler install: E: Unable to locate package aspnetcore-runtime-8.0", log);
                // Run also asserts exit code 0, so the failed install is only logged and the tool
                // still exits normally.
                Assert.Equal(["sudo", "apt-get update", "sudo", "apt-get install -y aspnetcore-runtime-8.0"], File.ReadAllLines(calls));

                // A version with only a major part is logged as invalid.
                Assert.Contains("[ERR] Invalid version: 5", DeployRunner.Run("--target=DotnetInstall", "--dotnetversion=5"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public async Task InitCerts_TrustsTheCertificatesOfTheServer()
        {
            var root = MakeCert("Deploy Test Root " + Guid.NewGuid().ToString("N")[..8]);
            var ca = MakeCert("Deploy Test CA " + Guid.NewGuid().ToString("N")[..8]);
            // FreePort releases its probe socket, so the port is only likely to be free when
            // HttpListener binds it.
            var port = FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var serving = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var ctx = await listener.GetContextAsync();
                    // Requests for /certs/root get the root; any other path gets the CA
                    // certificate.
                    var cert = ctx.Request.Url!.AbsolutePath == "/certs/root" ? root : ca;
                    var body = System.Text.Encoding.ASCII.GetBytes(new string(PemEncoding.Write("CERTIFICATE", cert.RawData)));
                    await ctx.Response.OutputStream.WriteAsync(body);
                    ctx.Response.Close();
                }
            });

            // A TLS server whose own certificate nobody trusts serves that certificate.
            var untrusted = MakeCert("Deploy Test Untrusted " + Guid.NewGuid().ToString("N")[..8]);
            // Port 0 lets the system pick a port, which is read back from LocalEndpoint for the
            // HTTPS run.
            var tls = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            tls.Start();
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    // Clients are served one at a time, and each is disposed after its response or
                    // after a failed handshake.
                    using var client = await tls.AcceptTcpClientAsync();
                    using var stream = new SslStream(client.GetStream());
                    try
                    {
                        await stream.AuthenticateAsServerAsync(untrusted);
                        var request = new byte[4096];
                        await stream.ReadAsync(request);
                        var body = new string(PemEncoding.Write("CERTIFICATE", untrusted.RawData));
                        await stream.WriteAsync(System.Text.Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}"));
                    }
                    catch (Exception)
                    {
                        // The client refused the certificate.
                    }
                }
            });

            // sudo is a recorder here, so the system trust store is not rebuilt.
            var bin = Path.Combine(DeployRunner.TempRoot, "certbin");
            var calls = Path.Combine(bin, "calls.txt");
            // Unlike sudo in the DotnetInstall test, this script runs nothing and only records its
            // arguments.
            DeployRunner.Script(Path.Combine(bin, "sudo"), $"echo \"$*\" >> {calls}");
            var path = Environment.GetEnvironmentVariable("PATH");
            DeployRunner.PrependPath(bin);
            const string dir = "/usr/local/share/ca-certificates/motile/";
            var dirExisted = Directory.Exists(dir);
            // Expected file names are the certificate's simple name with spaces turned into
            // underscores, e.g. "Deploy Test Root 1a2b3c4d" becomes
            // "Deploy_Test_Root_1a2b3c4d.crt".
            var files = new[] { root, ca, untrusted }.Select(x => Path.Combine(dir, x.GetNameInfo(X509NameType.SimpleName, false).Replace(" ", "_") + ".crt")).ToArray();
            try
            {
                DeployRunner.Run("--target=InitCerts", $"--server=http://127.0.0.1:{port}/");
                Assert.Equal(root.Thumbprint, X509Certificate2.CreateFromPem(File.ReadAllText(files[0])).Thumbprint);
                Assert.Equal(ca.Thumbprint, X509Certificate2.CreateFromPem(File.ReadAllText(files[1])).Thumbprint);
                // The run writes two certificates and makes one update-ca-certificates call for
                // each.
                Assert.Equal(["update-ca-certificates -f", "update-ca-certificates -f"], File.ReadAllLines(calls));

                // Over HTTPS the server's certificate must be trusted before its certificates are.
                var log = DeployRunner.Run("--target=InitCerts", $"--server=https://127.0.0.1:{((IPEndPoint)tls.LocalEndpoint).Port}/");
                Assert.Contains("[ERR]", log);
                Assert.False(File.Exists(files[2]));
                // The failed HTTPS run adds no call to the two recorded before.
                Assert.Equal(2, File.ReadAllLines(calls).Length);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                listener.Stop();
                tls.Stop();
                foreach (var file in files)
                {
                    File.Delete(file);
                }
                // The folder is removed only when this test created it.
                if (!dirExisted && Directory.Exists(dir))
                {
                    Directory.Delete(dir);
                }
            }
        }

        private static X509Certificate2 MakeCert(string name)
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=" + name, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Marks the certificate as a CA, with the extension critical.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            // Valid from one day before now to one day after, so the clock can be slightly off.
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        }

        private static int FreePort()
        {
            var socket = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
