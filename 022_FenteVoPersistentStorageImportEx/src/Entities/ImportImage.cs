/*
 * Imports image records and links some of them to EcuFile records. PreImportActions looks up
 * EcuFile records whose base file name equals a background image's name. On a hit it retypes the
 * image to Wiring or EcuDoors and keeps the hits in _ecuMatchList. PostImportActions then adds
 * those EcuFile ids as parents of the stored image. The match list is instance state shared
 * between the two calls, so they must run in that order for one item at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportImage : ImportItemDto
    {
        #region Constructors

        public ImportImage(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        { }


        #endregion

        #region Variables

        /// <summary>
        /// Description value, compared ignoring case, that marks a matched background image as
        /// Wiring rather than EcuDoors.
        /// </summary>
        private const string SuffixForEcuWiring = "C";
        /// <summary>
        /// EcuFile matches from the last PreImportActions call, or null when that image was not a
        /// background image.
        /// </summary>
        private List<object> _ecuMatchList;

        #endregion

        #region Methods

        protected override ItemDto CreateDefaultItem()
        {
            return new ImageDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Image;
        }

        protected override bool CheckItemType(ItemDto item)
        {
            return (item is ImageDto);
        }

        /// <summary>
        /// A stored image matches when IsDefault and ImageType agree and the file names are equal.
        /// For EcuDoors, Wiring and Ecu images, the names may instead match by base name ignoring
        /// case and extension, e.g. "Door1.png" and "DOOR1.jpg".
        /// </summary>
        protected override Object GetPredicateForExisted(ItemDto item)
        {
            ImageDto importedItem = item as ImageDto;
            return new Func<ImageDto, bool>(
                delegate(ImageDto t)
                    {
                        return t.IsDefault == importedItem.IsDefault && t.ImageType == importedItem.ImageType &&
                               (t.FdFileName == importedItem.FdFileName ||
                                (((importedItem.ImageType == ImageUseTypes.EcuDoors)
                                  || (importedItem.ImageType == ImageUseTypes.Wiring)
                                  || (importedItem.ImageType == ImageUseTypes.Ecu))
                                 && (Path.GetFileNameWithoutExtension(t.FdFileName).Equals(Path.GetFileNameWithoutExtension(importedItem.FdFileName),StringComparison.InvariantCultureIgnoreCase))));
                    }
                );
        }

        protected override bool ItemIsNewer(ItemDto newItem, ItemDto existedItem)
        {
            ImageDto newImg = newItem as ImageDto;
            ImageDto existImg = existedItem as ImageDto;
            // Strict comparison: an image with the same creation date as the stored one is not
            // treated as newer.
            return (newImg.FdDateCreated > existImg.FdDateCreated);
        }

        protected override bool PreImportActions(ItemDto item)
        {
            ImageDto image = (ImageDto)item;
            // Only background images are checked against engine unit files, and the match list is
            // cleared for the rest.
            _ecuMatchList = null;
            if (image.ImageType != ImageUseTypes.Background)
                return true;
            Func<EcuFileDto, bool> ecuPredicate =
                ecu =>
                string.Equals(ecu.EcuFileNameWoutExtension, image.Name, StringComparison.OrdinalIgnoreCase);
            // Example: a background image named "abc" matches an EcuFile whose
            // EcuFileNameWoutExtension is "ABC".
            _ecuMatchList = Client.Select(CoreObjectType.EcuFile, ecuPredicate);
            if ((_ecuMatchList != null)&&(_ecuMatchList.Count>0))
            {
                // With Description "c" or "C" the image becomes Wiring; any other description,
                // including null, makes it EcuDoors.
                image.ImageType = string.Equals(image.Description, SuffixForEcuWiring, StringComparison.OrdinalIgnoreCase) ? ImageUseTypes.Wiring : ImageUseTypes.EcuDoors;
            }
            return true;
        }

        protected override bool PostImportActions(ItemDto item)
        {
            ImageDto image = (ImageDto)item;
            // Nothing is linked unless the image became EcuDoors or Wiring through a match; images
            // given those types directly in the XML leave the list null and pass through.
            if (((image.ImageType != ImageUseTypes.EcuDoors) && (image.ImageType != ImageUseTypes.Wiring)) ||
                (_ecuMatchList == null) || (_ecuMatchList.Count == 0))
                return true;
            SerializableDictionary<CoreObjectType, List<Guid>> parents =
                new SerializableDictionary<CoreObjectType, List<Guid>>
                    {{CoreObjectType.EcuFile, new List<Guid>()}};
            foreach (EcuFileDto x in _ecuMatchList.Cast<EcuFileDto>())
            {
                parents[CoreObjectType.EcuFile].Add(x.Id);
            }
            // The step succeeds or fails as AddParents reports.
            return Client.AddParents(GetItemType(), image.Id, parents);
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            ImageDto item = (ImageDto) inputItem;

            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.Name = x), value);
            }
            else if (name.Equals("FdFileName", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.FdFileName = x), value);
            }
            else if (name.Equals("Description", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.Description = x), value);
            }
            else if (name.Equals("ImageType", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetEnum((ImageUseTypes x) => item.ImageType = x, value);
            }
            else if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((DateTime x) => item.FdDateCreated = x, value);
            }
        }

        #endregion
    }
}
