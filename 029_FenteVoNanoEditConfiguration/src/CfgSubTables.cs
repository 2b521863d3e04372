using FenteVo.Cooperation;
using FenteVo.NanoEdit.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// Conatins all sub tables indentifiers in configuration
    /// </summary>
    public class CfgSubTables : List<CfgSubTableHeader>
    {

        private InteliNanoCfg parent;
        private List<ICfgSubTable> subTables;

        /// <summary>
        /// Registers one handler per known table code. Table() returns the first handler whose code
        /// matches, so each code should be registered only once. Inputs and InputsExt are separate
        /// handlers, and the Inputs property chooses between them.
        /// </summary>
        public CfgSubTables(InteliNanoCfg Parent)
        {
            parent = Parent;
            subTables = new List<ICfgSubTable>();
            subTables.Add(new CfgUserCurves(this));
            subTables.Add(new CfgOutputs(this));
            subTables.Add(new CfgInputs(this));
            subTables.Add(new CfgInputsExt(this));
            subTables.Add(new CfgIntroText(this));
            subTables.Add(new CfgSupportedIcons(this));
            subTables.Add(new CfgIconsDefinition(this));
            subTables.Add(new CfgLogicalInputs(this));
            subTables.Add(new CfgLogicalOutputs(this));
            subTables.Add(new CfgHistoryIcons(this));
            subTables.Add(new CfgContollerNamesInputs(this));
            subTables.Add(new CfgContollerNamesOutputs(this));
            subTables.Add(new CfgJ1939Ecu(this));
            subTables.Add(new CfgJ1939Frames(this));
            subTables.Add(new CfgJ1939Values(this));
            subTables.Add(new CfgUserDimensions(this));
        }
        
        /// <summary>
        /// Read header from binary configuration file
        /// </summary>
        /// <param name="cfgStream"></param>
        /// <param name="terminalHeader"></param>
        public void ReadHeaderFromStream(MemoryStream cfgStream, CfgTerminalHeader terminalHeader)
        {
            // Headers form one block starting at SubTabsOffset. Each header read moves the stream
            // forward, so the loop depends on reading them in sequence with no seeks in between.
            cfgStream.Position = terminalHeader.SubTabsOffset;
            for (int i = 0; i < terminalHeader.SubTabsCount; i++)
            {
                // Headers are appended in file order. Count is the number of headers in the file,
                // not the number of registered handlers.
                CfgSubTableHeader subTabHeader = new CfgSubTableHeader(this);
                subTabHeader.ReadHeaderFromStream(cfgStream);
                Add(subTabHeader);
            }
        }

        /// <summary>
        /// Read all subtables header and content from XML file.
        /// </summary>
        /// <param name="Node">XmlNode of sub tables defning node</param>
        public virtual void ReadFromXml(XmlNode node)
        {
            // Read first sub table defining node:
            node = node.FirstChild;

            // Read all sub tables defining nodes:
            while (node != null)
            {
                // Read sub table header
                CfgSubTableHeader subTableHeader = new CfgSubTableHeader(this);
                // The header is added even when no handler exists. Unknown or too-new tables still
                // count toward Count, so AllTablesSupported() then returns false.
                subTableHeader.ReadFromXml(node);
                Add(subTableHeader);

                // Read sub table data
                ICfgSubTable subTable = Table(subTableHeader.Code);
                // Table() returns null for an unregistered code or for a version above the
                // handler's maximum, and that table's content is skipped.
                if (subTable != null)
                {
                    subTable.ReadFromXml(node);
                }

                node = node.NextSibling;
            }
        }

        /// <summary>
        /// Saves headers and data to XML
        /// </summary>
        /// <param name="Writer"></param>
        public void SaveToXml(XmlWriter writer)
        {

            // Only tables with a usable handler are written here, so headers of unsupported tables
            // do not appear in the XML output.
            writer.WriteStartElement("SubTables");

            // Save sub tables:
            for (int i = 0; i < Count; i++)
            {
                // Output follows header order from the file, not handler registration order.
                ICfgSubTable subTable = Table(this[i].Code);
                if (subTable != null)
                {
                    subTable.SaveToXml(writer);
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns sub table object by code
        /// </summary>
        /// <param name="Code"></param>
        /// <returns></returns>
        public ICfgSubTable Table(TableCode code)
        {
            for (int i = 0; i < subTables.Count; i++)
            {
                ICfgSubTable table = subTables[i];
                // A null Header means the table is not present in this configuration. The version
                // check keeps a handler from parsing a newer layout it does not know.
                if (table.TabCode == code && table.Header != null
                    && table.Header.Version <= table.MaximalSupportedVersion)
                {
                    return subTables[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true when table with Tabcode is supported (set by Set File)
        /// </summary>
        /// <param name="TableCode"></param>
        /// <returns></returns>
        public bool Supported(TableCode tableCode)
        {
            // Supported means both present and within the handler's maximal version.
            return (Table(tableCode) != null);
        }


        /// <summary>
        /// Returns sub table header object by code
        /// </summary>
        /// <param name="TabCode"></param>
        /// <returns></returns>
        public CfgSubTableHeader SubTableHeader(TableCode tabCode)
        {
            // Returns the header even for tables that have no usable handler; returns null only
            // when the code is absent.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Code == tabCode)
                {
                    return this[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true when all sub tables are supported (set by Set File)
        /// or when sub tables does not exist in configuration (numbers matches)
        /// </summary>
        /// <returns></returns>
        public bool AllTablesSupported()
        {
            // With 5 headers of which 4 are handled, this gives 4 != 5, so false. With no headers
            // it gives 0 == 0, so true.
            return (SupportedSubTables().Count == Count);
        }

        /// <summary>
        /// Returns true when all sub tables of type are supported (set by Set File)
        /// or when sub tables does not exist in configuration (numbers matches)
        /// </summary>
        /// <returns></returns>
        public bool AllTablesSupported(CfgSubTableHeader.TableType tableType)
        {
            // supportedCount counts every header of the type; typeCount counts only those that
            // also have a usable handler.
            int supportedCount = 0;
            int typeCount = SubTablesByType(tableType).Count;
            foreach (CfgSubTableHeader subTableHeader in this)
            {
                if (subTableHeader.Type == tableType)
                {
                    supportedCount++;
                }
            }
            return (supportedCount == typeCount);
        }

        /// <summary>
        /// Returns list of subtables with tableType
        /// </summary>
        /// <param name="tableType"></param>
        /// <returns></returns>
        public List<ICfgSubTable> SubTablesByType(CfgSubTableHeader.TableType tableType)
        {
            List<ICfgSubTable> list = new List<ICfgSubTable>();
            foreach (CfgSubTableHeader subTableHeader in this)
            {
                if (subTableHeader.Type == tableType)
                {
                    // Headers without a usable handler are left out of the result.
                    ICfgSubTable subTable = Table(subTableHeader.Code);
                    if (subTable != null)
                    {
                        list.Add(subTable);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns list of supported subtables
        /// </summary>
        /// <returns></returns>
        public List<ICfgSubTable> SupportedSubTables()
        {
            List<ICfgSubTable> list = new List<ICfgSubTable>();
            foreach (CfgSubTableHeader subTableHeader in this)
            {
                // The list follows header order; unsupported tables are omitted.
                ICfgSubTable subTable = Table(subTableHeader.Code);
                if (subTable != null)
                {
                    list.Add(subTable);
                }
            }
            return list;
        }


        /// <summary>
        /// Tab Code 0
        /// User curves table
        /// </summary>
        public CfgUserCurves Curves
        {
            get
            {
                // All table properties return null when the table is absent or unsupported, so
                // callers must check.
                return (CfgUserCurves)Table(TableCode.UserCurves);
            }
        }

        /// <summary>
        /// Tab Code 11
        /// Resource List Output
        /// </summary>
        public CfgOutputs Outputs
        {
            get
            {
                return (CfgOutputs)Table(TableCode.Outputs);
            }
        }

        /// <summary>
        /// Tab Code 12
        /// Resource List Input
        /// </summary>
        public CfgInputs Inputs
        {
            get
            {
                // The extended input list takes precedence when present and supported, otherwise
                // the basic one is used. Both casts require the handler to be a CfgInputs, so
                // CfgInputsExt must derive from it.
                CfgInputs inputsTable = (CfgInputs)Table(TableCode.Inputs);
                CfgInputs inputsExtended = (CfgInputs)Table(TableCode.InputsExt); ;                
                return inputsExtended ?? inputsTable;
            }
        }

        /// <summary>
        /// Tab Code 13
        /// Intro screen text table
        /// </summary>
        public CfgIntroText IntroText
        {
            get
            {
                return (CfgIntroText)Table(TableCode.IntroText);
            }
        }

        /// <summary>
        /// Tab Code 14
        /// List of supported Icons
        /// </summary>
        public CfgSupportedIcons SupportedIcons
        {
            get
            {
                return (CfgSupportedIcons)Table(TableCode.SupportedIcons);
            }
        }

        /// <summary>
        /// Tab Code 15
        /// List of Icons in iCon telemetry
        /// </summary>
        public CfgIconsDefinition IconsDefinition
        {
            get
            {
                return (CfgIconsDefinition)Table(TableCode.IconsDefinition);
            }
        }

        /// <summary>
        /// Tab Code 16
        /// List of Logical  Inputs
        /// </summary>
        public CfgLogicalInputs LogicalInputs
        {
            get
            {
                return (CfgLogicalInputs)Table(TableCode.LogicalInputs);
            }
        }

        /// <summary>
        /// Tab Code 17
        /// List of Logical Outpus
        /// </summary>
        public CfgLogicalOutputs LogicalOutputs
        {
            get
            {
                return (CfgLogicalOutputs)Table(TableCode.LogicalOutputs);
            }
        }
        
        /// <summary>
        /// Tab code 18
        /// List for Event History Icons
        /// </summary>
        public CfgHistoryIcons HistoryIcons
        {
            get
            {
                return (CfgHistoryIcons)Table(TableCode.HistoryIcons);
            }
        }

        /// <summary>
        /// Tab Code 19
        /// </summary>
        public CfgContollerNamesInputs ControllerNamesInputs
        {
            get
            {
                return (CfgContollerNamesInputs)Table(TableCode.ControllerNamesInputs);
            }
        }

        /// <summary>
        /// Tab Code 20
        /// </summary>
        public CfgContollerNamesOutputs ControllerNamesOutputs
        {
            get
            {
                return (CfgContollerNamesOutputs)Table(TableCode.ControllerNamesOutpus);
            }
        }

        /// <summary>
        /// Tab code 21
        /// Configured ECU
        /// </summary>
        public CfgJ1939Ecu ConfiguredEcu
        {
            get
            {
                return (CfgJ1939Ecu)Table(TableCode.J1939Ecu);
            }
        }

        /// <summary>
        /// Tab code 22
        /// J1939 PGN frame description
        /// </summary>
        public CfgJ1939Frames J1939Frames
        {
            get
            {
                return (CfgJ1939Frames)Table(TableCode.J1939Frames);
            }
        }

        /// <summary>
        /// Tab code 23
        /// J1939 SPN values description
        /// </summary>
        public CfgJ1939Values J1939Values
        {
            get
            {
                return (CfgJ1939Values)Table(TableCode.J1939Values);
            }
        }

        /// <summary>
        /// Tab code 24
        /// User defined dimension tables
        /// </summary>
        public CfgUserDimensions UserDimensions
        {
            get
            {
                return (CfgUserDimensions)Table(TableCode.UserDimensions);
            }
        }

        public InteliNanoCfg Cfg
        {
            get
            {
                return parent;
            }
        }

    }
}
