using System;
using System.Linq;

namespace FenteVo.PersistentStorage.Server.PasswordManager
{
    /// <summary>
    /// General information of one stored password: its id, user name and roles.
    /// </summary>
    internal sealed class PasswordItem
    {
        public Guid PasswordId { get; }

        public string UserName { get; }

        public Guid[] Roles { get; }

        public PasswordItem(Guid passwordId, string userName, Guid[] roles)
        {
            PasswordId = passwordId;
            UserName = userName;
            Roles = roles ?? new Guid[0];
        }

        /// <summary>
        /// True when the item holds every one of the given roles.
        /// </summary>
        public bool HasRole(Guid[] roles)
        {
            return roles == null || roles.All(Roles.Contains);
        }
    }
}
