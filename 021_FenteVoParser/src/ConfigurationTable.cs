using FenteVo.Controller.Common;

namespace FenteVo.Parser
{
    /// <summary>
    /// Numbers of the communication objects whose data the parser splits by the configuration table:
    /// value data (with the states after it) and parameter data, as <see cref="CommunicationObject"/> numbers them.
    /// </summary>
    public enum ConfigurationTable
    {
        /// <summary><see cref="CommunicationObject.ValueDataCategoryOT"/></summary>
        Groups = 24480,
        /// <summary><see cref="CommunicationObject.ValueStatesAndDataAll"/></summary>
        ValuesData = 24529,
        /// <summary><see cref="CommunicationObject.ValueStatesAndDataCategoryIII"/></summary>
        DisplayedControlValues = 24530,
        /// <summary><see cref="CommunicationObject.ValueStatesAndDataCategoryII"/></summary>
        DisplayedAlarms = 24531,
        /// <summary><see cref="CommunicationObject.ValueStatesAndDataCategoryI"/></summary>
        DisplayedValues = 24532,
        /// <summary><see cref="CommunicationObject.ParametersR"/></summary>
        ParametersR = 24543,
        /// <summary><see cref="CommunicationObject.ParametersP"/></summary>
        ParametersP = 24544,
        /// <summary><see cref="CommunicationObject.ParametersAll"/></summary>
        ParametersT = 24559
    }
}
