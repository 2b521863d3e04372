/*
 * Wraps a parameter description and its data in the shared data-carrying communication object, and
 * exposes the description under its parameter-specific type.
 */
using FenteVo;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;

namespace FenteVo.Parser
{
    public class Parameter : CommunicationObjectWithData
    {
        /// <summary>
        /// Hides the base property by casting base.Description back to the parameter type that the
        /// constructor received.
        /// </summary>
        public new IParameterDescription Description
        {
            get
            {
                return (IParameterDescription)base.Description;
            }
        }

        public Parameter(IConfigurationTerminal configurationTable, IParameterDescription description, DataType data)
            : base(configurationTable, description, data)
        {

        }
    }
}
