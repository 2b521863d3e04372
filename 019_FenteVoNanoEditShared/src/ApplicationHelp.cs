/*
 * Holds fixed help topic numbers for the configuration tree and the about dialog.
 */
namespace FenteVo.NanoEdit.Shared
{
    public class ApplicationHelp
    {
        public class TopicId
        {
            public const int ConfigurationTree = 10002;
            public const int AboutDialog = 10050;
        }
    }
}
