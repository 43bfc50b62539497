/*
 * Grants an account full control over a directory, creating the directory first if it is missing.
 * Run checks the arguments and handles creation. AddDirectorySecurity then does the ACL work on
 * Windows: it reads the directory's access rules, returns early if the account already has the
 * requested rule, and otherwise adds an inheritable rule and writes the ACL back. On other
 * platforms it only logs a warning.
 */
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Deploy
{
    [TaskName("GrantDirectoryAccess")]
    public class GrantDirectoryAccessTask : FrostingTask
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

            // CreateDirectory also creates any missing parent directories. A failure is logged
            // with the full exception and stops the task before any ACL change.
            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (Exception ex)
                {
                    context.Error(ex.ToString());
                    return;
                }
            }

             AddDirectorySecurity(context, directory, account, FileSystemRights.FullControl, AccessControlType.Allow);

        }

        public static void AddDirectorySecurity(ICakeContext context, string directoryName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            // Non-Windows platforms end here with a warning, so the task finishes without changing
            // access.
            if (!System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                context.Warning("Not implemented: AddDirectorySecurity");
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
            // Both explicit and inherited rules are read, so a matching rule inherited from a
            // parent counts as already set. Only the first rule found for the account is compared.
            // If that rule is Allow with Modify while FullControl is requested, a new rule is
            // added.
            var accessRule = dSecurity.GetAccessRules(true, true, typeof(NTAccount))
                                        .OfType<FileSystemAccessRule>()
                                        .Where(x => x.IdentityReference == identity)
                                        .FirstOrDefault();
            if (accessRule != null && accessRule.AccessControlType == controlType && accessRule.FileSystemRights == rights)
            {
                context.Information("Accessrule already set");
                return;
            }
            context.Debug("Setting accessrule: {0} ({1})", identity.Value, directoryName);

            // ContainerInherit together with ObjectInherit makes the rule also apply to
            // subdirectories and files below the directory.
            dSecurity.AddAccessRule(new FileSystemAccessRule(identity, rights, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, controlType));

            // Changes to dSecurity are held in memory until this call writes them to the
            // directory.
            dInfo.SetAccessControl(dSecurity);
        }
    }
}
