/*
 * Imports ECU file items and links matching images to them. A stored ECU file counts as the same
 * item when EcuType matches, and it is replaced when the new data version is higher, or equal with
 * XML format replacing binary. After the item is stored, PostImportActions looks up images named
 * like the ECU file without extension. It turns "Other" images into previews and adds every found
 * image as a child of the ECU file. SetValue maps known names to typed helpers and ignores the
 * rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorage.Logging;
using System.Xml.XPath;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    class ImportEcuFile : ImportItemDto
    {
        public ImportEcuFile(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }

        protected override ItemDto CreateDefaultItem()
        {
            return new EcuFileDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.EcuFile;
        }

        protected override bool CheckItemType(ItemDto item)
        {
            // Only EcuFileDto instances pass; any other ItemDto subclass is rejected.
            return item is EcuFileDto;
        }

        protected override object GetPredicateForExisted(ItemDto item)
        {
            var importedItem = item as EcuFileDto;
            // Any stored ECU file with the same EcuType is treated as the existing item, whatever
            // its name or format.
            return (Func<EcuFileDto, bool>)(t =>
                t.EcuType == importedItem.EcuType);
        }

        protected override bool ItemIsNewer(ItemDto newItem, ItemDto existedItem)
        {
            var item = newItem as EcuFileDto;
            var existed = existedItem as EcuFileDto;
            // Example: incoming version 5 in XML against stored 5 in binary gives true; 5 binary
            // against stored 5 XML gives false, and so does 4 against 5.
            return item.DtoFdDataVersion > existed.DtoFdDataVersion ||
                (item.DtoFdDataVersion == existed.DtoFdDataVersion && item.EcuFileFormat == EcuFileFormat.FentevoXml && existed.EcuFileFormat == EcuFileFormat.FentevoBinary);
        }

        protected override bool PostImportActions(ItemDto item)
        {
            var ecu = (EcuFileDto)item;
            // The name check is ordinal and ignores case, so "Abc" matches "ABC"; only Other,
            // Background and Preview images qualify.
            Func<ImageDto, bool> predicate = image =>
               String.Equals(ecu.EcuFileNameWoutExtension, image.Name, StringComparison.OrdinalIgnoreCase)
                && (image.ImageType == ImageUseTypes.Other
                    || image.ImageType == ImageUseTypes.Background
                    || image.ImageType == ImageUseTypes.Preview);

            //Find all images with right name already stored in PS.
            var selectedImages = Client.Select(CoreObjectType.Image, predicate);
            // Finding no images counts as success; nothing is linked.
            if (selectedImages == null || selectedImages.Count == 0)
            {
                return true;
            }
            // AddChilds takes ids grouped by object type; only the Image key is filled here.
            SerializableDictionary<CoreObjectType, List<Guid>> imageIds = new SerializableDictionary<CoreObjectType, List<Guid>>()
            {
                { CoreObjectType.Image, new List<Guid>() }
            };
            // Cast throws InvalidCastException if the selection holds an element that is not an
            // ImageDto.
            foreach (ImageDto image in selectedImages.Cast<ImageDto>())
            { 
                imageIds[CoreObjectType.Image].Add(image.Id);
                // Background and Preview images are linked as they are; only Other images are
                // retyped first.
                if (image.ImageType == ImageUseTypes.Other)
                {
                    image.ImageType = ImageUseTypes.Preview;

                    // A failed update returns false at once, so AddChilds is never reached, and
                    // images updated earlier in the loop keep their new type.
                    if (!Client.Update(CoreObjectType.Image, image, null, false))
                    {
                        return false;
                    }
                }
            }
            //add relation ItemAndPicture after insert or update event of savedObject
            return Client.AddChilds(GetItemType(), ecu.Id, imageIds);
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            var item = (EcuFileDto)inputItem;
            if (name.Equals("EcuName", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.EcuName = x, value);
                return;
            }
            if (name.Equals("EcuFileNameWoutExtension", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.EcuFileNameWoutExtension = x, value);
                return;
            }
            if (name.Equals("EcuFileFormat", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetEnum<EcuFileFormat>(x => item.EcuFileFormat = x, value);
                return;
            }
            if (name.Equals("EcuType", StringComparison.InvariantCultureIgnoreCase))
            {
                // EcuType, Protocol and EcuModules take the full int range as bounds.
                Validation.SetValue(x => item.EcuType = x, value, int.MaxValue, int.MinValue);
                return;
            }
            if (name.Equals("BusType", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetEnum<BusTypes>(x => item.BusType = x, value);
                return;
            }
            if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FdDateCreated = x, value);
                return;
            }
            if (name.Equals("FdDateModified", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FdDateModified = x, value);
                return;
            }
            if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.DtoFdDataVersion = x, value);
                return;
            }            
            if (name.Equals("Protocol", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.Protocol = x, value, int.MaxValue, int.MinValue);
                return;
            }
            if (name.Equals("EcuDescription", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.EcuDescription = x, value);
                return;
            }
            if (name.Equals("EcuModules", StringComparison.InvariantCultureIgnoreCase))
            {
                // Last branch; unmatched names are ignored, since there is no call to
                // base.SetValue.
                Validation.SetValue(x => item.EcuModules = x, value, int.MaxValue, int.MinValue);
                return;
            }
        }
    }
}
