/*
 * Reads an archive record from the import XML into an ArchiveDto. CreateDefaultItem supplies the
 * empty DTO and GetItemType reports it as CoreObjectType.Archive. SetValue fills the archive's
 * plain fields from name/value pairs. LoadInnerType fills nested data: each ArchiveConnectedModule
 * element becomes one module object in the DTO's ConnectedModules list. All names are matched
 * case-insensitively, and SetValue hands any name it does not know to the inherited SetValue.
 */
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Linq.Expressions;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.PSClient;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
	class ImportArchive : DataControllerId
	{
		public ImportArchive(PsClient client, XmlFileConsts.TransformIds transform)
			: base(client, transform)
		{
		}

		protected override ItemDto CreateDefaultItem()
		{
			return new ArchiveDto();
		}

		internal override CoreObjectType GetItemType()
		{
			return CoreObjectType.Archive;
		}

		/// <summary>
		/// Only the ArchiveConnectedModule element type is acted on; any other nested type string
		/// leaves the item unchanged.
		/// </summary>
		protected override void LoadInnerType(ItemDto inputItem, XmlNode node, string type)
		{
			if (type.Equals("ArchiveConnectedModule", StringComparison.InvariantCultureIgnoreCase))
			{
				LoadConnectedModule(inputItem, node);
			}
		}

		/// <summary>
		/// Builds a single module from the parameter children of one ArchiveConnectedModule node,
		/// so a file holding three such nodes produces three separate module objects.
		/// </summary>
		private void LoadConnectedModule(ItemDto inputItem, XmlNode inputNode)
		{
			// The cast yields null if the item is not an ArchiveDto, so this path relies on
			// CreateDefaultItem having produced the item.
			ArchiveDto item = inputItem as ArchiveDto;

			// A freshly created ArchiveDto can have a null list; creating it here lets the first
			// module be added without a separate setup step.
			if (item.ConnectedModules == null)
				item.ConnectedModules = new List<ArchiveConnectedModule>();

			ArchiveConnectedModule arch = new ArchiveConnectedModule();

			foreach (XmlNode node in inputNode.ChildNodes)
			{
				// Children that are not parameter elements, or whose value attribute fails
				// AttributeIsOk, are skipped, and the module field they would have set keeps its
				// default.
				if (!XmlFileConsts.CheckNodeAndName(node, XmlFileConsts.TagParameter) ||
					!XmlFileConsts.AttributeIsOk(node.Attributes[XmlFileConsts.AttValue]))
					continue;

				string name = node.Attributes[XmlFileConsts.AttName].Value;
				string value = node.Attributes[XmlFileConsts.AttValue].Value;

				// Comparison ignores case, so "index" and "INDEX" both set Index; parameter names
				// matching none of the five branches are silently ignored.
				if (name.Equals("Index", StringComparison.InvariantCultureIgnoreCase))
				{
					Validation.SetValue(x => arch.Index = x, value);
				}
				else if (name.Equals("Type", StringComparison.InvariantCultureIgnoreCase))
				{
					Validation.SetValue(x => arch.Type = x, value);
				}
				else if (name.Equals("SwVersion", StringComparison.InvariantCultureIgnoreCase))
				{
					Validation.SetValue(x => arch.SwVersion = x, value);
				}
				else if (name.Equals("HwVersion", StringComparison.InvariantCultureIgnoreCase))
				{
					Validation.SetValue(x => arch.HwVersion = x, value);
				}
				else if (name.Equals("Address", StringComparison.InvariantCultureIgnoreCase))
				{
					Validation.SetValue(x => arch.Address = x, value);
				}
			}

			// Contains uses the element type's equality, so whether a module equal to one already
			// in the list is dropped depends on how ArchiveConnectedModule defines Equals.
			if (!item.ConnectedModules.Contains(arch))
				item.ConnectedModules.Add(arch);
		}

		protected override void SetValue(ItemDto inputItem, string name, string value)
		{
			var item = inputItem as ArchiveDto;

			// Each known name writes one DTO field; the order of the branches does not matter
			// because every name is distinct.
			if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.Name = x, value);
			}
			else if (name.Equals("BuildType", StringComparison.InvariantCultureIgnoreCase))
			{
				// BuildType is not stored as text but parsed into the BuildTypes enum through
				// SetEnum.
				Validation.SetEnum<BuildTypes>(x => item.BuildType = x, value);
			}
			else if (name.Equals("SerialNumber", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.SerialNumber = x, value);
			}
			else if (name.Equals("IdString", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.IdString = x, value);
			}
			else if (name.Equals("HwVersionIdChipVersion", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.HwVersionIdChipVersion = x, value);
			}
			else if (name.Equals("HwNameIdChip", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.HwNameIdChip = x, value);
			}
			else if (name.Equals("AppCreated", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.AppCreated = x, value);
			}
			else if (name.Equals("AppModified", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.AppModified = x, value);
			}
			else if (name.Equals("HwSerialNumberIdChip", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.HwSerialNumberIdChip = x, value);
			}
			else if (name.Equals("HwProperties", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.HwProperties = x, value);
			}
			else if (name.Equals("HwFeatures", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.HwFeatures = x, value);
			}
			else if (name.Equals("ConfigurationFormat", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.ConfigurationFormat = x, value);
			}
			else if (name.Equals("ConfigurationTerminalFormat", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.ConfigurationTerminalFormat = x, value);
			}
			else if (name.Equals("PasswordDecode", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.PasswordDecode = x, value);
			}
			else if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.FdDateCreated = x, value);
			}
			else if (name.Equals("FdDateModified", StringComparison.InvariantCultureIgnoreCase))
			{
				Validation.SetValue(x => item.FdDateModified = x, value);
			}
			else
			{
				// Names not matched above fall through to the inherited SetValue, so fields common
				// to the base type are still filled.
				base.SetValue(item, name, value);
			}
		}
	}
}
