/*
 * Root object of one controller configuration that owns every section and forwards loading and
 * saving to each of them. The constructor creates all sections up front and passes this object as
 * their parent, so sections reach each other through it. Binary loading restarts the stream at
 * position 0 and reads the two headers before the other sections, which all receive the terminal
 * header. XML loading looks up each section by element name, while saving writes them in a fixed
 * order under a Cfg element.
 */
using System;
using System.IO;
using System.Xml;
using FenteVo.ExternalUserTexts;

namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// Represent InteliNano configuration
    /// </summary>
    public class InteliNanoCfg
    {
        /// <summary>
        /// Owning archive, used to report changes and to supply user texts.
        /// </summary>
        private InteliNanoArchive parent;
        private CfgHeader header;
        private CfgTerminalHeader terminalHeader;
        private CfgValues values;
        private CfgParameters parameters;
        private CfgDimensions dimensions;
        private CfgGroupsValues valuesGroups;
        private CfgGroupsParameters parametersGroups;
        private CfgConfigFeatures configFeatures;
        private ShowMask showMask;
        private CfgSubTables subTabs;
        private CfgFixedCurves fixedCurves;


        public InteliNanoCfg(InteliNanoArchive Parent)
        {
            parent = Parent;
            header = new CfgHeader();
            terminalHeader = new CfgTerminalHeader();
            values = new CfgValues(this);
            parameters = new CfgParameters(this);
            dimensions = new CfgDimensions(this);
            valuesGroups = new CfgGroupsValues(this);
            parametersGroups = new CfgGroupsParameters(this);
            configFeatures = new CfgConfigFeatures(this);
            showMask = new ShowMask(this);
            subTabs = new CfgSubTables(this);
            fixedCurves = new CfgFixedCurves(this);
        }

        /// <summary>
        /// Forwards change notification to the owning archive.
        /// </summary>
        public void Change()
        {
            Archive.Change();
        }

        /// <summary>
        /// The order matters: the terminal header must be read before the sections that receive it.
        /// For sub-tables, only their header is read here.
        /// </summary>
        public void ReadFromStream(MemoryStream CfgStream) 
        {
            CfgStream.Position = 0;

            Header.ReadFromStream(CfgStream);
            terminalHeader.ReadFromStream(CfgStream);

            Dimensions.ReadFromStream(CfgStream, terminalHeader);
            Values.ReadFromStream(CfgStream, terminalHeader);
            Parameters.ReadFromStream(CfgStream, terminalHeader);
            ValuesGroups.ReadFromStream(CfgStream, terminalHeader);
            ParametersGroups.ReadFromStream(CfgStream, terminalHeader);
            ConfigFeatures.ReadFromStream(CfgStream, terminalHeader);
            ShowMask.ReadFromStream(CfgStream, terminalHeader);
            SubTables.ReadHeaderFromStream(CfgStream, terminalHeader);
            FixedCurves.ReadFromStream(CfgStream, terminalHeader);
        }

        
        /// <summary>
        /// Each section is found with SelectSingleNode by name, so the order of elements in the
        /// file does not matter. A missing element passes null to that section's reader.
        /// </summary>
        public void ReadFromXml(XmlNode configurationNode)
        {
            XmlNode item = configurationNode.SelectSingleNode("Header"); // Cfg header
            Header.ReadFromXml(item);


            item = configurationNode.SelectSingleNode("TerminalHeader");
            terminalHeader.ReadFromXml(item);

            item = configurationNode.SelectSingleNode("Dimensions");
            Dimensions.ReadFromXml(item);

            item = configurationNode.SelectSingleNode("Values");
            Values.ReadFromXml(item);

            item = configurationNode.SelectSingleNode("Parameters");
            Parameters.ReadFromXml(item);

            item = configurationNode.SelectSingleNode("ValuesGroups");
            ValuesGroups.ReadFromXml(item);

            item = configurationNode.SelectSingleNode("ParametersGroups");
            ParametersGroups.ReadFromXml(item);

            item = configurationNode.SelectSingleNode("ConfigFeatures");
            ConfigFeatures.ReadFromXml(item);

            item = configurationNode.SelectSingleNode("ShowMask");
            ShowMask.ReadFromXml(item);

            item = configurationNode.SelectSingleNode("SubTables");
            SubTables.ReadFromXml(item);
            
            item = configurationNode.SelectSingleNode("FixedCurves");
            FixedCurves.ReadFromXml(item);

        }

        /// <summary>
        /// FixedCurves is written before SubTables; reading does not depend on this order, since it
        /// locates elements by name.
        /// </summary>
        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Cfg");


            Header.SaveToXml(writer);
            terminalHeader.SaveToXml(writer);
            Dimensions.SaveToXml(writer);
            Values.SaveToXml(writer);
            Parameters.SaveToXml(writer);
            ValuesGroups.SaveToXml(writer);
            ParametersGroups.SaveToXml(writer);
            ConfigFeatures.SaveToXml(writer);
            ShowMask.SaveToXml(writer);
            FixedCurves.SaveToXml(writer);
            SubTables.SaveToXml(writer);
            writer.WriteEndElement();
        }


        public CfgHeader Header { get { return header; } }

        public CfgValues Values { get { return values; } }

        public CfgParameters Parameters { get { return parameters; } }

        public CfgDimensions Dimensions { get { return dimensions; } }

        public CfgGroupsValues ValuesGroups { get { return valuesGroups; } }

        public CfgGroupsParameters ParametersGroups { get { return parametersGroups; } }

        public InteliNanoArchive Archive { get { return parent; } }

        public CfgConfigFeatures ConfigFeatures { get { return configFeatures; } }

        public ShowMask ShowMask { get { return showMask; } }

        public CfgFixedCurves FixedCurves { get { return fixedCurves; } }

        public CfgSubTables SubTables { get { return subTabs; } }

        public UserTextsXml UserTexts { get { return Archive.UserTexts; } }

        /// <summary>
        /// True only when the UnitsFormat parameter exists and holds 1; it is false when the
        /// parameter is absent.
        /// </summary>
        public bool AlternativeDimension
        {
            get
            {
                CfgParameter p = Parameters.Find(CommunicationObject.UnitsFormat);
                return p != null && p.DataAsInt == 1;
            }
        }

        /// <summary>
        /// Creator and state count are taken directly from the terminal header loaded with the
        /// configuration.
        /// </summary>
        public UInt16 CfgCreator { get { return terminalHeader.CfgCreator; } }
        public UInt16 StatesCount { get { return terminalHeader.StatesLength; } }
        public string EcuListName { get; set; }
        /// <summary>
        /// Maximal version of binary configuration supported by current configuration class
        /// </summary>
        public virtual int MaximalSupportedVersion { get;} 
    }
}
