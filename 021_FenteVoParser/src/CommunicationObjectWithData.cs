using System;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;
using Decimal = FenteVo.Controller.DataTypes.Decimal;

namespace FenteVo.Parser
{
    /// <summary>
    /// Parameter or value together with communication data and with access
    /// to selected configuration table.
    /// </summary>
    public abstract class CommunicationObjectWithData
    {
        private readonly IConfigurationTerminal _configurationTable;

        /// <summary>
        /// Creates a new instance of the <see cref="CommunicationObjectWithData"/> class. 
        /// </summary>
        /// <param name="configurationTable">Configuration table that will be used for resolving names referenced from communication objects and languages.</param>
        /// <param name="description">Description of the communication object.</param>
        /// <param name="data">Current data of the communication object.</param>
        protected CommunicationObjectWithData(IConfigurationTerminal configurationTable, IComObjectDescription description, DataType data)
        {
            _configurationTable = configurationTable;
            Description         = description;
            Data                = data;
        }

        private int? NameIndex
        {
            get
            {
                // Returns null both when the description is not a name link and when no
                // configuration table was given, so DataAsName needs no separate table check.
                if (!Description.DataTypeIsNameIndex || _configurationTable == null)
                {
                    return null;
                }

                Decimal decData = Data as Decimal;
                if (decData == null)
                {
                    // A name link whose data is not Decimal is treated as a broken description
                    // rather than as "no name", so callers see the error instead of a silent null.
                    throw new InvalidOperationException(string.Format("As name index can be used only decimal data types not {0}", Data.TypeIdentifier));
                }

                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // neighbour (2.5 becomes 2, 3.5 becomes 4). It throws OverflowException outside
                // the int range. The result is used directly as an index into
                // CommonNamesDescription.
                return Convert.ToInt32(decData.ToDouble());
            }
        }

        /// <summary>
        /// Communication object current data.
        /// </summary>
        public DataType Data { get; }

        /// <summary>
        /// Communication object current data represented as title from names collection. If communication object isn't name link null will be returned.
        /// </summary>
        public IName DataAsName => NameIndex.HasValue ? _configurationTable.CommonNamesDescription[NameIndex.Value] : null;

        /// <summary>
        /// Description of communication object with basic properties.
        /// </summary>
        protected IComObjectDescription Description { get; }
    }
}
