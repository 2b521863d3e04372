/*
 * Drives the main window end to end on a shared UI thread. Each test copies the shipped data
 * folder to a temp folder, redirects the suite path and the files that define USB devices, the
 * controller and DFU devices, then creates the window and acts through menus, toolbar items, keys,
 * drops and controls. Ui runs every step on the window thread, answers each modal dialog from the
 * answers queue and records its text in messages, which tests assert on. Dispose closes leftover
 * dialogs, detaches the form from Application.Idle, restores the suite path and deletes the temp
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FenteVo.Cooperation;
using FenteVo.NanoEdit.Shared;
using Xunit;

namespace FenteVo.Tests
{
    /// <summary>
    /// The NanoEdit window (019) as 044's Main creates it, over a copy of the shipped data folder,
    /// driven through its menus, toolbar, keys and drops on the shared window thread of
    /// NanoEditProgrammerTests. Message boxes and file dialogs are answered from a queue: a button
    /// text, or a file name for a file dialog (null cancels it).
    /// </summary>
    public class NanoEditWindowTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "nanowin-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Text of every answered dialog, in order: a message box's text, otherwise the dialog's
        /// title, such as Open or Save As.
        /// </summary>
        private readonly List<string> messages = new List<string>();
        /// <summary>
        /// Queued answers, each a button text or a file name. When the queue is empty, OK is used.
        /// </summary>
        private readonly Queue<string> answers = new Queue<string>();
        /// <summary>
        /// Dialogs already answered and still visible, so the 50 ms timer never answers the same
        /// one twice. Hidden dialogs are removed, so a reused dialog is answered again.
        /// </summary>
        private readonly HashSet<Form> answered = new HashSet<Form>();
        private readonly string example = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.ain");
        /// <summary>
        /// Paths.FenteVoPcSuite is static, so its original value is kept here and restored in
        /// Dispose.
        /// </summary>
        private readonly string suite = Paths.FenteVoPcSuite;
        /// <summary>
        /// Set by Start. Dispose and Ui both check it for null before use.
        /// </summary>
        private MainForm form;

        public NanoEditWindowTests()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FenteVo PC Suite");
            foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                // The substring drops the source folder and its separator, leaving the relative
                // path. Copying lets tests rewrite settings and add help files without touching
                // the shipped folder.
                string copy = Path.Combine(dir, "FenteVo PC Suite", file.Substring(data.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // From here on, product data, documents and the default archive folder resolve under
            // the copy.
            Paths.FenteVoPcSuite = Path.Combine(dir, "FenteVo PC Suite");
            NanoEditPaths.Product = ProgramCode.NanoEdit;
            Directory.CreateDirectory(NanoEditPaths.GetDefaultArchivesDir());
            Directory.CreateDirectory(NanoEditPaths.GetCurvesDir());
            // These files do not exist yet; Controller and the DFU test write them. Without
            // controller.xml, a download fails with the invalid port message.
            Environment.SetEnvironmentVariable("NANOUSB_DEVICES", Path.Combine(dir, "usb.txt"));
            Environment.SetEnvironmentVariable("DIRECTCONTROLLERCOM_FILE", Path.Combine(dir, "controller.xml"));
            Environment.SetEnvironmentVariable("LMDFU_DEVICES", Path.Combine(dir, "dfu.txt"));
        }

        public void Dispose()
        {
            // Runs only if a window was created. The closing happens on the window thread, which
            // outlives each test.
            if (form != null)
                Ui(() =>
                {
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                        dialog.Close();
                    // Application.Idle belongs to the shared thread, so the form is detached to
                    // keep later idle passes from calling a disposed window.
                    Application.Idle -= form.UpdateUi;
                    form.Dispose();
                });
            Paths.FenteVoPcSuite = suite;
            Directory.Delete(dir, true);
        }

        private string Documents(params string[] path)
        {
            // Builds paths under the product documents folder, where firmware files and imported
            // packages land.
            return Path.Combine(new[] { NanoEditPaths.GetProductDocumentsDir() }.Concat(path).ToArray());
        }

        /// <summary>
        /// A controller of the given branch in serial mode on USB (COM7, serial number 1002), as
        /// NanoEditConfigurationTests simulates it, with running hours and the DFU switch object.
        /// </summary>
        private void Controller(byte branch = 1)
        {
            // Adds the running hours object 8206 and the DFU switch object 24546. A branch other
            // than 1 gives a controller that refuses the downloaded archive.
            File.WriteAllText(Path.Combine(dir, "controller.xml"), NanoEditConfigurationTests.ControllerXml(branch).Replace("</Controller>",
                "<Object Number=\"8206\">E8030000</Object><Object Number=\"24546\">01</Object></Controller>"));
            // The USB line gives the interface GUID, VID, PID, serial number 1002 and COM port.
            // The port must equal Com so that downloads reach the controller file.
            File.WriteAllText(Path.Combine(dir, "usb.txt"), "{86e0d1e0-8089-11d0-9ce4-08003e301f73} 0x1cc9 0x0015 1002 COM" + NanoEditConfigurationTests.Com);
            // Registers this VID and PID as a normal, non-DFU device. The DFU test lists the same
            // VID with another PID.
            File.WriteAllText(NanoEditPaths.GetUsbDevicesFile(), "<USBDevices><USBDevice VID=\"0x1CC9\" PID=\"0x0015\" DFU=\"false\"/></USBDevices>");
        }

        private string Stored(int number)
        {
            // Reads the controller file as it stands now, so values written by an upload show up
            // as hex text.
            var document = new System.Xml.XmlDocument();
            document.Load(Path.Combine(dir, "controller.xml"));
            return document.SelectSingleNode("//Object[@Number='" + number + "']").InnerText;
        }

        /// <summary>
        /// Lets the window run, answering dialogs, until the condition holds.
        /// </summary>
        private void WaitUntil(Func<bool> condition)
        {
            // The spin runs on the window thread and pumps messages each round, so the dialog
            // timer and the window's own work keep going. After 30 seconds the assertion fails.
            Ui(() => Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return condition(); }, 30000)));
        }

        private void Start(params string[] args)
        {
            // args stand for the command line, such as an archive or firmware file to open at
            // start.
            Ui(() => { form = FenteVo.NanoEdit.Program.CreateMainForm(args); form.Show(); });
        }

        /// <summary>
        /// Runs the action on the window thread, answering the dialogs that it opens.
        /// </summary>
        private void Ui(Action action)
        {
            // BeginInvoke with a bounded wait, rather than Invoke, means a hang fails after 60
            // seconds and lists the messages recorded so far.
            IAsyncResult run = WindowThread.Window.BeginInvoke(new Action(() =>
            {
                // A dialog shown again (file dialogs are reused) is answered again.
                answered.RemoveWhere(f => !f.Visible);
                // The timer is created on the window thread, so its ticks keep firing inside the
                // nested message loop of a modal dialog that action opens. This lets AnswerDialogs
                // close that dialog.
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => AnswerDialogs();
                timer.Start();
                try
                {
                    action();
                    // Pending messages are handled, then UpdateUi refreshes menus and toolbar as
                    // the idle handler would.
                    Application.DoEvents();
                    form?.UpdateUi(null, EventArgs.Empty);
                }
                finally
                {
                    timer.Dispose();
                }
            }));
            Assert.True(run.AsyncWaitHandle.WaitOne(60000), "Hangs after: " + string.Join(" | ", messages));
            // EndInvoke rethrows any exception raised on the window thread, so failed assertions
            // inside action surface in the test.
            WindowThread.Window.EndInvoke(run);
        }

        private void AnswerDialogs()
        {
            answered.RemoveWhere(f => !f.Visible);
            // Picks only modal, visible dialogs not yet handled; answered.Add returns false for
            // those already seen.
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && answered.Add(f)).ToArray())
            {
                // The window's idle work runs while a dialog is up, as under Mono while the dialog is read.
                form?.UpdateUi(null, EventArgs.Empty);
                string answer = answers.Count > 0 ? answers.Dequeue() : "OK";
                // Message boxes keep their text in a private msgbox_text field, read by
                // reflection. Other dialogs record their title.
                var text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog) as string;
                messages.Add(text ?? dialog.Text);
                // A file dialog is recognized by a plain drop-down ComboBox holding the file name.
                // The exact type check excludes derived combo types.
                ComboBox fileName = dialog.Controls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                // A null answer picks Cancel. In a file dialog, any other answer is a file name
                // and picks Open or Save. Otherwise the button whose text equals the answer is
                // used, and if there is none the dialog is closed.
                Button button = dialog.Controls.OfType<Button>().FirstOrDefault(b => answer == null ? b.Text == "Cancel" : fileName != null ? b.Text == "Open" || b.Text == "Save" : b.Text == answer);
                if (fileName != null && answer != null)
                    fileName.Text = answer;
                // Clicked from the message loop, so that a dialog which this one opens is answered too.
                if (button != null)
                    dialog.BeginInvoke(new Action(button.PerformClick));
                else
                    dialog.BeginInvoke(new Action(dialog.Close));
            }
        }

        private void Answer(params string[] texts)
        {
            foreach (string text in texts)
                answers.Enqueue(text);
        }

        private ToolStripItem Item(string name)
        {
            IEnumerable<ToolStripItem> items = Find<ToolStrip>(form).SelectMany(s => s.Items.Cast<ToolStripItem>());
            // Searches level by level: the top items of every ToolStrip first, then their
            // drop-down items, and so on until a level is empty.
            for (var all = items.ToList(); all.Count > 0; all = all.OfType<ToolStripDropDownItem>().SelectMany(i => i.DropDownItems.Cast<ToolStripItem>()).ToList())
            {
                ToolStripItem item = all.FirstOrDefault(i => i.Name == name);
                if (item != null)
                    return item;
            }
            // An unknown name throws, with the name as the message.
            throw new ArgumentException(name);
        }

        private void Click(string name)
        {
            // UpdateUi runs first so the item's enabled state matches the current archive before
            // PerformClick.
            Ui(() => { form.UpdateUi(null, EventArgs.Empty); Item(name).PerformClick(); });
        }

        private static IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            // Depth-first; a matching control is yielded before its own descendants.
            foreach (Control control in parent.Controls)
            {
                if (control is T)
                    yield return (T)control;
                foreach (T child in Find<T>(control))
                    yield return child;
            }
        }

        /// <summary>
        /// Shift+Alt with each key, as the window sees them through KeyPreview.
        /// </summary>
        private void Keys(params Keys[] keys)
        {
            // OnKeyDown is protected, so it is invoked on the form by reflection. Each key carries
            // Shift and Alt, so passing C then H forms a two-key sequence.
            MethodInfo onKeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
            Ui(() =>
            {
                foreach (Keys key in keys)
                    onKeyDown.Invoke(form, new object[] { new KeyEventArgs(key | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Alt) });
            });
        }

        /// <summary>
        /// Ctrl+Shift held or released, in the key state that Mono's X11 driver keeps for
        /// Control.ModifierKeys.
        /// </summary>
        private static void CtrlShift(bool held)
        {
            // The driver's static Keyboard object holds a key state table. 0x10 and 0x11 are the
            // Shift and Control virtual-key entries, and 0x80 marks a key as down.
            object keyboard = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var state = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keyboard);
            state[0x10] = state[0x11] = (byte)(held ? 0x80 : 0);
        }

        private void Drop(string file)
        {
            MethodInfo onDragDrop = typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance);
            // The file is wrapped as FileDrop data and passed to the protected OnDragDrop, as a
            // drop from a file manager would be.
            var data = new DataObject(DataFormats.FileDrop, new[] { file });
            Ui(() => onDragDrop.Invoke(form, new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) }));
        }

        private void Select(string node)
        {
            TreeView tree = Find<TreeView>(form).Single();
            // Searches the tree level by level and selects the first node with that text at the
            // shallowest level. Setting SelectedNode switches the view.
            for (var all = tree.Nodes.Cast<TreeNode>().ToList(); all.Count > 0; all = all.SelectMany(n => n.Nodes.Cast<TreeNode>()).ToList())
            {
                if (all.Any(n => n.Text == node))
                {
                    Ui(() => tree.SelectedNode = all.First(n => n.Text == node));
                    return;
                }
            }
            throw new ArgumentException(node);
        }

        private T View<T>() where T : Control
        {
            // Returns null when the view is not shown and throws when there is more than one.
            return Find<T>(form).SingleOrDefault();
        }

        [Fact]
        public void WindowOpensWithStartSelectorAndWithTheArchiveOfTheCommandLine()
        {
            // Without arguments, the start selector shows and no archive is open. The window is
            // then disposed so that a second one can start.
            Start();
            Assert.True(View<StartSelector>().Visible);
            Assert.Null(form.Archive);
            Ui(form.Dispose);

            Start(example);
            // An archive path on the command line is opened at once, and no dialog appears.
            Assert.Equal(12, form.Archive.Cfg.Header.ApplicationVersion);
            Assert.Contains(Find<TreeView>(form).Single().Nodes.Cast<TreeNode>(), n => n.Text == "Setpoints");
            Assert.Empty(messages);
        }
        [Fact]
        public void ArchiveFirmwareAndPackageAreOpenedFromToolbarAndByDragAndDrop()
        {
            Start();
            // The toolbar's file dialog gets the example path, and its title, Open, is the only
            // message.
            Answer(example);
            Click("openToolStripButton");
            Assert.Equal("Open", messages.Single());
            Assert.Equal(2, form.Archive.History.Count);

            string firmware = Documents("App", "IN-NT-1.2.nfw");
            // A dropped firmware file opens in the firmware update view with that file selected.
            Drop(firmware);
            Assert.Equal(firmware, View<FirmwareUpdate>().SelectedFirmware.FileName);

            string package = Path.Combine(dir, "package.nca");
            Directory.CreateDirectory(Path.Combine(dir, "App"));
            File.Copy(firmware, Path.Combine(dir, "App", "IN-NT-1.3.nfw"));
            // The package is a tar archive holding App/IN-NT-1.3.nfw, built with the external tar
            // command. Dropping it imports the file into the documents App folder.
            Process.Start("tar", "-cf \"" + package + "\" -C \"" + dir + "\" App/IN-NT-1.3.nfw").WaitForExit();
            Drop(package);
            Assert.Equal("Package package.nca has been imported.", messages.Last());
            Assert.True(File.Exists(Documents("App", "IN-NT-1.3.nfw")));
        }

        [Fact]
        public void ArchiveIsSavedEncryptedAndOverwritingInTheDefaultFolderIsAsked()
        {
            string archive = Path.Combine(NanoEditPaths.GetDefaultArchivesDir(), "Saved.ain");
            File.Copy(example, archive);
            Start(archive);
            form.Archive.Change();

            // Saving over a file in the default archives folder asks first. No leaves the file
            // identical to the example.
            Answer("No");
            Click("saveToolStripMenuItem");
            Assert.Equal("This overwrites an archive in the default folder. Go on?", messages.Single());
            Assert.Equal(File.ReadAllText(example), File.ReadAllText(archive));

            // Yes writes the file encrypted and clears Changed. The second confirmation is the
            // only new message.
            Answer("Yes");
            Click("saveToolStripMenuItem");
            Assert.Equal(2, messages.Count);
            Assert.Contains("<Encrypted", File.ReadAllText(archive));
            Assert.False(form.Archive.Changed);
        }

        [Fact]
        public void ArchiveIsSavedPlainWhenTheExtraSettingSaysSo()
        {
            string settings = Path.Combine(Paths.GetProductDataDir(ProgramCode.NanoEdit, false), "NE-ExtraSettings.xml");
            // The setting is changed in the copied data folder before Start, so Save As writes
            // plain XML in which the History element is visible.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("<savedecrypted>false", "<savedecrypted>true"));
            Start(example);
            string copy = Path.Combine(dir, "Plain.ain");
            Answer(copy);
            Click("saveAsToolStripMenuItem");
            Assert.Contains("<History>", File.ReadAllText(copy));
        }

        [Fact]
        public void ArchiveIsSavedIntoACustomFirmwareFileButNotIntoAShippedOne()
        {
            string shipped = Documents("App", "IN-NT-1.2.nfw");
            string shippedText = File.ReadAllText(shipped);
            Start(example);
            Click("firmwareUpdateToolStripButton");
            // With a firmware file selected in the update view, Save As writes a firmware file
            // that holds the open archive.
            Ui(() => View<FirmwareUpdate>().SelectFirwmareFile(shipped));

            string custom = Documents("App", "Custom.nfw");
            Answer(custom);
            Click("saveAsToolStripMenuItem");
            var saved = new InteliNanoFirmware();
            Assert.True(saved.LoadFromXml(custom, true));
            // The saved copy is grouped as a custom firmware and carries the archive's two history
            // records.
            Assert.Equal("netCustomFirmwares", saved.Group);
            Assert.Equal(2, saved.GetArchive().History.Count);

            Ui(() => View<FirmwareUpdate>().SelectFirwmareFile(shipped));
            // The answers are the file name, then OK for the refusal message. The shipped file
            // stays unchanged.
            Answer(shipped, "OK");
            Click("saveAsToolStripMenuItem");
            Assert.Equal("A shipped firmware file can't be overwritten.", messages.Last());
            Assert.Equal(shippedText, File.ReadAllText(shipped));
        }

        [Fact]
        public void HistoryIsClearedByShiftAltCThenH()
        {
            Start(example);
            Answer("Yes");
            // Sends Shift+Alt with C, then with H; Yes answers the confirmation.
            Keys(System.Windows.Forms.Keys.C, System.Windows.Forms.Keys.H);
            Assert.Equal("Clear the alarm history of the archive?", messages.Single());
            Assert.Empty(form.Archive.History);
        }

        [Fact]
        public void IconsViewOpensAndTheTreeIsRebuiltWithATopLevelNodeSelected()
        {
            Start(example);
            Select("Icons");
            DataGridView icons = Find<DataGridView>(form).Single();
            // The grid has one row per supported icon, not counting the new-row placeholder.
            Assert.Equal(form.Archive.Cfg.SubTables.SupportedIcons.Items.Count, icons.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
            int views = 0;
            Find<ConfigurationTree>(form).Single().SelectionChanged += (sender, e) => views++;
            var language = (ToolStripMenuItem)Item("languageToolStripMenuItem");
            // Switching to German rebuilds the tree and reports exactly one selection change, for
            // the top-level node it selects.
            Ui(() => language.DropDownItems.Cast<ToolStripItem>().Single(i => ((System.Globalization.RegionInfo)i.Tag).Name == "DE").PerformClick());
            Assert.Equal(1, views);

            Drop(example);
            // The rebuilt tree carries German texts, so the setpoints node is found as Sollwerte.
            // Closing returns to the start selector, and no dialog appeared along the way.
            Select("Sollwerte");
            Click("closeToolStripMenuItem");
            Assert.Null(form.Archive);
            Assert.True(View<StartSelector>().Visible);
            Assert.Empty(messages);
        }

        [Fact]
        public void InformationAndHistoryAreShownInWords()
        {
            Start(example);
            Select("Extended information");
            ListView info = Find<ListView>(View<ArchiveInfoListView>()).Single();
            // Checks the column headers and rows 0 and 6 of the extended information list for
            // their English words.
            Assert.Equal("Item|Value|Serial number|Configuration created by", string.Join("|", info.Columns[0].Text, info.Columns[1].Text, info.Items[0].Text, info.Items[6].Text));
            Select("Alarm history");
            Assert.Equal("No.|Date and time|Reason|Type|Active|Not confirmed", string.Join("|", View<HistoryGrid>().Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText)));
        }

        [Fact]
        public void SetpointIsEditedWithinItsLimits()
        {
            Start(example);
            Select("Basic settings");
            // The temperature field is the visible one whose maximum is 120, the high limit of
            // setpoint 8300.
            NumericUpDown temperature = Find<NumericUpDown>(View<SetpointsGroup>()).Single(n => n.Visible && n.Maximum == 120);
            Assert.False(form.Archive.Changed);
            // Setting the field writes through to the archive and marks it changed.
            Ui(() => temperature.Value = 100);
            Assert.Equal(100, form.Archive.Cfg.Parameters.Find(8300).DataAsDecimal);
            Assert.True(form.Archive.Changed);
        }

        [Fact]
        public void UnitsChangedByTheArrowShowTheConvertedLimits()
        {
            Start(example);
            Select("Basic settings");
            // The units format field has maximum 1. Its spinner is pressed at y = 1, the top edge,
            // which is the up arrow.
            NumericUpDown units = Find<NumericUpDown>(View<SetpointsGroup>()).Single(n => n.Visible && n.Maximum == 1);
            Control arrow = units.Controls.Cast<Control>().Single(c => c.GetType().Name == "UpDownSpinner");
            var press = new object[] { new MouseEventArgs(MouseButtons.Left, 1, arrow.Width / 2, 1, 0) };
            Ui(() =>
            {
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(arrow, press);
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(arrow, press);
            });
            // Going from units 0 to 1 converts 8300 from 80 °C to 176 °F, and the rebuilt field
            // shows 176.
            Assert.Equal(1, form.Archive.Cfg.Parameters.Find(24252).DataAsDecimal);
            Assert.Equal(176, form.Archive.Cfg.Parameters.Find(8300).DataAsDecimal);
            Assert.Contains(Find<NumericUpDown>(View<SetpointsGroup>()), n => n.Visible && n.Value == 176);
        }

        [Fact]
        public void OneCharacterSetpointEditIsKeptWhenTheFieldIsLeft()
        {
            Start(example);
            Select("Basic settings");
            NumericUpDown[] fields = Find<NumericUpDown>(View<SetpointsGroup>()).Where(n => n.Visible).ToArray();
            NumericUpDown temperature = fields.Single(n => n.Maximum == 120), units = fields.Single(n => n.Maximum == 1);
            // Types into the field's inner TextBox, then moves focus to the other field, which
            // commits the text. Both fields are checked with a one-character edit.
            Action<NumericUpDown, string, NumericUpDown> typeAndLeave = (edited, text, next) => Ui(() =>
            {
                edited.Focus();
                Find<TextBox>(edited).Single().Text = text;
                next.Focus();
            });
            typeAndLeave(temperature, "7", units);
            Assert.Equal(7, form.Archive.Cfg.Parameters.Find(8300).DataAsDecimal);
            typeAndLeave(units, "1", temperature);
            Assert.Equal(1, form.Archive.Cfg.Parameters.Find(24252).DataAsDecimal);
        }

        [Fact]
        public void UserCurvePointsAreAddedRemovedExportedAndImported()
        {
            Start(example);
            Select("User curve 1");
            var curve = View<FenteVo.NanoEdit.Shared.NanoCurveEdit.NanoCurveEdit>();
            Func<string, ToolStripItem> button = name => Find<ToolStrip>(curve).SelectMany(t => t.Items.Cast<ToolStripItem>()).Single(i => i.Name == name);
            int points = form.Archive.Cfg.SubTables.Curves.Items[0].Points.Count;
            // Adding a point grows the curve by one and marks the archive changed.
            Ui(() => button("curveEditToolStripAddPoint").PerformClick());
            Assert.Equal(points + 1, form.Archive.Cfg.SubTables.Curves.Items[0].Points.Count);
            Assert.True(form.Archive.Changed);

            string file = Path.Combine(dir, "curve.xml");
            // Export asks for a file, then the point is removed. Importing the exported file
            // restores the extra point.
            Answer(file);
            Ui(() => button("curveEditToolStripExportPoints").PerformClick());
            Ui(() => button("curveEditToolStripRemovePoint").PerformClick());
            Assert.Equal(points, form.Archive.Cfg.SubTables.Curves.Items[0].Points.Count);
            Answer(file);
            Ui(() => button("curveEditToolStripImportPoints").PerformClick());
            Assert.Equal(points + 1, form.Archive.Cfg.SubTables.Curves.Items[0].Points.Count);
        }

        [Fact]
        public void CurveOfAnotherXResolutionIsImportedWithinTheInputsRange()
        {
            Start(example);
            Select("User curve 1");
            var curve = View<FenteVo.NanoEdit.Shared.NanoCurveEdit.NanoCurveEdit>();
            Func<string, ToolStripItem> button = name => Find<ToolStrip>(curve).SelectMany(t => t.Items.Cast<ToolStripItem>()).Single(i => i.Name == name);
            uint[] xs = form.Archive.Cfg.SubTables.Curves.Items[0].Points.Select(p => p.X).ToArray();
            string file = Path.Combine(dir, "curve.xml");
            Answer(file);
            Ui(() => button("curveEditToolStripExportPoints").PerformClick());

            // The same curve with two more decimal places on X: the same range as before.
            var document = System.Xml.Linq.XDocument.Load(file);
            // Two more decimal places on X, with every x multiplied by 100, describe the same
            // range. Yes answers the resolution question.
            document.Root.SetAttributeValue("decimalplacesx", (int)document.Root.Attribute("decimalplacesx") + 2);
            foreach (var point in document.Root.Elements("point"))
                point.SetAttributeValue("x", (uint)point.Attribute("x") * 100);
            document.Save(file);
            Answer(file, "Yes");
            Ui(() => button("curveEditToolStripImportPoints").PerformClick());
            // The messages are the export dialog, the import dialog and the resolution question.
            // The imported X values equal the originals.
            Assert.Equal("Save As|Open|" + form.UserTexts.GetText("curveEditIncorrectResolutionMessage"), string.Join("|", messages));
            Assert.Equal(xs, form.Archive.Cfg.SubTables.Curves.Items[0].Points.Select(p => p.X).ToArray());
        }

        [Fact]
        public void InputFunctionIsChosenOnTheBackPanel()
        {
            Start(example);
            Select("BI1");
            // The first combo with more than one item chooses the input's function, and a
            // different entry is picked.
            ComboBox function = Find<ComboBox>(View<IOEdit>()).First(c => c.Items.Count > 1);
            object other = function.Items.Cast<object>().First(f => f != function.SelectedItem);
            Ui(() => function.SelectedItem = other);
            // The archive's first input holds the very object chosen, not a copy.
            Assert.Same(other, form.Archive.Cfg.SubTables.Inputs.Items[0].LogicalInput);
            Assert.True(form.Archive.Changed);
            // The redrawn back panel shows the input's terminal selected again.
            Assert.Single(Find<FenteVo.NanoEdit.Shared.BackPanel.GraphicTerminal>(View<IOEdit>()), t => t.Selected);
        }

        [Fact]
        public void IntroTextLineIsEdited()
        {
            Start(example);
            Select("Intro text");
            Ui(() => Find<TextBox>(View<FenteVo.NanoEdit.Shared.IntroTextEdit.IntroTextEdit>()).First().Text = "GENSET 1");
            Assert.Equal("GENSET 1", form.Archive.Cfg.SubTables.IntroText.Lines[0].Text.Trim());
            Assert.True(form.Archive.Changed);
        }

        [Fact]
        public void ArchiveIsDownloadedFromTheSelectedController()
        {
            Controller();
            Start();
            // The toolbar download reads from the controller that the USB list points to, with no
            // dialog.
            Click("downloadToolStripButton");
            Assert.Equal(0x01020304u, form.Archive.SerialNumber);
            Assert.Equal(80m, form.Archive.Cfg.Parameters.Find(8300).DataAsDecimal);
            Assert.Contains(Find<TreeView>(form).Single().Nodes.Cast<TreeNode>(), n => n.Text == "Setpoints");
            Assert.Empty(messages);
        }

        [Fact]
        public void DownloadFromAPortWithNoControllerEndsInItsMessage()
        {
            Controller();
            // The USB device is listed, but its port has no controller file.
            File.Delete(Path.Combine(dir, "controller.xml"));
            Start();
            Click("downloadToolStripButton");
            Assert.Equal("Reading from the controller failed: The COM port is not valid.", messages.Single());
            Assert.Null(form.Archive);
        }

        [Fact]
        public void UploadBlanksABadIntroTextRefusesAnotherBranchAndCtrlShiftSkipsTheCheck()
        {
            Controller();
            Start();
            Click("downloadToolStripButton");
            form.Archive.Cfg.Parameters.Find(8300).DataAsDecimal = 95;
            // ü goes into the intro text, and the controller is replaced by one of branch 2 before
            // the upload.
            form.Archive.Cfg.SubTables.IntroText.Lines[0].Text = "T\u00fcr";
            Controller(2);
            Click("uploadToolStripButton");
            // The first message warns about the intro text and the second refuses the branch. 8300
            // still holds its old raw value.
            Assert.StartsWith("The intro text holds characters", messages[0]);
            Assert.Equal("The controller (MRS) does not take an archive of AMF.", messages[1]);
            Assert.Equal("5000", Stored(8300));

            // Holding Ctrl+Shift during the click skips the branch check. The keys are released in
            // finally so that later tests on the shared thread see none held.
            CtrlShift(true);
            try
            {
                Click("uploadToolStripButton");
            }
            finally
            {
                CtrlShift(false);
            }
            // The upload now succeeds: 8300 holds 95, and the controller's intro table no longer
            // holds the old line. The archive keeps the typed text.
            Assert.Equal("The configuration has been written to controller 1002.", messages.Last());
            Assert.Equal("5F00", Stored(8300));
            Assert.DoesNotContain("4E616E6F", Stored(65529));
            Assert.Equal("T\u00fcr", form.Archive.Cfg.SubTables.IntroText.Lines[0].Text);
        }

        [Fact]
        public void HiddenSetpointsAreReadChangedAndUploaded()
        {
            Controller();
            Start();
            // Shift+Alt H opens the hidden setpoints read from the controller, which show the
            // running hours.
            Keys(System.Windows.Forms.Keys.H);
            NumericUpDown hours = Find<NumericUpDown>(View<HiddenSetpoints>()).Single(n => n.Visible);
            Assert.Contains("Running hours", Find<Label>(View<HiddenSetpoints>()).Select(l => l.Text));
            Assert.Equal(100, hours.Value);
            // Changing the hours and uploading writes object 8206, with no dialog.
            Ui(() => hours.Value = 250);
            Click("uploadToolStripButton");
            Assert.Equal("C4090000", Stored(8206));
            Assert.Empty(messages);
        }

        [Fact]
        public void ControllerIsSwitchedToDfuModeByShiftAltSThenD()
        {
            Controller();
            Start();
            // D alone leaves the DFU switch object unchanged; S then D writes zero to it.
            Keys(System.Windows.Forms.Keys.D);
            Assert.Equal("01", Stored(24546));
            Keys(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.D);
            Assert.Equal("00000000", Stored(24546));
        }

        [Fact]
        public void FirmwareFileIsProgrammedWithNoArchiveOpenAndItsArchiveUploadedAgain()
        {
            Controller();
            string flash = Path.Combine(dir, "flash.bin");
            // The DFU list names a device with the same VID and serial number but another PID,
            // followed by the flash file that programming writes into.
            File.WriteAllText(Path.Combine(dir, "dfu.txt"), "0x1cc9 0x0016 1002 1 0x1800 0x40000 " + flash);
            Start();
            Click("downloadToolStripButton");
            // The changed setpoint travels in the custom firmware file saved next.
            form.Archive.Cfg.Parameters.Find(8300).DataAsDecimal = 95;
            Click("firmwareUpdateToolStripButton");
            Ui(() => View<FirmwareUpdate>().SelectFirwmareFile(Documents("App", "IN-NT-1.2.nfw")));
            string custom = Documents("App", "Custom.nfw");
            Answer(custom);
            Click("saveAsToolStripMenuItem");
            string other = Documents("App", "Other.nfw");
            // A copy of the custom file claiming branch 2 is refused before anything is
            // programmed, and the window stays enabled.
            File.WriteAllText(other, File.ReadAllText(custom).Replace("ApplicationBranch=\"1\"", "ApplicationBranch=\"2\""));
            Ui(() => { View<FirmwareUpdate>().RefreshFirmwares(); View<FirmwareUpdate>().SelectFirwmareFile(other); });
            Click("programFirmwareToolStripButton");
            Assert.Equal("The firmware is not for this controller.", messages.Last());
            Assert.True(form.Enabled);
            Assert.False(File.Exists(flash));

            // The first window is disposed and detached from Application.Idle before a new one
            // starts with the custom firmware file on its command line.
            Ui(() => { Application.Idle -= form.UpdateUi; form.Dispose(); });
            Start(custom);
            Ui(() => View<FirmwareUpdate>().SelectFirwmareFile(custom));
            Click("programFirmwareToolStripButton");
            // The window stays disabled while programming runs; it becomes enabled again when
            // programming ends.
            WaitUntil(() => form.Enabled);
            Assert.Equal("00000000", Stored(24546));
            var firmware = new InteliNanoFirmware();
            firmware.LoadFromXml(custom, true);
            // The flash file holds the firmware from its flash address on. The controller was
            // switched through object 24546, and the firmware file's archive was uploaded with 95.
            Assert.Equal(firmware.Firmware.ToArray(), File.ReadAllBytes(flash).Skip((int)firmware.FlashAddress).ToArray());
            Assert.Equal("5F00", Stored(8300));
            // Only the save dialog and the refusal were recorded, so the successful run showed no
            // dialog.
            Assert.Equal(2, messages.Count);
        }

        [Fact]
        public void LanguageIsSwitchedFromTheMenu()
        {
            Start();
            var language = (ToolStripMenuItem)Item("languageToolStripMenuItem");
            // Each language item carries a RegionInfo in Tag. Picking DE renames the File menu to
            // Datei.
            Ui(() => language.DropDownItems.Cast<ToolStripItem>().Single(i => ((System.Globalization.RegionInfo)i.Tag).Name == "DE").PerformClick());
            Assert.Equal("Datei", Item("fileToolStripMenuItem").Text);
            Assert.Equal("DE", form.UserTexts.SelectedRegion.Name);
        }

        [Fact]
        public void HelpIsOfferedOnlyWhereItsFileExists()
        {
            string controllerHelp = NanoEditPaths.ControllerHelp;
            // ControllerHelp is static, so it is pointed at an empty file in the temp folder and
            // restored in finally.
            NanoEditPaths.ControllerHelp = Path.Combine(dir, "InteliNano.chm");
            File.WriteAllText(NanoEditPaths.ControllerHelp, "");
            try
            {
                Start();
                // The copied suite has no Help/NanoEdit.chm yet, so application help is disabled
                // while controller help is enabled.
                Assert.False(form.ApplicationHelpExists);
                Assert.False(Item("applicationHelpToolStripMenuItem").Enabled);
                Assert.True(Item("controllerHelpToolStripMenuItem").Enabled);
                Click("controllerHelpToolStripMenuItem");
                Ui(form.Dispose);

                Directory.CreateDirectory(Path.Combine(dir, "FenteVo PC Suite", "Help"));
                // Once that help file exists under the copied suite folder, a new window enables
                // application help.
                File.WriteAllText(Path.Combine(dir, "FenteVo PC Suite", "Help", "NanoEdit.chm"), "");
                Start();
                Assert.True(Item("applicationHelpToolStripMenuItem").Enabled);
                Click("applicationHelpToolStripMenuItem");
            }
            finally
            {
                NanoEditPaths.ControllerHelp = controllerHelp;
            }
        }

        [Fact]
        public void AboutDialogShowsTheProgramsTitle()
        {
            Start();
            Click("aboutToolStripMenuItem");
            // The About dialog is modal, so its title is recorded; its text is searched among its
            // controls.
            Assert.Equal("About FenteVo.NanoEdit.Shared", messages.Single());
            Assert.Contains("www.fentevo.cz", Find<Control>(form.AboutDialog).Select(c => c.Text));
        }

        [Fact]
        public void EcuIsChosenFromTheEcuList()
        {
            // The ESF file, the controller specification and the ECU list are written where the
            // window looks for them. The list offers one engine with code 5.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(NanoEditPaths.GetEcuListName()), "engine.esf"), EngineControlUnitTests.Esf);
            File.WriteAllText(NanoEditPaths.GetContrSpecFile(), EngineControlUnitTests.ContrSpec);
            File.WriteAllText(NanoEditPaths.GetEcuListName(), "<esflist code='7' major='1' minor='0'><esfitem code='5' name='Engine' description='Diesel' major='2' minor='1' file='engine.esf'/></esflist>");
            string archive = Path.Combine(dir, "Ecu.ain");
            string table = "<SubTable Code=\"{0}\" Version=\"0\" Type=\"ReadGroupWrite\" ItemSize=\"8\" MaxItems=\"8\" Offset=\"0\">{1}</SubTable>";
            // Three J1939 sub-tables are inserted into a copy of the example archive, with no
            // engine configured yet.
            File.WriteAllText(archive, File.ReadAllText(example).Replace("</SubTables>", string.Format(table, "J1939Ecu", "<J1939Ecu EngineCode=\"0\" Name=\"\" MajorVersion=\"1\" MinorVersion=\"0\" />") +
                string.Format(table, "J1939Frames", "") + string.Format(table, "J1939Values", "") + "</SubTables>"));
            Start(archive);
            Select("Engine (ECU)");
            // Choosing the first list entry configures engine code 5 and marks the archive
            // changed, with no dialog.
            Ui(() => Find<ListBox>(View<EcuConfiguration>()).Single().SelectedIndex = 0);
            Assert.Equal("Engine configured", Find<CheckBox>(View<EcuConfiguration>()).Single().Text);
            Assert.Equal(5, form.Archive.Cfg.SubTables.ConfiguredEcu.EngineCode);
            Assert.True(form.Archive.Cfg.SubTables.ConfiguredEcu.Configured);
            Assert.Empty(messages);
            Assert.True(form.Archive.Changed);
        }
    }
}
