namespace FenteVo.Communication.Core.Contexts
{
    /// <summary>
    /// Types of callbacks supported by connection.
    /// </summary>
    public enum CallbackType
    {
        ProgressChanged,             
        ConnectionStateChanged,      
        HistoryChanged,
        AlarmListChanged,            
        TerminalLocked,              
        TerminalUnlocked,            
        ControllerSealed,            
        ControllerUnsealed,          
        ExtendedModulesChanged,
        CommandingLocked,            
        CommandingUnlocked,          
        ModeChangeLocked,            
        ModeChangeUnlocked,          
        AlarmActivated,              
        AlarmDeactivated,            
        HornActivated,               
        HornDeactivated,             
        WrongConfigurationDetected,  
        WrongConfigurationVersionDetected,
        ConfigurationChanged,
        DiagnosticCodesChanged,      
        UsbDevicesChanged,
        VisibilityChanged,
        CanAllowProgrammingContinue, 
        InitializationFailed,        
        ControllerDataParsingFailed, 
        ForcedParametersChanged,
        CanStopConnection,           
        UserAccessChanged,           
        ValuesOrParametersChanged,
        ValuesOrParametersOrTheirDependenciesChanged,
        LEDsChanged,
        StatisticValuesChanged,
        InitStateChanged,
        Initializing,
        Initialized,
        ConnectionMustBeClosed,
        HistoryLoadingCompleted,
        BreakersChanged
    }
}
