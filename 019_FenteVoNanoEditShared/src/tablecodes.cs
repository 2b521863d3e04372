using System.Collections.Generic;
using System.Xml;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// List of tables codes. For instance used for subtables list
    /// </summary>
    public class TableCodes : List<TableCode>
    {
        public enum TablesOperator {Or, And}
        /// <summary>
        /// Loads data from xml file
        /// </summary>
        /// <param name="tablesNode">Root povolenych tabulek</param>
        public void LoadFromXml(XmlNode tablesNode)
        {
            // A missing or unknown operator attribute falls back to Or, so a bare tables element
            // still loads.
            try
            {
                Operator = (TablesOperator) TablesOperator.Parse(typeof (TablesOperator), tablesNode.Attributes["operator"].Value);
            }
            catch
            {
                Operator = TablesOperator.Or;
            }

            // Every child is added, one entry each, so comments or unknown codes keep their place
            // in the list as TableCode.Unknown.
            XmlNode node = tablesNode.FirstChild;
            while (node != null)
            {
                TableCode tableCode;
                try
                {
                    // A node with no code attribute throws here and becomes Invalid rather than
                    // stopping the load.
                    tableCode = (TableCode)TableCode.Parse(typeof(TableCode), node.Attributes["code"].Value);
                }
                catch                
                {
                    tableCode = TableCode.Unknown;
                }
                this.Add(tableCode);
                node = node.NextSibling;
            }
        }

        /// <summary>
        /// Operator which will be used for subtables link. 
        /// </summary>
        public TablesOperator Operator { get; set; }
    }
}
