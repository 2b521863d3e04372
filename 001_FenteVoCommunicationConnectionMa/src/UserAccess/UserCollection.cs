/*
 * Parses the controller's user tables into a list whose index is the user ID, with index 0 the
 * administrator. Load expects exactly eight 16-byte ASCII name slots and eight attribute bytes,
 * and cuts each name at its first NUL. A slot holding "op" followed by zeros yields "op".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using FenteVo.Communication.Core;

namespace FenteVo.Communication.ConnectionManager.UserAccess
{
    public class UserCollection : List<User>
    {
        public static UserCollection Load(byte[] userNames, byte[] accessAttributes)
        {
            if (userNames.Length != UserAccessManager.SupportedUserCount * 16 || accessAttributes.Length != UserAccessManager.SupportedUserCount)
            {
                throw new ArgumentException("Invalid length of user names/access attributes");
            }

            var users = new UserCollection();
            for (int userIdentifier = 0; userIdentifier < UserAccessManager.SupportedUserCount; userIdentifier++)
            {
                var userName = Encoding.ASCII.GetString(userNames, userIdentifier * 16, 16);
                users.Add(new User
                {
                    AccessAttributes = new BitArray(new[] { accessAttributes[userIdentifier] }),
                    Name = userName.Contains("\0") ? userName.Substring(0, userName.IndexOf('\0')) : userName,
                });
            }

            return users;
        }

        internal byte GetUserIdentifier(string userName, bool administratorAllowed)
        {
            // FindIndex returns the first match, so with duplicate names the lowest ID wins. A
            // missing name and a disallowed administrator both raise ConnectionException.
            var index = FindIndex(user => user.Name == userName);
            if (index < 0)
            {
                throw new ConnectionException(InternalError.ControllerIsNotSupported) { Reason = "User not found." };
            }
            else if (index == 0 && !administratorAllowed)
            {
                throw new ConnectionException(InternalError.ControllerIsNotSupported) { Reason = "Administrator not allowed for this operation." };
            }
            else
            {
                return (byte)index;
            }
        }

    }
}
