/*
 * Extends log4net's minimal file locking model so that, once a log file is opened, the built-in
 * Users group can modify the file's directory. OpenFile hands the file work to the base lock
 * first. It then takes the directory from the file name and updates that directory's access
 * control list under the appender's security context. Any failure goes to the appender's error
 * handler instead of propagating to the caller.
 */
using System;
using System.IO;
using log4net.Appender;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Linq;
/*
 * How to use: 
  <lockingModel type="FenteVo.Cooperation.Logging.MinimalLockWithUsersAccess" />
*/

namespace FenteVo.Cooperation.Logging
{
    public class MinimalLockWithUsersAccess : FileAppender.MinimalLock
    {
        public override void OpenFile(string filename, bool append, System.Text.Encoding encoding)
        {
            // The base lock handling runs first; directory rights are added only after it returns.
            base.OpenFile(filename, append, encoding);

            string directoryPath = Path.GetDirectoryName(filename);
            // GetDirectoryName returns null for a root path such as C:\, and then no rights are
            // changed.
            if(directoryPath == null)
            {
                return;
            }

            AddUsersAccessToDirectory(directoryPath);
        }

        private void AddUsersAccessToDirectory(string directoryName)
        {
            // The access control list is read and written under the appender's configured
            // identity; disposing ends the impersonation.
            using(CurrentAppender.SecurityContext.Impersonate(this))
            {
                try
                {
                    // CreateDirectory returns the existing directory without error when it is
                    // already there.
                    var directoryInfo = Directory.CreateDirectory(directoryName);

                    DirectorySecurity dirSec = directoryInfo.GetAccessControl();

                    SecurityIdentifier usersIdentifier = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

                    // Explicit and inherited rules are both checked, so if Users already has an
                    // allow rule with Modify, nothing is written and repeated opens add no
                    // duplicate rules.
                    if(!dirSec.GetAccessRules(true, true, typeof(SecurityIdentifier))
                        .OfType<FileSystemAccessRule>()
                        .Any(rule => rule.IdentityReference == usersIdentifier &&
                            rule.FileSystemRights.HasFlag(FileSystemRights.Modify) &&
                            rule.AccessControlType == AccessControlType.Allow))
                    {
                        // The inheritance flags extend the rule to files and subfolders, while
                        // NoPropagateInherit limits it to immediate children.
                        dirSec.AddAccessRule(new FileSystemAccessRule(usersIdentifier, FileSystemRights.Modify,
                            InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                        directoryInfo.SetAccessControl(dirSec);
                    }
                    
                }
                catch(Exception ex)
                {
                    // Catching every exception keeps a permission failure from stopping logging.
                    CurrentAppender.ErrorHandler.Error(string.Format("Cannot set access rights for Users to logs directory ({0}).", directoryName), ex);
                }
            }
        }
    }
}
