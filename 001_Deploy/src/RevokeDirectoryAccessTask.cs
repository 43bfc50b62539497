/*
 * Removes an account's Allow rules from a directory's ACL. Run requires both arguments and an
 * existing directory. RemoveDirectorySecurity then works on Windows only: it collects the
 * account's Allow rules, removes each one from the in-memory security object, writes the object
 * back once and logs how many were removed. Deny rules for the account are kept, and other
 * platforms only get a warning.
 */
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Deploy
{
    [TaskName("RevokeDirectoryAccess")]
    public class RevokeDirectoryAccessTask : FrostingTask
    {
        public override void Run(ICakeContext context)
        {
            var directory = context.Arguments.GetArgument("directory") ?? string.Empty;
            var account = context.Arguments.GetArgument("account") ?? string.Empty;

            if (string.IsNullOrEmpty(directory))
            {
                context.Error("Directory must be provided as argument");
                return;
            }
            if (string.IsNullOrEmpty(account))
            {
                context.Error("Account must be provided as argument");
                return;
            }

            // Unlike granting, a missing directory is an error here and is not created.
            if (!Directory.Exists(directory))
            {
                context.Error("Direcory {0} does not exist", directory);
                return;
            }

            RemoveDirectorySecurity(context, directory, account);

        }

        public static void RemoveDirectorySecurity(ICakeContext context, string directoryName, string account)
        {
            // Outside Windows the method returns after the warning, without an error.
            if (!System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                context.Warning("Not implemented: RemoveDirectorySecurity");
                return;
            }

            var identity = new NTAccount(account);
            if (identity == null)
            {
                context.Warning("NTAccount not found! {0}", account);
                return;
            }

            var dInfo = new DirectoryInfo(directoryName);
            var dSecurity = dInfo.GetAccessControl();
            // Explicit and inherited Allow rules are both collected. The logged count is the
            // number collected here, so one explicit and one inherited rule give 2.
            var accessRules = dSecurity.GetAccessRules(true, true, typeof(NTAccount))
                                        .OfType<FileSystemAccessRule>()
                                        .Where(x => x.AccessControlType == AccessControlType.Allow)
                                        .Where(x => x.IdentityReference == identity)
                                        .ToArray();

            // With no matching rule the method ends before anything is written, leaving the
            // directory's ACL unchanged.
            if (accessRules.Length == 0)
            {
                context.Information("No accessrule to remove");
                return;
            }

            foreach (var rule in accessRules)
            {
                dSecurity.RemoveAccessRule(rule);
            }

            // A single write after the loop applies all the removals together.
            dInfo.SetAccessControl(dSecurity);
            context.Information("{0} accessrules removed", accessRules.Length);
        }
    }
}
