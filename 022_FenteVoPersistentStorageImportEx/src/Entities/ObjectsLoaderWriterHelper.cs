/*
 * Converts resolutions and controller mapping tables between XML and the InnerType lists used for
 * export. LoadResolution reads Width and High from Parameter child nodes.
 * AddBaseResolutionToInnerTypes writes those same two parameter names, so an exported resolution
 * can be read back. ExportMappingTable emits one ControllerMappingTable inner type per GUID pair.
 */
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal static class ObjectsLoaderWriterHelper
    {
        /// <summary>
        /// The "D" format writes 32 hex digits in 8-4-4-4-12 groups joined by hyphens, without
        /// braces, which Guid.TryParse in Validation accepts.
        /// </summary>
        public const string GuidFormatAsNumberWithDash = "D";

        public static Resolution LoadResolution(XmlNode inputNode)
        {
            // Starts at 0 x 0, so any dimension that is missing or fails uint parsing, such as
            // "-1", stays zero. A later Parameter with the same name overwrites an earlier one.
            Resolution returnResolution = new Resolution(0, 0);
            foreach (XmlNode node in inputNode.ChildNodes)
            {
                // Child nodes other than accepted Parameter nodes are skipped, and so are
                // parameter names other than Width and High.
                if (XmlFileConsts.CheckNodeAndName(node, "Parameter") == true && XmlFileConsts.AttributeIsOk(node.Attributes["value"]) == true)
                {
                    string name = node.Attributes["name"].Value;
                    string value = node.Attributes["value"].Value;
                    if (name.Equals("Width", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetValue(delegate (uint x)
                        {
                            returnResolution.Width = x;
                        }, value);
                    }
                    else if (name.Equals("High", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetValue(delegate (uint x)
                        {
                            returnResolution.High = x;
                        }, value);
                    }
                }
            }
            return returnResolution;
        }

        public static void AddBaseResolutionToInnerTypes(Resolution baseResolution, List<InnerType> entityInnerTypes, string innerTypeName = "BaseResolution")
        {
            if (baseResolution != null)
            {
                InnerType baseResInnerType = new InnerType(innerTypeName);
                baseResInnerType.AddParameter("Width", baseResolution.Width.ToString(CultureInfo.InvariantCulture));
                baseResInnerType.AddParameter("High", baseResolution.High.ToString(CultureInfo.InvariantCulture));
                // The Count check keeps an inner type that ended up with no parameters out of the
                // list.
                if (baseResInnerType.Parameters.Count > 0)
                {
                    entityInnerTypes.Add(baseResInnerType);
                }
            }
        }

        public static void ExportMappingTable(List<Tuple<Guid, Guid>> mappingTable, List<InnerType> entityInnerTypes)
        {
            if (mappingTable == null || mappingTable.Count == 0)
            {
                return;
            }

            // Pairs are written in list order and duplicates are not merged, so two identical
            // tuples yield two identical ControllerMappingTable entries.
            foreach (Tuple<Guid, Guid> item in mappingTable)
            {
                InnerType baseControllerMappingTable = new InnerType("ControllerMappingTable");
                baseControllerMappingTable.AddParameter("OriginId", item.Item1.ToString(GuidFormatAsNumberWithDash, CultureInfo.InvariantCulture));
                baseControllerMappingTable.AddParameter("MappedId", item.Item2.ToString(GuidFormatAsNumberWithDash, CultureInfo.InvariantCulture));
                if (baseControllerMappingTable.Parameters.Count > 0)
                {
                    entityInnerTypes.Add(baseControllerMappingTable);
                }
            }
        }
    }
}
