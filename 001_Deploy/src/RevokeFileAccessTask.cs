/*
 * Removes an account's Allow rules from a file's ACL. Run requires both arguments and an existing
 * file. RemoveFileSecurity then works on Windows only: it gathers the account's Allow rules,
 * removes them from the in-memory security object, writes the object back once and logs the count.
 * Deny rules are kept, and other platforms only get a warning.
 */
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Deploy
{
    [TaskName("RevokeFileAccess")]
    public class RevokeFileAccessTask : FrostingTask
    {
        public override void Run(ICakeContext context)
        {
            var file = context.Arguments.GetArgument("file") ?? string.Empty;
            var account = context.Arguments.GetArgument("account") ?? string.Empty;

            if (string.IsNullOrEmpty(file))
            {
                context.Error("File must be provided as argument");
                return;
            }
            if (string.IsNullOrEmpty(account))
            {
                context.Error("Account must be provided as argument");
                return;
            }

            // Unlike granting, a missing file is reported as an error and is not created.
            if (!File.Exists(file))
            {
                context.Error("File {0} does not exist", file);
                return;
            }

            RemoveFileSecurity(context, file, account);

        }

        public static void RemoveFileSecurity(ICakeContext context, string fileName, string account)
        {
            // Non-Windows platforms end here with a warning, so the task finishes without changing
            // access.
            if (!System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                context.Warning("Not implemented: RemoveFileSecurity");
                return;
            }

            var identity = new NTAccount(account);
            if (identity == null)
            {
                context.Warning("NTAccount not found! {0}", account);
                return;
            }

            var fInfo = new FileInfo(fileName);
            var fSecurity = fInfo.GetAccessControl();
            // Both explicit and inherited Allow rules for the account are collected, and the
            // logged count is the length of this array.
            var accessRules = fSecurity.GetAccessRules(true, true, typeof(NTAccount))
                                        .OfType<FileSystemAccessRule>()
                                        .Where(x => x.AccessControlType == AccessControlType.Allow)
                                        .Where(x => x.IdentityReference == identity)
                                        .ToArray();

            // With nothing to remove, the file's ACL is not written at all.
            if (accessRules.Length == 0)
            {
                context.Information("No accessrule to remove");
                return;
            }

            foreach (var rule in accessRules)
            {
                fSecurity.RemoveAccessRule(rule);
            }

            // All removals reach the file together in this one write.
            fInfo.SetAccessControl(fSecurity);
            context.Information("{0} accessrules removed", accessRules.Length);
        }
    }
}
