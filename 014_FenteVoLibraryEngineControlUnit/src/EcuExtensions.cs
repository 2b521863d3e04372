namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// Values for ECU file extensions.
    /// </summary>
   public class EcuExtensions
    {
       /// <summary>
       /// ESL file extension.
       /// </summary>
       public const string Esl = ".esl";
       /// <summary>
       /// ESF file extension.
       /// </summary>
       public const string Esf = ".esf";
       /// <summary>
       /// ESC file extension (the file is encrypted).
       /// </summary>
       public const string Esc = ".esc";
    }
}
