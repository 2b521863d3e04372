using System;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Finds a communication object description by its index (or number) in the loaded configuration;
    /// null when there is none.
    /// </summary>
    public delegate IComObjectDescription GetRealComObjectDelegate(int index);

    /// <summary>
    /// Gives the settings of the terminal that shows the names (selected language).
    /// </summary>
    public delegate TerminalSettings GetTerminalSettingsDelegate();

    /// <summary>
    /// Evaluates one logical state of a visibility table; null when it cannot be evaluated yet.
    /// </summary>
    public delegate bool? VisibilityEvaluationDelegate(LogicalStateDescription state);

    /// <summary>
    /// The lookups that descriptions use to reach other descriptions after the whole table is
    /// loaded, so that a reference can be stored as an index while loading.
    /// </summary>
    public class ConfigurationTableDelegates
    {
        public GetRealComObjectDelegate FindParameterByIndexDelegate { get; set; }
        public GetRealComObjectDelegate FindValueByIndexDelegate { get; set; }
        public GetRealComObjectDelegate FindValueByComObjNumberDelegate { get; set; }
        public GetTerminalSettingsDelegate GetTerminalSettingsDelegate { get; set; }
        public VisibilityEvaluationDelegate VisibilityEvaluationDelegate { get; set; }

        public GetRealComObjectDelegate GetFindComObjectByIndexDelegate(CommunicationObjectType objectType)
        {
            switch (objectType)
            {
                case CommunicationObjectType.Value:
                    return FindValueByIndexDelegate;
                case CommunicationObjectType.Setpoint:
                    return FindParameterByIndexDelegate;
                default:
                    throw new ArgumentOutOfRangeException(nameof(objectType), objectType, null);
            }
        }
    }

    /// <summary>
    /// Settings of the terminal that presents the configuration.
    /// </summary>
    public class TerminalSettings
    {
        /// <summary>
        /// Index of the language the names are shown in (order of the table's languages).
        /// </summary>
        public int SelectedLanguage { get; set; }
    }
}
