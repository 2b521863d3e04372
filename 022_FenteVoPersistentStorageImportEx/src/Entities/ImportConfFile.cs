/*
 * Imports configuration-file records as ConfFileDto items and decides how they relate to records
 * already stored. CheckItemType accepts only ConfFileDto instances. GetPredicateForExisted gives a
 * match function on four identifying fields, and ItemIsNewer compares data versions so a matched
 * record can be judged newer or not. SetValue fills eight fields by case-insensitive name.
 */
using FenteVo.PersistentStorageModules.Dto;
using System;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.PSClient;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    class ImportConfFile : ImportItemDto
	{
		public ImportConfFile(PsClient client, XmlFileConsts.TransformIds transform)
			: base(client, transform)
		{
		}

		protected override ItemDto CreateDefaultItem()
		{
			return new ConfFileDto();
		}

		internal override CoreObjectType GetItemType()
		{
		    return CoreObjectType.ConfFile;
		}

		protected override bool CheckItemType(ItemDto item)
		{
			return item is ConfFileDto;
		}

		/// <summary>
		/// Returned as object, the predicate is a Func&lt;ConfFileDto, bool&gt;; a stored file
		/// counts as the same one only when group, key name, extension and language LCID are all
		/// equal, so the same key in two languages stays two records.
		/// </summary>
		protected override object GetPredicateForExisted(ItemDto item)
		{
			var importedItem = item as ConfFileDto;
			return new Func<ConfFileDto, bool>(t => t.GroupConfFiles == importedItem.GroupConfFiles &&
													t.KeyName == importedItem.KeyName &&
													t.DefaultExtension == importedItem.DefaultExtension &&
													t.FdLanguageLcid == importedItem.FdLanguageLcid);
		}

		/// <summary>
		/// Strictly greater only: new version 4 against existing 3 is newer, but 3 against 3 is
		/// not, so an equal version is not treated as an update.
		/// </summary>
		protected override bool ItemIsNewer(ItemDto newItem, ItemDto existedItem)
		{
			var newConfFile = newItem as ConfFileDto;
			var existConfFile = existedItem as ConfFileDto;
			return newConfFile.DtoFdDataVersion > existConfFile.DtoFdDataVersion;
		}

		/// <summary>
		/// There is no fallback to the inherited SetValue, so names other than these eight are
		/// ignored.
		/// </summary>
		protected override void SetValue(ItemDto inputItem, string name, string value)
		{
			var item = inputItem as ConfFileDto;
			if (name.Equals("DefaultExtension", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.DefaultExtension = x, value);
			}
			else if (name.Equals("KeyName", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.KeyName = x, value);
			}
			else if (name.Equals("GroupConfFiles", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.GroupConfFiles = x, value);
			}
			else if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.FdDateCreated = x, value);
			}
			else if (name.Equals("FdDateModified", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.FdDateModified = x, value);
			}
			else if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.DtoFdDataVersion = x, value);
			}
			else if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.Name = x, value);
			}
			else if (name.Equals("FdLanguageLcid", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.FdLanguageLcid = x, value);
			}
		}
	}
}
