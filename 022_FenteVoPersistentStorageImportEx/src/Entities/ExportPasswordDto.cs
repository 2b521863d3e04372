/*
 * Exports a password entry. The user name and password are included only when the caller asks for
 * sensitive information, while the password identifier is written whenever it is set.
 */
using System;
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportPasswordDto : ExportItemDto
    {
        public ExportPasswordDto(PsClient psClient, Guid itemId)
            : base(psClient, itemId)
        {
        }

        #region implementation
        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Password;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            var dto = Entity as PasswordDto;
            EntityParameters.Clear();
            if (dto == null)
            {
                return null;
            }

            // With addSensitiveInfo false, the node holds only PasswordIdent, if set, plus the
            // Item inner type and any notes.
            if (addSensitiveInfo && dto.UserName != null)
            {
                EntityParameters.Add(new Parameter("UserName", dto.UserName));
            }
            if (addSensitiveInfo && dto.Pass != null)
            {
                EntityParameters.Add(new Parameter("Pass", dto.Pass.ToString()));
            }
            if (dto.PasswordIdent != null)
            {
                EntityParameters.Add(new Parameter("PasswordIdent", dto.PasswordIdent));
            }

            return CreateItemNode(GetItemType().ToString(), InnerId.ToString());
        }
        #endregion
    }
}
