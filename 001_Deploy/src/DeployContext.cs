/*
 * Extends the Frosting context with a lookup of the service's executable inside the service base
 * directory. The lookup uses the service name parsed from that directory's name.
 */
using Cake.Common;
using Cake.Core;
using Cake.Core.IO;
using Cake.Frosting;
using Telbezo.Deploy;
using Telbezo.Deploy.Helper;

namespace Deploy
{
    public class DeployContext : FrostingContext
    {
        public DeployContext(ICakeContext context) : base(context)
        {

        }

        internal string GetServiceExecutable()
        {
            var serviceDirectory = this.GetServiceBaseDir();

            var parsedServiceName = RegexHelpers.ParseDirectory(new DirectoryInfo(serviceDirectory.FullPath));

            var serviceName = parsedServiceName.Item1;

            // Two patterns are tried in order. For service name Svc, Windows tries Svc.exe and
            // then Svc.*.exe, and other platforms try Svc and then Svc.*. The first file returned
            // for the first pattern that matches anything wins.
            string[] files = [
                serviceName + (this.IsRunningOnWindows() ? ".exe" : ""),
                serviceName + ".*" + (this.IsRunningOnWindows() ? ".exe" : "")
            ];

            foreach (var critera in files)
            {
                var executable = Directory.GetFiles(serviceDirectory.FullPath, critera).FirstOrDefault();
                if (!string.IsNullOrEmpty(executable))
                {
                    return executable;
                }
            }
            // An empty string, not null, means neither pattern matched a file.
            return string.Empty;
        }
    }
}
