/*
 * Grants an account full control over one file, first creating an empty file and any missing
 * parent directories. Run checks the arguments and prepares the file. AddFileSecurity then reads
 * the file's access rules on Windows and skips the change when the account's first rule already
 * matches. Otherwise it adds a rule with no inheritance and writes the ACL back; other platforms
 * only get a warning.
 */
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Deploy
{
    [TaskName("GrantFileAccess")]
    public class GrantFileAccessTask : FrostingTask
    {
        public override void Run(ICakeContext context)
        {
            var file = context.Arguments.GetArgument("file") ?? string.Empty;
            var account = context.Arguments.GetArgument("account") ?? string.Empty;

            if (string.IsNullOrEmpty(file))
            {
                context.Error("Filename must be provided as argument");
                return;
            }
            if (string.IsNullOrEmpty(account))
            {
                context.Error("Account must be provided as argument");
                return;
            }

            
            // An existing file is left as it is. Otherwise missing parent directories are created
            // and File.Create leaves a zero-length file, so the ACL has a target. Any failure here
            // is logged and stops the task.
            if (!File.Exists(file))
            {
                try
                {
                    var dir = new FileInfo(file).Directory.FullName;
                    if (! Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    using (FileStream fs = File.Create(file))
                    {
                        fs.Close();
                    }
                }
                catch (Exception ex)
                {
                    context.Error(ex.ToString());
                    return;
                }
            }

            AddFileSecurity(context, file, account, FileSystemRights.FullControl, AccessControlType.Allow);

        }

        public static void AddFileSecurity(ICakeContext context, string fileName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            // Outside Windows the method returns after the warning, without an error.
            if (!System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                context.Warning("Not implemented: AddFileSecurity");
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
            // Inherited rules are included. Only the first rule for the account is compared with
            // the requested type and rights, so an Allow Read rule found first leads to a
            // FullControl rule being added.
            var accessRule = fSecurity.GetAccessRules(true, true, typeof(NTAccount))
                                        .OfType<FileSystemAccessRule>()
                                        .Where(x => x.IdentityReference == identity)
                                        .FirstOrDefault();
            if (accessRule != null && accessRule.AccessControlType == controlType && accessRule.FileSystemRights == rights)
            {
                context.Information("Accessrule already set");
                return;
            }
            context.Debug("Setting accessrule: {0} ({1})", identity.Value, fileName);

            // A file has no children, so the rule carries no inheritance or propagation flags.
            fSecurity.AddAccessRule(new FileSystemAccessRule(identity, rights, System.Security.AccessControl.InheritanceFlags.None, System.Security.AccessControl.PropagationFlags.None, controlType));

            // Nothing changes on disk until the modified security object is written back here.
            fInfo.SetAccessControl(fSecurity);
        }
    }
}
