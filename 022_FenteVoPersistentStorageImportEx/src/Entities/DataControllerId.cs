/*
 * Maps named text values from an import file onto a ControllerIdDto. Each known name is matched
 * ignoring case and handed to Validation with the bounds of its target type. Names it does not
 * know change nothing.
 */
using System;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal abstract class DataControllerId : ImportItemDto
    {
        protected DataControllerId(PsClient client, XmlFileConsts.TransformIds transform)
          : base(client, transform)
        {
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            // The cast throws if the item passed in is not a ControllerIdDto.
            var item = (ControllerIdDto)inputItem;
            if (name.Equals("ControllerType", StringComparison.InvariantCultureIgnoreCase))
            {
                // ControllerType is a byte, so it goes through the byte variant with 0 and 255 as
                // bounds.
                Validation.SetValueByte(x => { item.ControllerType = x; }, value, byte.MaxValue, byte.MinValue);
            }
            else if (name.Equals("ApplicationType", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.ApplicationType = x; }, value, int.MaxValue, int.MinValue);
            }
            else if (name.Equals("ApplicationBranch", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.ApplicationBranch = x; }, value, int.MaxValue, int.MinValue);
            }
            else if (name.Equals("ApplicationVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                // ApplicationVersion is passed without bounds, unlike the numeric fields above.
                Validation.SetValue(x => { item.ApplicationVersion = x; }, value);
            }



        }
    }
}
