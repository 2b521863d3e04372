/*
 * Empties a storage module's data after a failed load, and keeps a corrupted-load flag as a string
 * value under a key in the local machine registry. The flag wrappers pass a fixed value name to
 * the generic add, get and remove record methods. Adding goes through CreateKeyInRegistry, which
 * creates the key if needed and sets access rules on it. Getting and removing only open an
 * existing key and never create it. Every registry method returns a bool and logs through the
 * storage when a storage is given, so a null storage is accepted there.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using static FenteVo.PersistentStorage.Server.ServerWcfLib.PsInitialization;
using FenteVo.PersistentStorage.Server.Properties;
using FenteVo.PersistentStorage.Logging;

namespace FenteVo.PersistentStorage.Server.PersistentStorageIOLayer
{
    /// <summary>
    /// Holds no state, so any caller can use these helpers in any order; the registry key itself is
    /// the shared state between them.
    /// </summary>
    internal static class IoLayerHelper
    {
        /// <summary>
        /// Name of the registry value under the base key; AddToRegistryCorruptedLoad stores it as
        /// the string "True".
        /// </summary>
        private const string CorruptedPsData = "CorruptedPsData";

        /// <summary>
        /// Delete all data and set object to empty - in case of failed load from disc
        /// </summary>
        internal static bool CleanDataToEmptyState(IPersistentStorage storage, Guid moduleId, Guid itemId, string moduleType)
        {
            // Does nothing unless the storage exists and reports Ready, so callers can tell an
            // unusable storage (false) from a finished clean (true).
            if ((storage == null) || (storage.Status != PSConstants.PSStatusType.Ready)) return false;
            storage.LogObjectMessage(null, string.Format(Resources.LoadOfPsModuleCleanAttempt, moduleId, moduleType), LogLevel.Info);
            // Field data for the module is deleted first, then the item stream itself is emptied
            // below.
            storage.DeleteFieldData(moduleId);
            var stream = storage.GetItemStream(moduleId, itemId);
            // Truncating to zero keeps the item but drops its content, giving the empty state that
            // a fresh load expects.
            stream.SetLength(0);
            // The stream is handed back through CloseItemStream, not disposed here, so the storage
            // can release the item it opened.
            storage.CloseItemStream(moduleId, itemId);
            storage.LogObjectMessage(null, string.Format(Resources.LoadOfPsModuleCleanSuccess, moduleId, moduleType), LogLevel.Info);
            return true;
        }
        #region Registry set next start as corrupted load handling -------------

        /// <summary>
        /// Add new record to FenteVo, Persistent Storage registry key.
        /// </summary>
        /// <param name="storage">Storage reference.</param>
        /// <returns>True if OK.</returns>
        internal static bool AddToRegistryCorruptedLoad(IPersistentStorage storage)
        {
            // true.ToString() writes "True", which bool.TryParse in GetFromRegistryCorruptedLoad
            // reads back as true.
            return AddRecordToRegistry(storage, CorruptedPsData, true.ToString());
        }

        /// <summary>
        /// Get corrupted load registry record from FenteVo, Persistent Storage
        /// </summary>
        /// <returns>Record value: true if set.</returns>
        internal static bool GetFromRegistryCorruptedLoad(IPersistentStorage storage, out bool result)
        {
            // Set before any return so that result is false on a read failure or a missing record.
            result = false;
            string record;
            if (GetRecordFromRegistry(storage, CorruptedPsData, out record) == false)
            {
                return false;
            }
            // Returns true with result false when no record exists. Otherwise the single & makes
            // TryParse always run: "True" gives true and result true; "False" gives false with
            // result false; "abc" gives false with result false.
            return ((record == null) || (bool.TryParse(record, out result) & result));
        }

        /// <summary>
        /// Remove new record from FenteVo, Persistent Storage registry key.
        /// </summary>
        /// <param name="storage">Storage reference.</param>
        /// <returns>True if OK.</returns>
        internal static bool RemoveRegistryCorruptedLoad(IPersistentStorage storage)
        {
            // Delegates to RemoveRecordFromRegistry, so removing a flag that was never set reports
            // false.
            return RemoveRecordFromRegistry(storage, CorruptedPsData);
        }
        #endregion Registry set next start as corrupted load handling

        #region Registry operations handling -----------------------------------

        /// <summary>
        /// Add new record to FenteVo, Persistent Storage registry key.
        /// </summary>
        /// <param name="storage">Storage reference.</param>
        /// <param name="registryKey">Name of added record key.</param>
        /// <param name="value">Value of added record.</param>
        /// <returns>True if OK.</returns>
        internal static bool AddRecordToRegistry(IPersistentStorage storage, string registryKey, string value)
        {
            var subkey = CreateKeyInRegistry(storage);
            // A null key means creation failed and CreateKeyInRegistry has already logged the
            // reason.
            if (subkey == null) return false;
            subkey.SetValue(registryKey, value, RegistryValueKind.String);
            // The caller owns the key returned by CreateKeyInRegistry, so it is disposed here
            // right after the single write.
            subkey.Dispose();
            if (storage != null) storage.LogObjectMessage(null, string.Format(Resources.RegistryKeyAddSuccess, registryKey, value), LogLevel.Info);
            return true;
        }

        /// <summary>
        /// Open/create FenteVo, Persistent Storage registry key.
        /// </summary>
        /// <param name="storage">Storage reference</param>
        /// <param name="regKeyPath">override auto key path</param>
        /// <param name="domainUserRights">right settings for domain users</param>
        /// <returns>Key reference or null.</returns>
        internal static RegistryKey CreateKeyInRegistry(
            IPersistentStorage storage, 
            string regKeyPath = null, 
            RegistryRights domainUserRights = 
                RegistryRights.CreateSubKey |
                RegistryRights.QueryValues |
                RegistryRights.EnumerateSubKeys |
                RegistryRights.SetValue |
                RegistryRights.ReadPermissions |
                RegistryRights.Delete |
                RegistryRights.Notify)   
        {
            // A null path falls back to the shared base key, the same key that
            // GetRecordFromRegistry and RemoveRecordFromRegistry open.
            if (regKeyPath == null)
            {
                regKeyPath = PsParametrization.BaseRegKeyPath;
            }
            // Only the hive handle is released by this using; the subkey outlives it and is
            // returned to the caller.
            using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
            {
                // CreateSubKey opens the key if it exists or creates it, and returns it writable;
                // every registry write in this file reaches the key through here.
                var subkey = localKey.CreateSubKey(regKeyPath);
                try
                {
                    if (subkey == null)
                    {
                        if (storage != null) storage.LogObjectMessage(null, string.Format(Resources.rsPMErrorCreateRegistryKey, regKeyPath), LogLevel.Error);
                        return null;
                    }
                    // Mono's registry keeps no access lists (SetAccessControl is not supported there).
                    if (Environment.OSVersion.Platform != PlatformID.Win32NT) return subkey;
                    // The current process identity decides the account domain used for the domain
                    // users and domain guest rules.
                    var currentRow = WindowsIdentity.GetCurrent();
                    // AccountDomainSid is null for SIDs that are not account SIDs, in which case
                    // the domain users rule is skipped.
                    var domainUsers = (currentRow?.User?.AccountDomainSid != null) ? new SecurityIdentifier(WellKnownSidType.AccountDomainUsersSid, currentRow.User.AccountDomainSid) : null;
                    // When this is null, the domain guest deny rule below is skipped.
                    var domainGuest = (currentRow?.User?.AccountDomainSid != null) ? new SecurityIdentifier(WellKnownSidType.AccountGuestSid, currentRow.User.AccountDomainSid) : null;
                    var authenticatedUsers = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
                    var guestUsers = new SecurityIdentifier(WellKnownSidType.BuiltinGuestsSid, null);
                    var anonymous = new SecurityIdentifier(WellKnownSidType.AnonymousSid, null);
                    var noSidDummy = new SecurityIdentifier(WellKnownSidType.NullSid, null);
                    // Holds the LocalService account SID, which receives the widest allow rule
                    // below.
                    var localSystem = new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null);
                    // Built from scratch and applied in one SetAccessControl call, so the rules
                    // added below replace the key's access rules rather than merging with them one
                    // at a time.
                    RegistrySecurity regSec = new RegistrySecurity();
                    //domain users - not so high right
                    if (domainUsers != null) regSec.AddAccessRule(new RegistryAccessRule(
                        domainUsers,
                        domainUserRights,
                        InheritanceFlags.None,
                        PropagationFlags.None,
                        AccessControlType.Allow));
                    //authenticated users - low rights
                    regSec.AddAccessRule(new RegistryAccessRule(
                        authenticatedUsers,
                        RegistryRights.ReadPermissions |
                        RegistryRights.QueryValues |
                        RegistryRights.EnumerateSubKeys |
                        RegistryRights.Notify |
                        RegistryRights.Delete,
                        InheritanceFlags.None,
                        PropagationFlags.None,
                        AccessControlType.Allow));
                    //local service - high rights
                    regSec.AddAccessRule(new RegistryAccessRule(
                        localSystem,
                        RegistryRights.ReadPermissions |
                        RegistryRights.QueryValues |
                        RegistryRights.EnumerateSubKeys |
                        RegistryRights.CreateSubKey |
                        RegistryRights.SetValue |
                        RegistryRights.Notify |
                        RegistryRights.Delete,
                        InheritanceFlags.None,
                        PropagationFlags.None,
                        AccessControlType.Allow));
                    // Deny rules for the domain guest, the built-in guests, anonymous and the null
                    // SID all block the same four rights: reading permissions, creating subkeys,
                    // setting values and changing permissions.
                    if (domainGuest != null) regSec.AddAccessRule(new RegistryAccessRule(
                        domainGuest,
                        RegistryRights.ReadPermissions |
                        RegistryRights.CreateSubKey |
                        RegistryRights.SetValue |
                        RegistryRights.ChangePermissions,
                        InheritanceFlags.None,
                        PropagationFlags.None,
                        AccessControlType.Deny));
                    //guests - no right (no edit)
                    regSec.AddAccessRule(new RegistryAccessRule(
                        guestUsers,
                        RegistryRights.ReadPermissions |
                        RegistryRights.CreateSubKey |
                        RegistryRights.SetValue |
                        RegistryRights.ChangePermissions,
                        InheritanceFlags.None,
                        PropagationFlags.None,
                        AccessControlType.Deny));
                    //anonymous - no right (no edit)
                    regSec.AddAccessRule(new RegistryAccessRule(
                        anonymous,
                        RegistryRights.ReadPermissions |
                        RegistryRights.CreateSubKey |
                        RegistryRights.SetValue |
                        RegistryRights.ChangePermissions,
                        InheritanceFlags.None,
                        PropagationFlags.None,
                        AccessControlType.Deny));
                    //no sid - no right (no edit)
                    regSec.AddAccessRule(new RegistryAccessRule(
                        noSidDummy,
                        RegistryRights.ReadPermissions |
                        RegistryRights.CreateSubKey |
                        RegistryRights.SetValue |
                        RegistryRights.ChangePermissions,
                        InheritanceFlags.None,
                        PropagationFlags.None,
                        AccessControlType.Deny));
                    // Applying the security needs rights to change the key's permissions; a
                    // failure is caught below and turns into a null result.
                    subkey.SetAccessControl(regSec);
                    return subkey;
                }
                catch (Exception exc)
                {
                    // Any failure after the key was created is logged, and the open key is
                    // disposed so that no handle leaks when null is returned.
                    if (storage != null) storage.LogObjectMessage(null, string.Format(Resources.rsRegisterError, exc.Message), LogLevel.Error);
                    subkey?.Dispose();
                    return null;
                }
            }
        }

        /// <summary>
        /// Open/create FenteVo, Persistent Storage registry key and read one of the records.
        /// </summary>
        /// <param name="storage">Storage reference.</param>
        /// <param name="registryKey">Name of the record key to read.</param>
        /// <param name="value">Read value of the record.</param>
        /// <returns>True if OK.</returns>
        internal static bool GetRecordFromRegistry(IPersistentStorage storage, string registryKey, out string value)
        {
            value = null;
            using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
            {
                // Opened read-only and never created, so a missing key gives null here instead of
                // an error.
                var subkey = localKey.OpenSubKey(PsParametrization.BaseRegKeyPath);
                try
                {
                    // A missing key or value yields null and still returns true; a non-string
                    // value comes back through ToString, so a DWORD reads as its decimal text.
                    value = subkey?.GetValue(registryKey)?.ToString();
                    return (true);
                }
                catch (Exception exc)
                {
                    // Only errors from reading the value (for example, denied access) reach here;
                    // the out value stays null.
                    if (storage != null) storage.LogObjectMessage(null, string.Format(Resources.rsRegisterGetError, exc.Message), LogLevel.Error);
                    return false;
                }
                finally
                {
                    // The subkey is disposed on both the success and the error paths.
                    subkey?.Dispose();
                }
            }
        }

        /// <summary>
        /// Remove FenteVo, Persistent Storage registry key.
        /// </summary>
        /// <param name="storage">Storage reference.</param>
        /// <param name="registryKey">Name of record key to remove.</param>
        /// <returns>True if OK.</returns>
        internal static bool RemoveRecordFromRegistry(IPersistentStorage storage, string registryKey)
        {
            using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
            {
                // Opened writable because DeleteValue needs write access; a missing key leaves
                // subkey null.
                var subkey = localKey.OpenSubKey(PsParametrization.BaseRegKeyPath, true);
                try
                {
                    // With no key, nothing is deleted and success is still reported. With the key
                    // present but no such value, the one-argument DeleteValue throws, so the
                    // method logs an error and returns false.
                    subkey?.DeleteValue(registryKey);
                    if (storage != null) storage.LogObjectMessage(null, string.Format(Resources.RegistryKeyDelSuccess, registryKey), LogLevel.Info);
                    return true;
                }
                catch (Exception exc)
                {
                    if (storage != null) storage.LogObjectMessage(null, string.Format(Resources.rsRegisterDelError, exc.Message), LogLevel.Error);
                    return false;
                }
                finally
                {
                    // Runs after either return, so the writable handle is always released.
                    subkey?.Dispose();
                }
            }
        }
        #endregion Registry operations handling
    }
}
