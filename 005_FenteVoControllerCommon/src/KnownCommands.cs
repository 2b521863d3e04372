/*
 * Ready-made command number and argument pairs for common controller commands, each built once
 * from CommandNumber and CommandArgument constants.
 */
using FenteVo.Controller.Common.Units;

namespace FenteVo.Controller.Common
{
    public static class KnownCommands
    {
        /// <summary>
        /// HornReset and FaultReset share the Engine command number and differ only in argument.
        /// </summary>
        public static readonly Command HornReset = new Command(CommandNumber.Engine, CommandArgument.HornReset);
        public static readonly Command FaultReset = new Command(CommandNumber.Engine, CommandArgument.FaultReset);
        public static readonly Command ResetStatistic = new Command(CommandNumber.CalibrationClear, CommandArgument.ResetStatistic);
        public static readonly Command ResetFromInitState = new Command(CommandNumber.RunApplication, CommandArgument.ResetFromInitState);
        public static readonly Command ClearHistory = new Command(CommandNumber.ClearHistory, CommandArgument.ClearHistory);

        /// <summary>
        /// Both logging commands use LogCommObjChange and differ only in argument. ClearHistory
        /// shares argument 65536 with EnableLogging but goes to a different command number.
        /// </summary>
        public static readonly Command EnableLogging = new Command(CommandNumber.LogCommObjChange, CommandArgument.EnableLogging);
        public static readonly Command DisableLogging = new Command(CommandNumber.LogCommObjChange, CommandArgument.DisableLogging);
    }
}
