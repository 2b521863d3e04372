/*
 * Fills a PasswordDto from import parameters for the shared item import flow.
 */
using System;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.GlobalShared;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportPassword : ImportItemDto
    {
        #region Constructors

        public ImportPassword(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Empty DTO that SetValue fills.
        /// </summary>
        protected override ItemDto CreateDefaultItem()
        {
            return new PasswordDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Password;
        }

        /// <summary>
        /// Three names are recognised, ignoring case. UserName is set as text, Pass is converted
        /// into a Password value by Validation.SetValue, and PasswordIdent is set as given. Any
        /// other parameter name is ignored and not passed to a base class.
        /// </summary>
        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            PasswordDto item = (PasswordDto) inputItem;

            if (name.Equals("UserName", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.UserName = x), value);
            }
            else if (name.Equals("Pass", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((Password x) => item.Pass = x, value);
            }
            else if (name.Equals("PasswordIdent", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.PasswordIdent = x), value);
            }
        }

        #endregion
    }
}
