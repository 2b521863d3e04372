/*
 * Decides read/write rights for controller parameters and commands from the access state cached
 * after a password is entered. It also carries out password, user-account, access-code and
 * lost-password operations against a ControllerConnection. EnterPassword resolves the user,
 * switches the controller's user if needed, writes the password once, then reads back the access
 * word. That access word, the user ID and the cached password are shared state guarded by Lock and
 * read through GetAccessInformation. The access mode is detected lazily on first use and then
 * kept, while UpdateSecuritySettings reloads the recovery methods.
 */
using System;
using System.Linq;
using System.Text;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Controller.Common;
using static FenteVo.Controller.Common.CommunicationObject;
using FenteVo.Controller.Configuration;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager.UserAccess
{
    public class UserAccessManager
    {
        /// <summary>
        /// Both Lazy fields defer their controller queries until first use, so building the manager
        /// sends nothing to the controller.
        /// </summary>
        internal UserAccessManager(ControllerConnection controllerConnection)
        {
            _controllerConnection = controllerConnection;
            LostPasswordRecoveryMethods = new Lazy<LostPasswordRecoveryMethods>(LoadLostPasswordRecoveryMethods);
            _accessMode = new Lazy<AccessMode>(LoadAccessMode);
        }

        /// <summary>
        /// Every description starts with Read, and only parameter descriptions can gain Write. With
        /// no access word cached (before a password is entered or after a reset), Write goes only
        /// to level-0 parameters. In password-level and access-code modes, level 2 against
        /// PasswordLevel 3 gives Read|Write. A null PasswordLevel makes the lifted comparison false
        /// and leaves Read.
        /// </summary>
        public AccessType GetAccessRights(IComObjectDescription comObjectDescription)
        {
            var rights = AccessType.Read;
            if (comObjectDescription is IParameterDescription description)
            {
                if (_access.HasValue)
                {
                    switch (_accessMode.Value)
                    {
                        case AccessMode.AccessGroups:
                            // In group mode the parameter's AccessLevel is used as an index into
                            // the user's AccessRights flags rather than compared as a level.
                            rights = AddWriteRightToAccessRights(HasUserAccessToGroup(description), rights);
                            break;
                        case AccessMode.PasswordLevels:
                            rights = AddWriteRightToAccessRights(description.AccessLevel <= (int?)GetAccessInformation().PasswordLevel, rights);
                            break;
                        case AccessMode.AccessCode:
                            rights = AddWriteRightToAccessRights(description.AccessLevel <= (int?)GetAccessInformation().PasswordLevel, rights);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(_accessMode));
                    }
                }
                else
                {
                    rights = AddWriteRightToAccessRights(description.AccessLevel == 0, rights);
                }
            }
            return rights;
        }

        /// <summary>
        /// Mirrors GetAccessRights for commands. Group mode returns the group flag directly. A
        /// failed level comparison breaks out of the switch and falls through to the level-0 rule
        /// below, so level-0 commands stay writable in every mode except access groups.
        /// </summary>
        public bool HasAccessRightToWrite(ICommandDescription commandDescription)
        {
            if (_access.HasValue)
            {
                switch (_accessMode.Value)
                {
                    case AccessMode.AccessGroups:
                        return HasUserAccessToGroup(commandDescription);
                    case AccessMode.PasswordLevels:
                        if (commandDescription.AccessLevel <= (int?)GetAccessInformation().PasswordLevel)
                        {
                            return true;
                        }
                        break;
                    case AccessMode.AccessCode:
                        if (commandDescription.AccessLevel <= (int?)GetAccessInformation().PasswordLevel)
                        {
                            return true;
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(_accessMode));
                }
            }

            return commandDescription.AccessLevel == 0;
        }

        /// <summary>
        /// The object's AccessLevel doubles as a group number here.
        /// </summary>
        private bool HasUserAccessToGroup(IAccessRequired comObjectDescription)
        {
            return GetAccessInformation().AccessRights[comObjectDescription.AccessLevel];
        }

        private AccessType AddWriteRightToAccessRights(bool accessCondition, AccessType accessRights)
        {
            if (accessCondition)
            {
                accessRights = accessRights | AccessType.Write;
            }
            return accessRights;
        }

        /// <summary>
        /// Builds a flag set from what the controller supports; both, one or neither flag may be
        /// set, and None means no recovery path.
        /// </summary>
        private LostPasswordRecoveryMethods LoadLostPasswordRecoveryMethods()
        {
            LostPasswordRecoveryMethods methods = FenteVo.Communication.ConnectionManager.UserAccess.LostPasswordRecoveryMethods.None;
            if (EmailForPasswordRecovery.IsSupportedByController(_controllerConnection))
            {
                methods |= FenteVo.Communication.ConnectionManager.UserAccess.LostPasswordRecoveryMethods.PasswordReset;
            }
            if (PasswordDecode.IsSupported(_controllerConnection))
            {
                methods |= FenteVo.Communication.ConnectionManager.UserAccess.LostPasswordRecoveryMethods.PasswordDecode;
            }
            return methods;
        }

        /// <summary>
        /// A user identifier in the access information means user accounts, hence access groups.
        /// Otherwise the level-1 change object marks the three-level scheme, and anything else
        /// falls back to a single access code. The result is cached by the Lazy, so it reflects the
        /// state at first use and UpdateSecuritySettings does not re-detect it.
        /// </summary>
        private AccessMode LoadAccessMode()
        {
            if (GetAccessInformation().UserIdentifier.HasValue)
            {
                return AccessMode.AccessGroups;
            }
            else if (_controllerConnection.DoesObjectExist(PasswordLevel1Change))
            {
                return AccessMode.PasswordLevels;
            }
            else
            {
                return AccessMode.AccessCode;
            }
        }

        /// <summary>
        /// Both passwords are parsed before the lock is taken, so a non-numeric value throws before
        /// anything is written. A null actualUserPassword skips the current-password check, which
        /// the internal reset path relies on. The new value goes out as the two bytes from
        /// BitConverter.GetBytes(ushort).
        /// </summary>
        public void ChangePassword(PasswordLevel? passwordLevel, string actualUserPassword, string newPassword, IContext context)
        {
            var actualPasswordInWords = ParseActualUserPassword(actualUserPassword);
            var newPasswordInWords = ParsePassword(newPassword);

            lock (Lock)
            {
                CheckActualUserPassword(actualPasswordInWords);
                var accessInformation = GetAccessInformation();

                InitializePasswordWriterIfRequired(context);
                // Periodic rewriting stays stopped around the write; assigning Password in the
                // finally block restarts it when the writer supports it.
                _controllerPasswordWriter.StopPeriodicalWriting();
                var passwordToCache = Password;
                try
                {
                    _controllerConnection.WriteObject(GetCommunicationObjectForPasswordChange(passwordLevel), BitConverter.GetBytes(newPasswordInWords));

                    // The new password replaces the cached one only in user-account mode or when
                    // the changed level equals the level currently granted. Changing level 1 while
                    // logged in at level 3 keeps the cached password.
                    if (_userIdentifier.HasValue || (accessInformation != null && accessInformation.PasswordLevel == passwordLevel))
                    {
                        passwordToCache = newPasswordInWords;
                    }
                }
                finally
                {
                    // Runs even when the write throws, restoring the previous password and,
                    // through the setter, periodic writing.
                    Password = passwordToCache;
                }
            }
        }

        /// <summary>
        /// Null means no check. Otherwise the value must equal the cached password, so with nothing
        /// cached any non-null value is rejected.
        /// </summary>
        private void CheckActualUserPassword(ushort? actualUserPassword)
        {
            if (actualUserPassword != null && Password != actualUserPassword)
            {
                throw new ConnectionException(InternalError.ChangePasswordDenied);
            }
        }

        /// <summary>
        /// Created with the first context that needs it and reused afterwards; the Password setter
        /// dereferences it, so this must run before Password is assigned.
        /// </summary>
        private void InitializePasswordWriterIfRequired(IContext context)
        {
            if (_controllerPasswordWriter == null)
            {
                _controllerPasswordWriter = new ControllerPasswordWriter(_controllerConnection, this, context);
            }
        }

        /// <summary>
        /// In user-account mode the caller must pass no level, and the level-3 change object is
        /// used. Otherwise each level maps to its own object, and null or an unknown level throws.
        /// </summary>
        private CommunicationObject GetCommunicationObjectForPasswordChange(PasswordLevel? passwordLevel)
        {
            if (_userIdentifier.HasValue)
            {
                if (passwordLevel.HasValue)
                {
                    throw new ArgumentOutOfRangeException();
                }
                else
                {
                    return PasswordLevel3Change;
                }
            }

            switch (passwordLevel)
            {
                case PasswordLevel.PasswordLevel1:
                    return PasswordLevel1Change;
                case PasswordLevel.PasswordLevel2:
                    return PasswordLevel2Change;
                case PasswordLevel.PasswordLevel3:
                    return PasswordLevel3Change;
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Parsing and user lookup run on the calling thread; the controller exchange runs inside
        /// _controllerConnection.Run with the context it supplies.
        /// </summary>
        public void EnterPassword(string password, string userName)
        {
            var parsedPassword = ParsePassword(password);
            var userId = GetUserIdOrNullIfUsersNotSupported(userName, administratorAllowed: true);

            _controllerConnection.Run(innerContext => EnterPasswordPrivate(parsedPassword, innerContext, userId));
        }

        private void EnterPasswordPrivate(ushort password, IContext context, byte? userId)
        {
            lock (Lock)
            {
                // A failed read yields null, which is treated as a controller without a current
                // user. With no explicit user requested, the current one is kept.
                var currentUser = GetCurrentUserId(context);
                userId = userId ?? currentUser;
                // The controller's user is switched only when it reports one and a different user
                // is requested; IDs of 8 and above are rejected before any write.
                if (currentUser.HasValue && userId != currentUser)
                {
                    if (userId >= SupportedUserCount)
                    {
                        throw new ConnectionException(InternalError.ControllerIsNotSupported) { Reason = $"User ID is {userId} but only {SupportedUserCount} are supported." };
                    }

                    try
                    {
                        _controllerConnection.Proxy.WriteObject(UserIdentification, new[] { userId.Value }, _controllerConnection.ControllerAddress, context);
                    }
                    catch (ConnectionException ex)
                    {
                        // These two controller errors are tolerated and the password is still
                        // written; any other error propagates.
                        if (ex.ControllerError != ControllerError.InvalidNumericParameterValue &&
                            ex.ControllerError != ControllerError.WritePasswordIsInsufficient)
                        {
                            throw;
                        }
                    }
                }

                try
                {
                    InitializePasswordWriterIfRequired(context);
                    // The cached password is set only after the controller accepted the write,
                    // then the access word is read back. The user ID is stored only when the
                    // controller reported a current user.
                    _controllerPasswordWriter.WritePasswordOnce(password, context);
                    Password = password;
                    SetAccessInformation(ReadAccessInformation(context), currentUser != null ? userId : (byte?)null, context);
                }
                catch
                {
                    // Any failure clears the cached password and access state, so GetAccessRights
                    // falls back to the level-0 rule; listeners hear of it only if the state
                    // changed.
                    Password = null;
                    ResetAccessInformation(context);
                    throw;
                }
            }
        }

        /// <summary>
        /// A given name is looked up with the administrator allowed. A missing name is accepted
        /// only when the controller exposes no user accounts, and then yields null.
        /// </summary>
        private byte? GetUserIdOrNullIfUsersNotSupported(string userName, bool administratorAllowed)
        {
            if (userName != null)
            {
                return GetUserId(userName, administratorAllowed);
            }
            else if (GetUsers() != null)
            {
                throw new ConnectionException(InternalError.ControllerIsNotSupported) { Reason = "User accounts are supported therefore user name must be specified." };
            }
            else
            {
                return null;
            }
        }

        private byte GetUserId(string userName, bool administratorAllowed)
        {
            var users = GetUsers();
            if (users == null)
            {
                throw new ConnectionException(InternalError.ControllerIsNotSupported) { Reason = "Users are not supported in the controller." };
            }
            else
            {
                return users.GetUserIdentifier(userName, administratorAllowed);
            }
        }

        /// <summary>
        /// Returns the first byte of the user-identification object, or null if the read fails for
        /// any reason.
        /// </summary>
        private byte? GetCurrentUserId(IContext context)
        {
            try
            {
                return _controllerConnection.Proxy.ReadObject(UserIdentification, _controllerConnection.ControllerAddress, context)[0];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes the PasswordForWrite object as a ushort; a response whose length differs from
        /// the object's declared size is rejected.
        /// </summary>
        private ushort ReadAccessInformation(IContext context)
        {
            var response = _controllerConnection.Proxy.ReadObject(PasswordForWrite, _controllerConnection.ControllerAddress, context);
            if (response.Length != PasswordForWrite.Size)
            {
                throw new ConnectionException(InternalError.InvalidLength, PasswordForWrite);
            }
            else
            {
                return BitConverter.ToUInt16(response, 0);
            }
        }

        /// <summary>
        /// Does nothing without a cached password. Otherwise it refreshes recovery methods and
        /// writer settings, then repeats the login with the cached password and user ID.
        /// </summary>
        internal void ReenterPassword(IContext context)
        {
            if (Password.HasValue)
            {
                UpdateSecuritySettings();
                EnterPasswordPrivate(Password.Value, context, _userIdentifier);
            }
        }

        /// <summary>
        /// Builds the snapshot under Lock from the cached access word, user ID and controller type.
        /// </summary>
        public AccessInformation GetAccessInformation()
        {
            lock (Lock)
            {
                return AccessInformation.Load(_access, _userIdentifier, _controllerConnection.ControllerDescription.ControllerType);
            }
        }

        /// <summary>
        /// Clients are notified only when the access word or user ID actually changes, so a
        /// repeated login with the same result raises no callback.
        /// </summary>
        private void SetAccessInformation(ushort? access, byte? userIdentifier, IContext context)
        {
            if (access != _access || userIdentifier != _userIdentifier)
            {
                _access = access;
                _userIdentifier = userIdentifier;
                _controllerConnection.ClientsContext.ClientList.OnCallback(_controllerConnection.Identifier, CallbackType.AccessInformationChanged, context);
            }
        }

        internal void ResetAccessInformation(IContext context)
        {
            SetAccessInformation(null, null, context);
        }

        /// <summary>
        /// Null when either the user-name or the access-attributes object is absent, which the
        /// callers treat as a controller without user accounts.
        /// </summary>
        public UserCollection GetUsers()
        {
            var userNames = _controllerConnection.ReadObjectIfExists(UserNames);
            var accessAttributes = _controllerConnection.ReadObjectIfExists(UserAccessAttributes);
            if (userNames == null || accessAttributes == null)
            {
                return null;
            }
            else
            {
                return UserCollection.Load(userNames, accessAttributes);
            }
        }

        /// <summary>
        /// Enters random passwords for the current user until the controller answers
        /// InvalidPassword. Random.Next excludes its upper bound, so values run from 0 to 65534. An
        /// accepted value just leads to another attempt, and any other connection error propagates
        /// out of the loop.
        /// </summary>
        public void InvalidatePassword()
        {
            var randomNumberGenerator = new Random();
            while (true)
            {
                try
                {
                    string randomPassword = randomNumberGenerator.Next(0, ushort.MaxValue).ToString();
                    EnterPassword(randomPassword, userName: GetCurrentUserName());
                }
                catch (ConnectionException ex) when (ex.ControllerError == ControllerError.InvalidPassword)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Null when no user ID is cached; otherwise the name at that position, since
        /// UserCollection indexes equal user IDs.
        /// </summary>
        private string GetCurrentUserName()
        {
            var users = GetUsers();
            if (!_userIdentifier.HasValue)
            {
                return null;
            }
            else
            {
                return users[_userIdentifier.Value].Name;
            }
        }

        /// <summary>
        /// Every administration request is one write of the 17-byte block produced by
        /// UserAdministration.ToBytes.
        /// </summary>
        private void PerformUserAdministration(UserAdministration userAdministration)
        {
            _controllerConnection.WriteObject(UsersAdministrations, userAdministration.ToBytes());
        }

        public void ResetAllUserPasswords()
        {
            var userAdministration = new UserAdministration()
            {
                RequestType = UserAdministration.Request.ResetAllPasswords
            };
            PerformUserAdministration(userAdministration);
        }

        /// <summary>
        /// GetUserId refuses the administrator (ID 0) here; it is reset only by the all-passwords
        /// request.
        /// </summary>
        public void ResetUserPassword(string userName)
        {
            var userAdministration = new UserAdministration()
            {
                RequestType = UserAdministration.Request.ResetUserPassword,
                UserIdentifier = GetUserId(userName, administratorAllowed: false)
            };
            PerformUserAdministration(userAdministration);
        }

        /// <summary>
        /// Requires the current password and an administrator session. The recovery e-mail is
        /// cleared before the passwords, all while holding Lock, which ChangePassword re-enters on
        /// the same thread because C# locks are reentrant.
        /// </summary>
        public void ResetAllPasswordsAndEmailAddressForPasswordReset(string actualUserPassword, IContext context)
        {
            lock (Lock)
            {
                CheckActualUserPassword(ParseActualUserPassword(actualUserPassword));
                if (GetAccessInformation()?.IsAdministrator == true)
                {
                    ResetEmailAddressForPasswordReset();
                    ResetAllPasswords(context);
                }
                else
                {
                    throw new ConnectionException(InternalError.ResetAllPasswordsDenied);
                }
            }
        }

        private void ResetEmailAddressForPasswordReset()
        {
            if (LostPasswordRecoveryMethods.Value.HasFlag(FenteVo.Communication.ConnectionManager.UserAccess.LostPasswordRecoveryMethods.PasswordReset))
            {
                // Public API is used intentionally in case there is a specific code in the setter.
                SetEmailAddressForPasswordReset(null, string.Empty);
            }
        }

        /// <summary>
        /// Sets each password of the current scheme to "0". An access code resets the single
        /// level-3 password, and the level scheme resets all three levels. In group mode one
        /// request resets all user passwords, then the current user's own password object is
        /// written.
        /// </summary>
        private void ResetAllPasswords(IContext context)
        {
            switch (_accessMode.Value)
            {
                case AccessMode.AccessCode:
                    ChangePassword(PasswordLevel.PasswordLevel3, null, "0", context);
                    break;
                case AccessMode.PasswordLevels:
                    ChangePassword(PasswordLevel.PasswordLevel1, null, "0", context);
                    ChangePassword(PasswordLevel.PasswordLevel2, null, "0", context);
                    ChangePassword(PasswordLevel.PasswordLevel3, null, "0", context);
                    break;
                case AccessMode.AccessGroups:
                    ResetAllUserPasswords();
                    ChangePassword(null, null, "0", context);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The array must hold exactly 8 rights, one per bit of the byte the request carries; the
        /// administrator cannot be targeted.
        /// </summary>
        public void SetAccessRights(string userName, System.Collections.BitArray accessRights)
        {
            if (accessRights.Length != SupportedAccessRightsLength)
            {
                throw new ConnectionException(InternalError.InvalidCount);
            }

            var userAdministration = new UserAdministration()
            {
                RequestType = UserAdministration.Request.AccessRights,
                UserIdentifier = GetUserId(userName, administratorAllowed: false),
                AccessRights = accessRights
            };
            PerformUserAdministration(userAdministration);
        }

        /// <summary>
        /// Unlike the other per-user requests, renaming may target the administrator.
        /// </summary>
        public void SetUserName(string oldUserName, string newUserName)
        {
            var userAdministration = new UserAdministration()
            {
                RequestType = UserAdministration.Request.SetName,
                UserIdentifier = GetUserId(oldUserName, administratorAllowed: true),
                UserName = newUserName
            };
            PerformUserAdministration(userAdministration);
        }

        /// <summary>
        /// The ASCII bytes are padded with zeros or cut to exactly 16, so "1234" gives four digit
        /// bytes and twelve zeros. Encoding.ASCII turns non-ASCII characters into '?'. The cached
        /// AccessCode changes only after the write succeeds.
        /// </summary>
        public void ChangeAccessCode(string newAccessCode)
        {
            var accessCodeInBytes = Encoding.ASCII.GetBytes(newAccessCode);
            Array.Resize(ref accessCodeInBytes, 16);

            lock (_accessCodeLock)
            {
                _controllerConnection.WriteObject(ChangeAccess, accessCodeInBytes);
                _controllerConnection.AccessCode = newAccessCode;
            }
        }

        public string GetEmailAddressForPasswordReset()
        {
            CheckIfPasswordResetRecoveryIsSupported();
            return EmailForPasswordRecovery.ReadFromController(_controllerConnection);
        }

        /// <summary>
        /// A null actualUserPassword skips the password check, which the administrator reset path
        /// uses.
        /// </summary>
        public void SetEmailAddressForPasswordReset(string actualUserPassword, string newAddress)
        {
            CheckIfPasswordResetRecoveryIsSupported();
            CheckActualUserPassword(ParseActualUserPassword(actualUserPassword));
            EmailForPasswordRecovery.WriteToController(newAddress, _controllerConnection);
        }

        public string RequestDataForPasswordReset()
        {
            CheckIfPasswordResetRecoveryIsSupported();
            return PasswordReset.RequestDataFromController(_controllerConnection);
        }

        public void ResetLostPassword(string passwordResetData)
        {
            CheckIfPasswordResetRecoveryIsSupported();
            PasswordReset.ResetLostPassword(passwordResetData, _controllerConnection);
        }

        /// <summary>
        /// Only the PasswordReset flag enables the e-mail and reset operations; PasswordDecode
        /// support alone does not.
        /// </summary>
        private void CheckIfPasswordResetRecoveryIsSupported()
        {
            if (!LostPasswordRecoveryMethods.Value.HasFlag(FenteVo.Communication.ConnectionManager.UserAccess.LostPasswordRecoveryMethods.PasswordReset))
            {
                throw new ConnectionException(InternalError.PasswordResetDenied);
            }
        }

        /// <summary>
        /// No unblock object means no wait, and all bytes 0xFF means blocked indefinitely.
        /// Otherwise the first two bytes are seconds in BitConverter's byte order: 3C 00 on a
        /// little-endian machine gives 60 seconds.
        /// </summary>
        public TimeSpan GetTimeUntilPasswordEnteringUnblocks()
        {
            var response = _controllerConnection.ReadObjectIfExists(TimeUntilPasswordEnteringUnblocks);
            if (response == null)
            {
                return TimeSpan.Zero;
            }
            else if (response.All(b => b == byte.MaxValue))
            {
                return TimeSpan.MaxValue;
            }
            else
            {
                return TimeSpan.FromSeconds(BitConverter.ToUInt16(response, 0));
            }
        }

        /// <summary>
        /// Replaces the Lazy so recovery methods are queried again on next use, and lets an
        /// existing writer reload its settings with a fresh empty context.
        /// </summary>
        public void UpdateSecuritySettings()
        {
            lock (Lock)
            {
                LostPasswordRecoveryMethods = new Lazy<LostPasswordRecoveryMethods>(LoadLostPasswordRecoveryMethods);
                _controllerPasswordWriter?.UpdateSettings(new EmptyContext());
            }
        }

        #region Passwords

        /// <summary>
        /// Null passes through to mean no check; any other value must parse like a new password.
        /// </summary>
        private static ushort? ParseActualUserPassword(string actualUserPassword)
        {
            if (actualUserPassword == null)
            {
                return null;
            }
            else
            {
                return ParsePassword(actualUserPassword);
            }
        }

        /// <summary>
        /// Accepts only what ushort.TryParse reads as 0 to 65535; anything else is reported as the
        /// controller's InvalidPassword error.
        /// </summary>
        private static ushort ParsePassword(string password)
        {
            if (ushort.TryParse(password, out var passwordInWords))
            {
                return passwordInWords;
            }
            else
            {
                throw new ConnectionException(ControllerError.InvalidPassword);
            }
        }

        #endregion

        private readonly ControllerConnection _controllerConnection;

        /// <summary>
        /// Null - invalid or not saved.
        /// </summary>
        private ushort? _password;

        /// <summary>
        /// Null - default user, not supported or not saved.
        /// 0 - administrator.
        /// </summary>
        private byte? _userIdentifier;

        /// <summary>
        /// Null - invalid or not saved.
        /// </summary>
        private ushort? _access;
        /// <summary>
        /// Guards only the access-code write and the cached AccessCode, separately from Lock.
        /// </summary>
        private readonly object _accessCodeLock = new object();

        private readonly Lazy<AccessMode> _accessMode;
        private ControllerPasswordWriter _controllerPasswordWriter;

        /// <summary>
        /// Null when no password is cached or the writer refreshes it periodically; the null test
        /// short-circuits, so the writer is not touched without a password.
        /// </summary>
        internal ushort? PasswordToSendInMessages => !Password.HasValue || _controllerPasswordWriter.IsPeriodicalWritingSupported ? null : Password;

        /// <summary>
        /// The setter always stops periodic writing first and restarts it only for a non-null
        /// password the writer can refresh; it needs the writer to exist.
        /// </summary>
        internal ushort? Password
        {
            get => _password;
            private set
            {
                _controllerPasswordWriter.StopPeriodicalWriting();
                _password = value;
                if (_password.HasValue && _controllerPasswordWriter.IsPeriodicalWritingSupported)
                {
                    _controllerPasswordWriter.StartPeriodicalWriting();
                }
            }
        }

        public Lazy<LostPasswordRecoveryMethods> LostPasswordRecoveryMethods { get; private set; }

        /// <summary>
        /// Held while the password, access word and user ID change, together with the writer calls
        /// made during those changes.
        /// </summary>
        internal object Lock { get; } = new object();

        /// <summary>
        /// Eight rights fill the one byte an administration request carries; eight users match the
        /// 16-byte name slots and attribute bytes read by UserCollection.Load.
        /// </summary>
        public const byte SupportedAccessRightsLength = 8;
        public const byte SupportedUserCount = 8;
        public const string DefaultPassword = "0";
    }
}
