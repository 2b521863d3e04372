/*
 * Fills the J1939 frame and value tables of a controller configuration from an ECU file.
 * ConfigureEcu clears the previous ECU and records the new ECU's identity. It then filters the
 * file's items against a controller specification loaded from disk and collects the frames that
 * pass IsSupported. It writes receive frames before transmit frames, each group sorted, through
 * ConfigureSupportedFrames. That method walks top-level items, sends frames carrying a value to
 * ConfigureItemFrame and bare frames to ConfigureFrame, and configures subordinate items right
 * after their parent's frame. One value-table index is passed by reference through all these calls
 * and is handed back when a value breaks the rules; running out of table space raises
 * NotEnoughSpaceInCfgException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Library.EngineControlUnit.J1939;
using FenteVo.Library.EngineControlUnit;
using FenteVo.Files.EngineControlUnit.ContrSpec;
using System.Windows.Forms;
using FenteVo.Controller.Common;
using FenteVo.GlobalShared;
using FenteVo.Cooperation;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// Writes into the configuration held in Cfg; RulesAnalyser is optional and is consulted only
    /// after all frames have been written.
    /// </summary>
    internal class EcuConfigurator
    {

        #region PRIVATES
        /// <summary>
        /// Orders frames so that every Rx frame precedes every Tx frame, then by ascending
        /// parameter group number, then by ascending source address. For example, Rx PGN 100 source
        /// 5 sorts before Rx PGN 200 source 1, which sorts before any Tx frame. Frames of any other
        /// kind tie on kind and fall through to the PGN comparison.
        /// </summary>
        class SupportedItemFrameComparer : IComparer<J1939ItemFrame>
        {
            public int Compare(J1939ItemFrame x, J1939ItemFrame y)
            {
                if (x.Frame.Kind == J1939Frame.FrameKind.Tx && y.Frame.Kind == J1939Frame.FrameKind.Rx)
                    return 1;

                if (x.Frame.Kind == J1939Frame.FrameKind.Rx && y.Frame.Kind == J1939Frame.FrameKind.Tx)
                    return -1;

                if (x.Frame.ParameterGroupNumber > y.Frame.ParameterGroupNumber)
                    return 1;

                if (x.Frame.ParameterGroupNumber < y.Frame.ParameterGroupNumber)
                    return -1;

                if (x.Frame.Source > y.Frame.Source)
                    return 1;

                if (x.Frame.Source < y.Frame.Source)
                    return -1;

                return 0;
            }
        }

        /// <summary>
        /// A list of item frames accepted by IsSupported; TxFrames and RxFrames each build a new
        /// filtered list and leave this one unchanged.
        /// </summary>
        class SupportedItemFrames : List<J1939ItemFrame>
        {
            #region PRIVATE STATIC METHODS
            /// <summary>
            /// Tx and Rx frames both map to CcxEti1; only a frame of some other kind maps to
            /// Constant, and IsSupported rejects such frames.
            /// </summary>
            private static CfgJ1939Value.IndexKind FrameToIndexKind(J1939Frame frame)
            {
                if (frame.Kind == J1939Frame.FrameKind.Tx)
                    return CfgJ1939Value.IndexKind.CcxEti1;

                if (frame.Kind == J1939Frame.FrameKind.Rx)
                    return CfgJ1939Value.IndexKind.CcxEti1;

                return CfgJ1939Value.IndexKind.Constant;
            }

            #endregion

            #region CONSTRUCTORS
            public SupportedItemFrames() : base() { }
            /// <summary>
            /// Walks every frame of every item left after ConfigureEcu has run FilterJ1939Items,
            /// and keeps those that pass IsSupported. Any subordinate item listed in the file is
            /// collected here as well and skipped later by ConfigureSupportedFrames.
            /// </summary>
            public SupportedItemFrames(EcuFile esf)
                : base()
            {
                foreach (J1939Item item in esf.Items)
                {
                    foreach (J1939ItemFrame frame in item.Frames)
                    {
                        if (IsSupported(item, frame))
                            this.Add(frame);
                    }
                }
            }

            #endregion

            #region ADD
            /// <summary>
            /// The checks run in order. A null item is rejected, and a Constant item is accepted
            /// whatever its frame. A frame of neither Tx nor Rx kind is rejected, and a frame
            /// without a value is accepted as a bare frame. Otherwise the value needs a first
            /// Cfg3Unit format that is Constant or that belongs to a LogicalOutput, LogicalState or
            /// AlarmItemState item. A Constant item can therefore still fail later in
            /// ConfigureItemFrame with BrokenRules.
            /// </summary>
            public static bool IsSupported(J1939Item item, J1939ItemFrame frame)
            {
                if (item == null)
                    return false;

                if (item.Kind == J1939Item.ItemKind.Constant)
                    return true;

                if (FrameToIndexKind(frame.Frame) == CfgJ1939Value.IndexKind.Constant)
                    return false;

                if (frame.Value == null)
                    return true;

                J1939ValueFormat format = frame.Value.Formats.GetFirstFormat(J1939ValueFormat.UnitTypeEnum.Cfg3Unit, true);
                if (format != null)
                {
                    if (format.Kind == J1939ValueFormat.FormatKind.Constant || item.Kind == J1939Item.ItemKind.LogicalOutput || item.Kind == J1939Item.ItemKind.LogicalState || item.Kind == J1939Item.ItemKind.AlarmItemState)
                        return true;
                }

                return false;
            }
            #endregion

            #region METHODS
            /// <summary>
            /// Hides rather than overrides List.Sort(), so the frame comparer is used only when the
            /// call goes through a SupportedItemFrames reference.
            /// </summary>
            public void Sort()
            {
                base.Sort(new SupportedItemFrameComparer());
            }
            #endregion

            #region PROPERTIES
            public SupportedItemFrames TxFrames
            {
                get
                {
                    SupportedItemFrames frames = new SupportedItemFrames();
                    foreach (J1939ItemFrame frame in this)
                    {
                        if (frame.Frame.Kind == J1939Frame.FrameKind.Tx)
                            frames.Add(frame);
                    }
                    return frames;
                }
            }

            public SupportedItemFrames RxFrames
            {
                get
                {
                    SupportedItemFrames frames = new SupportedItemFrames();
                    foreach (J1939ItemFrame frame in this)
                    {
                        if (frame.Frame.Kind == J1939Frame.FrameKind.Rx)
                            frames.Add(frame);
                    }
                    return frames;
                }
            }
            #endregion

        }

        /// <summary>
        /// Outcome of configuring one frame: ConfigureSupportedFrames stops on NumItemsExceed and
        /// hands back the value slot on BrokenRules.
        /// </summary>
        enum ConfigureResult
        {
            Configured,

            // value format by itself is ok, but our defined rules are broken
            BrokenRules,

            // all items in configuration are used
            NumItemsExceed
        }

        /// <summary>
        /// Writes the frame's value into value-table slot valueIndex, then adds the frame through
        /// ConfigureFrame. A slot at or past the table size yields NumItemsExceed before anything
        /// is written. Index 255, the default ConfigureFrame uses for a frame without a value,
        /// skips the value step. BrokenRules adds no frame, but a failed logical index conversion
        /// happens after some of the slot's fields were written; the caller reuses that slot for
        /// the next value.
        /// </summary>
        private ConfigureResult ConfigureItemFrame(J1939ItemFrame item, byte valueIndex)
        {
            // can we configure next frame?
            if (valueIndex >= Cfg.SubTables.J1939Values.Items.Count)
                return ConfigureResult.NumItemsExceed;

            if (valueIndex != 255)
            {
                // Same first-Cfg3Unit lookup as IsSupported; a Constant item can arrive here
                // without such a format.
                J1939ValueFormat format = item.Value.Formats.GetFirstFormat(J1939ValueFormat.UnitTypeEnum.Cfg3Unit, true);

                if (format == null)
                    return ConfigureResult.BrokenRules;

                // configure value
                CfgJ1939Value val = Cfg.SubTables.J1939Values.Items[valueIndex];
                val.BitsFrom = item.Value.BitIndex;
                val.BitsLength = item.Value.BitCount;
                // Numeric casts between enums, so FormatKind and ValueKind, and the value Type and
                // ValueDataType, must keep matching underlying values.
                val.Kind = (CfgJ1939Value.ValueKind)format.Kind;
                val.Offset = (ushort)format.Offset;

                // A constant on a transmitted frame stores the constant itself in Range. Every
                // other value stores the factor scaled by 100 and truncated to ushort, so a factor
                // of 0.5 becomes 50 and a factor of 1 becomes 100.
                if (val.Kind == CfgJ1939Value.ValueKind.@const && item.Frame.Kind == J1939Frame.FrameKind.Tx)
                    val.Range = item.Value.Constant;
                else
                    val.Range = (ushort)(100 * format.Factor);

                val.ValueType = (CfgJ1939Value.ValueDataType)item.Value.Type;
                // For constant formats the index follows only the frame kind, giving CcxEti1 for
                // both Tx and Rx.
                if (format.Kind == J1939ValueFormat.FormatKind.Constant)
                {
                    switch (item.Frame.Kind)
                    {
                        case J1939Frame.FrameKind.Tx:
                            val.ValueIndex = CfgJ1939Value.IndexKind.CcxEti1;
                            break;
                        case J1939Frame.FrameKind.Rx:
                            val.ValueIndex = CfgJ1939Value.IndexKind.CcxEti1;
                            break;
                        default:
                            val.ValueIndex = CfgJ1939Value.IndexKind.Constant;
                            break;
                    }
                }
                else
                {
                    CfgJ1939Value.IndexKind valueKind;

                    // The logical I/O index is converted through its string form, so a name with
                    // no IndexKind counterpart yields BrokenRules.
                    if (!Enum.TryParse(item.Value.LogicalIoIndex.ToString(), out valueKind))
                        return ConfigureResult.BrokenRules;

                    val.ValueIndex = valueKind;
                }
            }

            return ConfigureFrame(item, valueIndex);
        }


        /// <summary>
        /// Builds a basic frame record and passes it to the frame table together with the linked
        /// value slot, which is 255 when the frame carries no value; a refused add is reported as
        /// NumItemsExceed.
        /// </summary>
        private ConfigureResult ConfigureFrame(J1939ItemFrame item, byte valueIndex = 255)
        {
            // configure frame
            CfgJ1939BasicFrame frame = new CfgJ1939BasicFrame();
            frame.DataPage = item.Frame.DataPage;
            frame.DestinationAddress = item.Frame.Destination;
            frame.NotUsed = false;
            // The period is divided by 10 and rounded in decimal with the default to-even rule:
            // 1000 gives 100, 15 gives 2, and 25 also gives 2. A result above 65535 throws
            // OverflowException in the cast.
            frame.Period = (ushort)Math.Round(((decimal)item.Frame.Period) / 10);
            frame.Pgn = item.Frame.ParameterGroupNumber;
            frame.Priority = item.Frame.Priority;
            frame.Request = item.Frame.Request;
            frame.SourceAddress = item.Frame.Source;
            frame.TransmitFrame = (item.Frame.Kind == J1939Frame.FrameKind.Tx);

            if (!Cfg.SubTables.J1939Frames.AddFrame(frame, valueIndex))
                return ConfigureResult.NumItemsExceed;

            return ConfigureResult.Configured;
        }

        /// <summary>
        /// Configures frames in list order and returns false as soon as a table is full, true
        /// otherwise. Top-level frames with a value take the next value slot, post-incremented, and
        /// give it back on BrokenRules; bare frames use no slot. A BrokenRules result stops neither
        /// the walk nor the subordinate items.
        /// </summary>
        private bool ConfigureSupportedFrames(SupportedItemFrames supportedFrames, ref byte valueIndex)
        {
            foreach (J1939ItemFrame itemFrame in supportedFrames)
            {
                // Subordinate items are never configured from the list itself; they are handled
                // below, after each frame of their parent.
                if (!itemFrame.Item.IsSubordinateItem)
                {
                    ConfigureResult result;

                    if (itemFrame.Value != null)
                        result = ConfigureItemFrame(itemFrame, valueIndex++);
                    else
                        result = ConfigureFrame(itemFrame);

                    // on broken rules the value index is given back
                    if (result == ConfigureResult.NumItemsExceed)
                        return false;

                    // Example: with valueIndex 3 the call uses slot 3 and leaves the index at 4;
                    // on BrokenRules it drops back to 3, so the next value reuses slot 3.
                    if (result == ConfigureResult.BrokenRules &&
                        itemFrame.Value != null)
                        valueIndex--;

                    // configure subordinate items of this frame
                    foreach (J1939Item subordinateItem in itemFrame.Item.SubordinateItems)
                    {
                        // Runs even when the parent frame broke the rules. Subordinate frames are
                        // checked with IsSupported again because they are reached through the
                        // parent, not through the list.
                        foreach (J1939ItemFrame subordinateFrame in subordinateItem.Frames)
                        {
                            if (SupportedItemFrames.IsSupported(subordinateItem, subordinateFrame))
                            {
                                if (subordinateFrame.Value != null)
                                    result = ConfigureItemFrame(subordinateFrame, valueIndex++);
                                else
                                    result = ConfigureFrame(subordinateFrame);

                                // on broken rules the value index is given back
                                if (result == ConfigureResult.NumItemsExceed)
                                    return false;

                                if (result == ConfigureResult.BrokenRules &&
                                    subordinateFrame.Value != null)
                                    valueIndex--;
                            }
                        }
                    }
                }
            }

            return true;
        }

        #region ERROR MESSAGES

        /// <summary>
        /// Fallback dialog texts for when the user text table lacks the matching key; {0} receives
        /// the specification file path and {1} the exception details or nothing.
        /// </summary>
        private string _defContrSpecDoesNotExistTitle = "Warning";
        private string _defContrSpecDoesNotExistMessage = "File {0} does not exist. ECU will not be configured correctly.";

        private string _defContrSpecCorruptedTitle = "Warning";
        private string _defContrSpecCorruptedMessage = "File {0} corrupted. ECU will not be configured correctly. {1}";
        #endregion

        #endregion

        #region PUBLICS
        /// <summary>
        /// RulesAnalyser is not set here; until it is assigned, ConfigureEcu skips the special-rule
        /// unconfiguration of logical inputs.
        /// </summary>
        public EcuConfigurator(InteliNanoCfg cfg)
        {
            Cfg = cfg;
        }

        /// <summary>
        /// Configure ECU with specific code.
        /// </summary>
        /// <param name="esf">ECU file.</param>
        public void ConfigureEcu(EcuFile esf)
        {
            // Clears any previous ECU first, so the value index starting at 0 below matches an
            // empty value table.
            UnconfigureEcu();
            Cfg.SubTables.ConfiguredEcu.EngineCode = esf.Code;
            Cfg.SubTables.ConfiguredEcu.EsfMajorVersion = (ushort)esf.Version.Major;
            Cfg.SubTables.ConfiguredEcu.EsfMinorVersion = (byte)esf.Version.Minor;
            Cfg.SubTables.ConfiguredEcu.Name = esf.Name;
            

            ESFSupportInfo supportInfo;

            // The same ContrSpecFile object is passed on even after a load warning, so filtering
            // proceeds either way.
            supportInfo = new ESFSupportInfo(CreateContrSpecFile(), (ControllerType)Cfg.Header.ControllerId, (int)Cfg.Header.ConfigFormat, (int)Cfg.Header.ApplicationBranch, new ApplicationVersion(Cfg.Header.ApplicationVersionAsString));
            esf.FilterJ1939Items(supportInfo);

            SupportedItemFrames supportedFrames = new SupportedItemFrames(esf);
            // Shared by the Rx and Tx passes, so Rx values take the lower slots and Tx values
            // continue after them.
            byte valueIndex = 0;

            // prepare supported communication objects
            SupportedItemFrames rxFrames = supportedFrames.RxFrames;

            rxFrames.Sort();
            // A full table throws here; entries added before the failure stay in the tables, and
            // the logical-input step is not reached.
            if (!ConfigureSupportedFrames(rxFrames, ref valueIndex))
                throw new NotEnoughSpaceInCfgException("Not enough space in configuration table for rx items.");

            SupportedItemFrames txFrames = supportedFrames.TxFrames;

            txFrames.Sort();
            if (!ConfigureSupportedFrames(txFrames, ref valueIndex))
                throw new NotEnoughSpaceInCfgException("Not enough space in configuration table for tx items.");

            // Reached only after both passes have succeeded.
            UnconfigureLogicalInputsWithSpecialRules();
        }

        /// <summary>
        /// Does nothing without a RulesAnalyser. Each input whose logical function is not None and
        /// that has at least one active Unconfigure condition is unconfigured, and the
        /// configuration is marked changed once per such input.
        /// </summary>
        private void UnconfigureLogicalInputsWithSpecialRules()
        {
            if (RulesAnalyser != null)
            {
                foreach (CfgInput inp in Cfg.SubTables.Inputs.Items)
                {
                    if (inp.LogicalInput != null && inp.LogicalInput.LogicalCode != CfgLogicalInput.LogicalIoCode.None &&
                        RulesAnalyser.GetActiveLogicalInputConditions(Rule.RuleAction.Unconfigure, inp.LogicalInput).Count > 0)
                    {
                        // unconfigure input
                        inp.Unconfigure();
                        Cfg.Change();
                    }
                }
            }
        }

        /// <summary>
        /// Looks up each dialog text by key, falls back to the defaults above, then loads the
        /// controller specification from its fixed path. Any load exception is shown as a warning
        /// and swallowed, so the caller gets the object whether or not loading succeeded. A missing
        /// file and any other failure get different texts.
        /// </summary>
        private ContrSpecFile CreateContrSpecFile()
        {
            ContrSpecFile contrSpec = new ContrSpecFile();
            bool found = false;

            // error dialog titles
            string contrSpecDoesNotExistTitle = Cfg.UserTexts.GetText("netContrSpecDoesNotExistTitle", out found);
            if (!found)
                contrSpecDoesNotExistTitle = _defContrSpecDoesNotExistTitle;

            string contrSpecDoesNotExistMessage = Cfg.UserTexts.GetText("netContrSpecDoesNotExistMessage", out found);
            if (!found)
                contrSpecDoesNotExistMessage = _defContrSpecDoesNotExistMessage;

            string contrSpecCorruptedTitle = Cfg.UserTexts.GetText("netContrSpecCorruptedTitle", out found);
            if (!found)
                contrSpecCorruptedTitle = _defContrSpecCorruptedTitle;

            string contrSpecCorruptedMessage = Cfg.UserTexts.GetText("netContrSpecCorruptedMessage", out found);
            if (!found)
                contrSpecCorruptedMessage = _defContrSpecCorruptedMessage;


            try
            {
                contrSpec.LoadFromFile(NanoEditPaths.GetContrSpecFile());
            }
            catch(Exception e)
            {
                // show error to user
                if (e is ContrSpecFileDoesNotExistException)
                    MessageBox.Show(String.Format(contrSpecDoesNotExistMessage, NanoEditPaths.GetContrSpecFile()),
                        contrSpecDoesNotExistTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    MessageBox.Show(String.Format(contrSpecCorruptedMessage, NanoEditPaths.GetContrSpecFile(), e.InnerException != null ? "\nDetails: " + e.InnerException.Message : String.Empty),
                        contrSpecCorruptedTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return contrSpec;
        }

        /// <summary>
        /// Marks the configuration changed, then clears the configured ECU identity and both J1939
        /// tables. ConfigureEcu calls it first, and it can also be called alone to remove an ECU.
        /// </summary>
        public void UnconfigureEcu()
        {
            Cfg.Change();
            Cfg.SubTables.ConfiguredEcu.Unconfigure();
            Cfg.SubTables.J1939Frames.Clear();
            Cfg.SubTables.J1939Values.Clear();
        }

        /// <summary>
        /// Returns a reference to a <see cref="FenteVo.NanoEdit.Configuration.InteliNanoCfg"/> object of the configuration editor.
        /// </summary>
        public InteliNanoCfg Cfg { get; private set; }

        public RulesAnalyser RulesAnalyser { get; set; }
        #endregion

        /// <summary>
        /// Thrown by ConfigureEcu when the frame or value table cannot take another entry; the
        /// message says whether the Rx pass or the Tx pass ran out.
        /// </summary>
        public class NotEnoughSpaceInCfgException : ApplicationException
        {
            public NotEnoughSpaceInCfgException(string message) : base(message) { }
        }
    }
}
