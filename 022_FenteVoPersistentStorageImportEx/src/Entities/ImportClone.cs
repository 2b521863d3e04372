/*
 * Reads a clone record from the import XML into a CloneDto. CreateDefaultItem supplies the empty
 * DTO and GetItemType tags it as CoreObjectType.Clone. SetValue fills top-level fields and
 * forwards unknown names to the inherited SetValue. LoadInnerType turns each Displays element into
 * one CloneDisplay appended to the DTO's Displays list, so one clone can carry several displays.
 */
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.PSClient;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
	class ImportClone : DataControllerId
	{
		public ImportClone(PsClient client, XmlFileConsts.TransformIds transform)
			: base(client, transform)
		{
		}

		protected override ItemDto CreateDefaultItem()
		{
			return new CloneDto();
		}

		internal override CoreObjectType GetItemType()
		{
			return CoreObjectType.Clone;
		}

		/// <summary>
		/// Only nested elements of type Displays are handled; other types are ignored without
		/// error.
		/// </summary>
		protected override void LoadInnerType(ItemDto inputItem, XmlNode node, string type)
		{
			if (type.Equals("Displays", StringComparison.InvariantCultureIgnoreCase))
			{
				LoadCloneDisplay(inputItem, node);
			}
		}

		/// <summary>
		/// Each call handles exactly one Displays node and creates exactly one CloneDisplay from
		/// its parameter children.
		/// </summary>
		private void LoadCloneDisplay(ItemDto inputItem, XmlNode inputNode)
		{
			CloneDto item = inputItem as CloneDto;

			// The list is created lazily, so a clone with no Displays nodes keeps whatever
			// Displays value the new DTO started with.
			if (item.Displays == null)
				item.Displays = new List<CloneDisplay>();

			CloneDisplay clDisplay = new CloneDisplay();

			foreach (XmlNode node in inputNode.ChildNodes)
			{
				// A child counts only if it is a parameter element whose value attribute passes
				// AttributeIsOk; anything else is skipped and the display field keeps its default.
				if (!XmlFileConsts.CheckNodeAndName(node, XmlFileConsts.TagParameter) || !XmlFileConsts.AttributeIsOk(node.Attributes[XmlFileConsts.AttValue]))
					continue;
				string name = node.Attributes[XmlFileConsts.AttName].Value;
				string value = node.Attributes[XmlFileConsts.AttValue].Value;

				// Matching ignores case; a parameter named e.g. "fontcodepage" still sets
				// FontCodePage, while unknown names are dropped.
				if (name.Equals("Address", StringComparison.InvariantCultureIgnoreCase))
				{
					Validation.SetValue(x => clDisplay.Address = x, value);
				}
				else if (name.Equals("FwFileName", StringComparison.InvariantCultureIgnoreCase))
				{
					Validation.SetValue(x => clDisplay.FwFileName = x, value);
				}
				else if (name.Equals("FirmwareVersion", StringComparison.InvariantCultureIgnoreCase))
				{
					Validation.SetValue(x => clDisplay.FirmwareVersion = x, value);
				}
				else if (name.Equals("FontFileName", StringComparison.InvariantCultureIgnoreCase))
				{
					Validation.SetValue(x => clDisplay.FontFileName = x, value);
				}
				else if (name.Equals("FontCodePage", StringComparison.InvariantCultureIgnoreCase))
				{
					Validation.SetValue(x => clDisplay.FontCodePage = x, value);
				}
				else if (name.Equals("FontVersion", StringComparison.InvariantCultureIgnoreCase))
				{
					Validation.SetValue(x => clDisplay.FontVersion = x, value);
				}
				else if (name.Equals("DisplayType", StringComparison.InvariantCultureIgnoreCase))
				{
					Validation.SetValue(x => clDisplay.DisplayType = x, value);
				}
			}

			// Whether an equal display already in the list blocks this add depends on how
			// CloneDisplay defines Equals, since List.Contains uses it.
			if (!item.Displays.Contains(clDisplay))
				item.Displays.Add(clDisplay);
		}

		protected override void SetValue(ItemDto inputItem, string name, string value)
		{
			var item = inputItem as CloneDto;
			// Names are compared case-insensitively; five clone fields are handled here.
			if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.Name = x, value);
			}
			else if (name.Equals("Description", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.Description = x, value);
			}
			else if (name.Equals("ArchiveName", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.ArchiveName = x, value);
			}
			else if (name.Equals("HasFwModule", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.HasFwModule = x, value);
			}
			else if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.FdDateCreated = x, value);
			}
			else
			{
				// Any name not listed above goes to the inherited SetValue.
				base.SetValue(item, name, value);
			}
		}
	}
}
