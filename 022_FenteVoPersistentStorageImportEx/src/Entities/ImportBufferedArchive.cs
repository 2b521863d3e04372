/*
 * Rebuilds a buffered-archive record from imported XML. The import base creates an empty
 * BufferedArchiveDto through CreateDefaultItem, then calls SetValue once per name/value pair.
 * SetValue matches the parameter names written by ExportBufferedArchiveDto and passes any other
 * name up to DataControllerId.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportBufferedArchive : DataControllerId
    {
        public ImportBufferedArchive(PsClient client, XmlFileConsts.TransformIds transform) : base(client, transform)
        {
        }

        /// <summary>
        /// Supplies the empty object that the SetValue calls then fill in.
        /// </summary>
        protected override ItemDto CreateDefaultItem()
        {
            return new BufferedArchiveDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.BufferedArchive;
        }

        /// <summary>
        /// Names are compared case-insensitively. Each match sets one property and returns at once,
        /// so one call never sets two fields.
        /// </summary>
        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            var item = (BufferedArchiveDto) inputItem;
       
            if (name.Equals("ConfigurationCrc", System.StringComparison.InvariantCultureIgnoreCase))
            {
                // The unsigned fields pass uint.MaxValue and 0 as bounds to Validation.SetValue.
                // The same pair is used for ConfigurationLength and SerialNumber.
                Validation.SetValue(x => item.ConfigurationCrc = x, value, uint.MaxValue, 0);
                return;
            }
            if (name.Equals("ConfigurationLength", System.StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.ConfigurationLength = x, value, uint.MaxValue, 0);
                return;
            }
            if (name.Equals("IsKnownConfiguration", System.StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.IsKnownConfiguration = x, value);
                return;
            }
            if (name.Equals("LastConfigurationChange", System.StringComparison.InvariantCultureIgnoreCase))
            {
                // The exporter writes this value with the "O" round-trip format.
                Validation.SetValue(x => item.LastConfigurationChange = x, value);
                return;
            }
            if (name.Equals("SerialNumber", System.StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.SerialNumber = x, value,uint.MaxValue,0);
                return;
            }
            if (name.Equals("HwName", System.StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.HwName = x, value);
                return;
            }
            if (name.Equals("ArchiveExtension", System.StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.ArchiveExtension = x, value);
                return;
            }

            // Any name not handled above, including fields belonging to the controller-id base, is
            // delegated to the base class.
            base.SetValue(item, name, value);

        }
    }
}
