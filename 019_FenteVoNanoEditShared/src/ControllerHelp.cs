/*
 * Turns a configuration item into a numeric help topic ID by adding a fixed offset for its kind to
 * its own number, then opens the controller help file at that topic.
 */
using System;
using System.Windows.Forms;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared
{
    static class ControllerHelp
    {
        /// <summary>
        /// Each kind of item gets its own range of topic IDs; for example, a logical input with
        /// code 5 gives topic 200005.
        /// </summary>
        const int CommunicationObjectIncrement = 100000;
        const int LogicalInputsIncrement = 200000;
        const int LogicalOutputsIncrement = 300000;
        const int UserCurvesIncrement = 500000;
        const int FixedCurvesIncrement = 501000;
        const int HistoryItemsIncrement = 505000;

        static void ShowHelp(int topicId)
        {
            // The topic ID is passed as a string and read as a topic ID, with no parent control.
            Help.ShowHelp(null, NanoEditPaths.ControllerHelp, HelpNavigator.TopicId, topicId.ToString());
        }

        public static void ShowHelp(CfgParameter parameter)
        {
            // Any parameter that is not a CfgCommunicationObject makes this cast throw an
            // InvalidCastException.
            ShowHelp(CommunicationObjectIncrement + ((CfgCommunicationObject)parameter).Number);
        }

        public static void ShowHelp(CfgLogicalInput logicalIput)
        {
            ShowHelp(LogicalInputsIncrement + (int)logicalIput.LogicalCode);
        }

        public static void ShowHelp(CfgLogicalOutput logicalOutput)
        {
            ShowHelp(LogicalOutputsIncrement + (int)logicalOutput.LogicalCode);
        }

        public static void ShowHelp(CfgUserCurve userCurve)
        {
            ShowHelp(UserCurvesIncrement + userCurve.Index);
        }

        public static void ShowHelp(CfgFixedCurve fixedCurve)
        {
            ShowHelp(FixedCurvesIncrement + fixedCurve.CurveCode);
        }

        public static void ShowHelp(HistoryItem historyItem)
        {
            ShowHelp(HistoryItemsIncrement + historyItem.Reason);
        }
    }
}
