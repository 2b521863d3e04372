/*
 * Maps an AST archive import record onto an AstArchiveDto. CreateDefaultItem supplies the empty
 * DTO, GetItemType tags it as CoreObjectType.AstArchive, and SetValue fills five fields by
 * case-insensitive name, with no nested element handling.
 */
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.PSClient;
using System;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
	class ImportAstArchive : ImportItemDto
	{
		public ImportAstArchive(PsClient client, XmlFileConsts.TransformIds transform)
			: base(client, transform)
		{
		}

		protected override ItemDto CreateDefaultItem()
		{
			return new AstArchiveDto();
		}

		internal override CoreObjectType GetItemType()
		{
			return CoreObjectType.AstArchive;
		}

		protected override void SetValue(ItemDto inputItem, string name, string value)
		{
			var item = inputItem as AstArchiveDto;

			// This SetValue has no fallback to the inherited one, so a name other than the five
			// below leaves the item unchanged.
			if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.Name = x, value);
			}
			else if (name.Equals("Archives", StringComparison.InvariantCultureIgnoreCase))
			{
				// Archives is a list field; SetList gets the raw text together with a getter for
				// the current list rather than a plain setter alone.
				Validation.SetList(x => item.Archives = x, value, () => item.Archives);
			}
			else if (name.Equals("AstVersion", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.AstVersion = x, value);
			}
			else if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.FdDateCreated = x, value);
			}
			else if (name.Equals("FdDateModified", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.FdDateModified = x, value);
			}
		}
	}
}
