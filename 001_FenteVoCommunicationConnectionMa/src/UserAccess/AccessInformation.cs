using FenteVo.Controller.Entities;
using FenteVo.GlobalShared;
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace FenteVo.Communication.ConnectionManager.UserAccess
{
    /// <summary>
    /// Contains basic user access information received from controller.
    /// </summary>
    [DataContract]
    public class AccessInformation
    {
        /// <summary>
        /// Returns null when no access word was received. A user identifier selects the per-user
        /// bit scheme; without one, the low byte is decoded as a password level.
        /// </summary>
        internal static AccessInformation Load(ushort? access, byte? userIdentifier, ControllerType controllerType)
        {
            if (!access.HasValue)
            {
                return null;
            }

            var information = new AccessInformation
            {
                UserIdentifier = userIdentifier,
            };

            if(userIdentifier.HasValue)
            {
                // Only the low byte of the access word becomes the eight access-right bits.
                information.AccessRights = new BitArray(new[] {(byte) access.Value});
                // Bit 8 of the access word flags an entered password, for example 0x0105 sets the
                // flag.
                information.IsPasswordEntered = ((access >> 8) & 1) > 0;
                // User identifier 0 is the administrator.
                information.IsAdministrator = userIdentifier == 0;
            }
            else
            {
                information.PasswordLevel = ConvertAccessToPasswordLevel(access.Value, controllerType);
                // Any level above AnonymousUser counts as an entered password.
                information.IsPasswordEntered = information.PasswordLevel > UserAccess.PasswordLevel.AnonymousUser;
                // The highest level, PasswordLevel3, is treated as administrator.
                information.IsAdministrator = information.PasswordLevel == UserAccess.PasswordLevel.PasswordLevel3;
            }

            return information;
        }

        /// <summary>
        /// Maps the low byte of the access word to a level. Any other byte, or an Undefined
        /// controller type, throws ArgumentOutOfRangeException.
        /// </summary>
        private static PasswordLevel ConvertAccessToPasswordLevel(ushort access, ControllerType controllerType)
        {
            byte accessLow = (byte) access;
            switch (controllerType)
            {
                case ControllerType.Undefined:
                {
                    throw new ArgumentOutOfRangeException(nameof(controllerType));
                }
                case ControllerType.InteliGenNt:
                case ControllerType.InteliGenNTC:
                case ControllerType.InteliGcu3Ntc:
                case ControllerType.InteliC70Ntc:
                case ControllerType.InteliATS:
                case ControllerType.InteliAts3:
                case ControllerType.InteliMainsNTC:
                case ControllerType.InteliSlc:
                    // These controller types encode levels as cumulative bits: 0, 1, 3 and 7 map
                    // to the anonymous user and levels 1 to 3.
                    switch(accessLow)
                    {
                        case 0:
                            return UserAccess.PasswordLevel.AnonymousUser;
                        case 1:
                            return UserAccess.PasswordLevel.PasswordLevel1;
                        case 3:
                            return UserAccess.PasswordLevel.PasswordLevel2;
                        case 7:
                            return UserAccess.PasswordLevel.PasswordLevel3;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(access));
                    }
                default:
                    // All other controller types encode levels as consecutive numbers 0 to 3.
                    switch (accessLow)
                    {
                        case 0:
                            return UserAccess.PasswordLevel.AnonymousUser;
                        case 1:
                            return UserAccess.PasswordLevel.PasswordLevel1;
                        case 2:
                            return UserAccess.PasswordLevel.PasswordLevel2;
                        case 3:
                            return UserAccess.PasswordLevel.PasswordLevel3;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(access));
                    }
            }
        }

        /// <summary>
        /// Gets the access rights bits received from controller.
        /// </summary>
        [DataMember]
        public BitArray AccessRights { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is administrator.
        /// </summary>
        /// <value>
        ///   <c>true</c> if user is administrator; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsAdministrator { get; set; }

        /// <summary>
        /// Gets a value indicating whether a password is entered.
        /// </summary>
        /// <value>
        /// <c>true</c> in case that password is entered; otherwise <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsPasswordEntered { get; set; }

        /// <summary>
        /// Gets a password level only for password level 2 and 3.
        /// Value is <c>null</c> for level 4 and 5.
        /// </summary>
        /// <value>
        /// Contains current password level or <c>null</c>.
        /// </value>
        [DataMember]
        public PasswordLevel? PasswordLevel { get; set; }

        /// <summary>
        /// Gets an user identifier for level 4 or 5.
        /// Value is <c>null</c> for level 2 and 3.
        /// </summary>
        /// <value>
        /// Contains current user identifier or <c>null</c>.
        /// </value>
        [DataMember]
        public byte? UserIdentifier { get; set; }
    }
}
