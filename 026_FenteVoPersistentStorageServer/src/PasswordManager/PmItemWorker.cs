using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.Server.Properties;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Server.PasswordManager
{
    internal class PmItemWorker : IDisposable
    {
        private const string XmlRootName = "passwords";
        private bool _disposed = false;
        private List<PasswordItem> _passwordItems;
        private readonly PersistentStorageIOLayer.XmlConfiguration _configuration;

        private enum Item : byte
        {
            Guid = 0,
            UserName,
        }

        private static readonly PersistentStorageIOLayer.XmlNodeDescription[] XmlDescription =
        {
            new PersistentStorageIOLayer.XmlNodeDescription(@"password", new[] { "Guid", "UserName" }),
            new PersistentStorageIOLayer.XmlNodeDescription(@"role", new[] { "Guid" })
        };

        internal PersistentStorageIOLayer.PSConstants.LogObjMessageHandler MessageLogger { get; set; }

        public PmItemWorker(PersistentStorageIOLayer.IPersistentStorage persistentStorage, Guid moduleId, Guid itemId)
        {
            _configuration = new PersistentStorageIOLayer.XmlConfiguration(persistentStorage, moduleId, itemId, XmlRootName, XmlDescription);
            _configuration.MessageLogger += LogMessage;
            PrepareCollection();
        }

        /// <summary>
        /// Finalize
        /// </summary>
        ~PmItemWorker()
        {
            Dispose();
        }

        /// <summary>
        /// does dispose
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _passwordItems.Clear();
                GC.SuppressFinalize(this);
                _disposed = true;
            }
        }

        /// <summary>
        /// adds new node into configuration xml
        /// </summary>
        /// <param name="pswId">new password guid</param>
        /// <param name="userName">new password user name</param>
        /// <param name="roles">assigned roles</param>
        /// <returns></returns>
        public bool Add(ref Guid pswId, string userName, Guid[] roles)
        {
            // An empty Guid is replaced by a new one and written back through ref, so the caller
            // learns the generated id.
            if (pswId == Guid.Empty)
            {
                pswId = Guid.NewGuid();
            }
            // The list is checked before anything is written, so a duplicate id never reaches the
            // XML.
            if ((_passwordItems.Exists(ByItemId(pswId))) ||
                (!_configuration.AddNode(new[] {pswId.ToString(), userName}, new string[0])))
            {
                return false;
            }
            if (roles != null)
            {
                foreach (var role in roles)
                {
                    if (!_configuration.AddNode(new[] {role.ToString()}, new[] {pswId.ToString()}))
                    {
                        // Rolls back the password node written above. The list is only updated
                        // after every role node succeeds, so a failed Add leaves the list
                        // unchanged.
                        _configuration.DelNode(new[] {pswId.ToString()});
                        return false;
                    }
                }
            }
            _passwordItems.Add(new PasswordItem(pswId, userName, roles));
            return true;
        }

        /// <summary>
        /// updates single node
        /// </summary>
        /// <param name="pswId">updated node guid</param>
        /// <param name="userName">new node User name</param>
        /// <param name="roles">updated node roles</param>
        /// <returns></returns>
        public bool Update(Guid pswId, string userName, Guid[] roles)
        {
            // Update is a delete followed by a fresh add. If the add fails, the error is logged
            // and the original entry is added back.
            var oldId = pswId;
            var oldItem = _passwordItems.Find(ByItemId(pswId));
            if (!Del(pswId))
            {
                return false;
            }
            if (!Add(ref pswId, userName, roles))
            {
                LogMessage(string.Format(Resources.rsPMWorkerUpdateError, pswId), LogLevel.Error);
                Add(ref oldId, oldItem.UserName, oldItem.Roles == null ? null : oldItem.Roles.ToArray());
                return false;
            }
            return true;
        }

        /// <summary>
        /// deletes node
        /// </summary>
        /// <param name="pswId">delete node ID(guid)</param>
        /// <returns></returns>
        public bool Del(Guid pswId)
        {
            // Order matters: the list is checked first, then the XML node is deleted, and only
            // then the list entry. A failed XML delete leaves the list untouched.
            if ((!_passwordItems.Exists(ByItemId(pswId))) || (!_configuration.DelNode(new[] {pswId.ToString()})) ||
                (_passwordItems.RemoveAll(ByItemId(pswId)) == 0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Search all items in configuration XML file
        /// </summary>
        /// <returns>array with Guids - items</returns>
        public Guid[] SelectAll()
        {
            return GetIdFromSelect(_passwordItems);
        }

        /// <summary>
        /// Search items for specific Password Id
        /// </summary>
        /// <param name="pswId">Password Id to search</param>
        /// <returns>array with Guids - items</returns>
        public Guid[] SelectId(Guid pswId)
        {
            return GetIdFromSelect(_passwordItems.FindAll(ByItemId(pswId)));
        }

        /// <summary>
        /// Search items for specific user name
        /// </summary>
        /// <param name="userName">user name to search</param>
        /// <returns>array with Guids - items</returns>
        public Guid[] SelectUserName(string userName)
        {
            return GetIdFromSelect(_passwordItems.FindAll(ByItemUserName(userName)));
        }

        /// <summary>
        /// Search items for specific array of roles
        /// </summary>
        /// <param name="roles">array with roles' Guids</param>
        /// <returns>array with Guids - items</returns>
        public Guid[] SelectRoles(Guid[] roles)
        {
            return GetIdFromSelect(_passwordItems.FindAll(ByItemRoles(roles)));
        }

        /// <summary>
        /// Extracts password Ids from list of password items
        /// </summary>
        /// <param name="items">source password items list</param>
        /// <returns></returns>
        private Guid[] GetIdFromSelect(List<PasswordItem> items)
        {
            if (items == null || items.Count == 0)
            {
                // An empty result returns null rather than an empty array; callers must check for
                // null.
                return null;
            }
            var result = new Guid[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                result[i] = items[i].PasswordId;
            }
            return result;
        }

        /// <summary>
        /// gets general informations about password item
        /// </summary>
        /// <param name="pswId">Password Id</param>
        /// <param name="userName">item User Name</param>
        /// <param name="roles">item roles</param>
        /// <returns></returns>
        public bool GetGeneralInfo(Guid pswId, out string userName, out Guid[] roles)
        {
            if (!_passwordItems.Exists(ByItemId(pswId)))
            {
                userName = null;
                roles = null;
                return false;
            }
            var item = _passwordItems.Find(ByItemId(pswId));
            userName = item.UserName;
            // ToArray hands back a new array, so the caller cannot change the stored roles through
            // it.
            roles = item.Roles.ToArray();
            return true;
        }

        /// <summary>
        /// Prepares collection from xml
        /// </summary>
        private void PrepareCollection()
        {
            if (_passwordItems != null)
            {
                _passwordItems.Clear();
            }

            _passwordItems = new List<PasswordItem>();
            
            PersistentStorageIOLayer.XmlNodeAttributeValue[] nodes = _configuration.GetNodes(new string[0]);
            // Null nodes means nothing is stored yet, and the list stays empty.
            if (nodes == null)
            {
                return;
            }
            foreach (var node in nodes)
            {
                // Role nodes are looked up with the password Guid as their path, matching how Add
                // writes them.
                PersistentStorageIOLayer.XmlNodeAttributeValue[] roleNodes = _configuration.GetNodes(new[] { node.AttributeValue[0] });
                Guid[] roles;
                if ((roleNodes != null) && (roleNodes.Length > 0))
                {
                    roles = new Guid[roleNodes.Length];
                    for (int i = 0; i < roleNodes.Length; i++)
                    {
                        // new Guid throws FormatException on a malformed attribute, and the
                        // exception propagates out of the constructor.
                        roles[i] = new Guid(roleNodes[i].AttributeValue[0]);
                    }
                }
                else
                {
                    // A password without role nodes gets an empty array, not null.
                    roles = new Guid[0];
                }
                // AttributeValue indexes follow the attribute order in XmlDescription: 0 is Guid
                // and 1 is UserName.
                _passwordItems.Add(new PasswordItem(new Guid(node.AttributeValue[0]), node.AttributeValue[1], roles));
            }
        }

        internal static Predicate<PasswordItem> ByItemId(Guid pswId)
        {
            return (PasswordItem items) => items.PasswordId == pswId;
        }

        internal static Predicate<PasswordItem> ByItemUserName(string userName)
        {
            // String equality is ordinal and case-sensitive; a null name matches only entries
            // whose user name is null.
            return (PasswordItem items) => items.UserName == userName;
        }

        internal static Predicate<PasswordItem> ByItemRoles(Guid[] roles)
        {
            return (PasswordItem items) => items.HasRole(roles);
        }

        /// <summary>
        /// Log Text message into Configuration Logger
        /// </summary>
        /// <param name="text">Text message</param>
        /// <param name="level">Logging message level</param>
        private void LogMessage(string text, LogLevel level = LogLevel.Debug)
        {
            LogMessage(this, text, level);
        }

        /// <summary>
        /// The sender argument is ignored and this worker is reported as the source instead.
        /// </summary>
        private void LogMessage(object sender, string text, LogLevel level = LogLevel.Debug)
        {
            // With no logger attached, messages are dropped. MessageLogger can only be set after
            // the constructor returns, so anything logged while the constructor loads the
            // collection is lost.
            if (MessageLogger != null)
                MessageLogger(this, text, level);
        }
    }
}
