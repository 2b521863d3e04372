/*
 * Mirrors Parameter for values: the base object holds the configuration, description and data.
 */
using FenteVo;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;

namespace FenteVo.Parser
{
    public class Value : CommunicationObjectWithData
    {
        /// <summary>
        /// Because this uses new, callers that hold the base type still get the base Description.
        /// </summary>
        public new IValueDescription Description
        {
            get
            {
                return (IValueDescription)base.Description;
            }
        }

        public Value(IConfigurationTerminal configurationTable, IValueDescription description, DataType data)
            : base(configurationTable, description, data)
        {

        }
    }
}
