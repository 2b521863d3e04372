using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenteVo.NanoEdit.Configuration;
using FenteVo.NanoEdit.Shared.BackPanel;

namespace FenteVo.NanoEdit.Shared
{
	/// <summary>
	/// control back panel overview
	/// </summary>
	public partial class BackPanelOverview : UserControl
	{
		/// <summary>
		/// Occurs when user select the connector
		/// </summary>
		[Description(@"Occurs when user select the connector")]
		public event ConfigurationTreeSelectNodeEventHandler TerminalSelected;

		/// <summary>
		/// Occurs when pictogram action was performed
		/// </summary>
		[Description(@"Occurs when pictogram action was performed")]
		public event EventHandler PictogramAction;

		/// <summary>
		/// Initializes a new instance of the <see cref="BackPanelOverview"/> class
		/// </summary>
		public BackPanelOverview()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Display back panel content based on typ, group and channels.
		/// </summary>
		public void DisplayBackPanel()
		{
			if (BackPanelFile == null || Cfg == null)
				return;

			// The panel layout is chosen by the configuration's application branch.
			BackPanel.BackPanel backPanel = BackPanelFile.BackPanels.Find(Cfg.Header.ApplicationBranch);
			
			graphicBackPanel.DisplayBackPanel(backPanel);
		}

		/// <summary>
		/// Display back panel part inlcuding the input.
		/// </summary>
		/// <param name="io">The input</param>
		public void DisplayBackPanel(CfgIO io)
		{
			if (BackPanelFile == null || Cfg == null)
				return;

			BackPanel.BackPanel backPanel = BackPanelFile.BackPanels.Find(Cfg.Header.ApplicationBranch);
			if (backPanel == null)
				return;

			// Only the first group holding a terminal with this controller name is shown. Nothing
			// changes when none matches.
			foreach (BackPanelTerminalGrop group in backPanel)
				foreach (BackPanelTerminal backPanelTerminal in group)
					if (backPanelTerminal.Identifier.Equals(io.ControllerName))
					{
						graphicBackPanel.DisplayBackPanel(group);
						return;
					}
		}

		/// <summary>
		/// Update selected terminal.
		/// </summary>
		public void UpdateSelectedTerminal()
		{
			if (SelectedIO == null)
				return;

			IEnumerable<GraphicTerminal> terminalQuery =
				from terminal in graphicBackPanel.Terminals
				where terminal.BackPanelTerminal.Identifier.Equals(SelectedIO.ControllerName)
				select terminal;

			if (terminalQuery.Count() > 0)
				InitTerminal(terminalQuery.First(), SelectedIO);
		}

		/// <summary>
		/// Finds the It.Io.
		/// </summary>
		/// <param name="ioName">Name of the io.</param>
		/// <returns></returns>
		private CfgIO FindIO(string ioName)
		{
			// A missing input or output table counts as empty.
			CfgInput[] inputs =
				Cfg.SubTables.Inputs?.Items
					.Where(io => io.ControllerName.Equals(ioName))
					.ToArray();
			if (inputs == null)
				inputs = new CfgInput[0];

			CfgOutput[] outputs =
				Cfg.SubTables.Outputs?.Items
					.Where(io => io.ControllerName.Equals(ioName))
					.ToArray();
			if (outputs == null)
				outputs = new CfgOutput[0];

			// One terminal may carry both an input and an output, and the current configuration
			// group decides which is returned. For any other group value the input wins.
			if (inputs.Any() && outputs.Any())
			{
				switch (ConfigurationGrop)
				{
					case TerminalGroup.Inputs:
						return inputs.First();

					case TerminalGroup.Outputs:
						return outputs.First();
				}
			}

			if (inputs.Any())
				return inputs.First();

			if (outputs.Any())
				return outputs.First();

			return null;
		}

		/// <summary>
		/// Gets the pictogram.
		/// </summary>
		/// <param name="io">The cfg io.</param>
		/// <returns></returns>
		private Image GetPictogram(CfgIO io)
		{
			if (io is CfgInput)
			{
				CfgInput input = (CfgInput) io;
				CfgSupportedIcons.Icons iconId;
				// Curve inputs show a curve icon instead of a polarity icon. A user curve takes
				// precedence over a fixed one.
				if (input.Kind == CfgInput.InputKind.Analog)
				{
					if (input.UserCurve != null)
						iconId = CfgSupportedIcons.Icons.CurveUser;
					else if (input.FixedCurve != null)
					{
						List<CfgFixedCurve> fixedCurves = Cfg.FixedCurves.ForLogicalInput(input.LogicalInput);
						// Fixed-curve icons follow on from id 52 in the order the curves are
						// listed for this logical input, so index 2 gives id 54.
						iconId = (CfgSupportedIcons.Icons) (52 + (ushort) fixedCurves.IndexOf(input.FixedCurve));
					}
					else
						iconId = CfgSupportedIcons.Icons.CurveNone;

					return input.Cfg.SubTables.SupportedIcons.Icon(iconId).Image;
				}

				iconId = input.Negation
					? CfgSupportedIcons.Icons.InputN
					: CfgSupportedIcons.Icons.InputP;

				return input.Cfg.SubTables.SupportedIcons.Icon(iconId).Image;
			}

			if (io is CfgOutput)
			{
				CfgOutput output = (CfgOutput) io;
				CfgSupportedIcons.Icons iconId = output.Negation
					? CfgSupportedIcons.Icons.OutputN
					: CfgSupportedIcons.Icons.OutputP;
				CfgSupportedIcon icon = Cfg.SubTables.SupportedIcons.Icon(iconId);
				if (icon != null)
					return icon.Image;
			}

			return null;
		}

		/// <summary>
		/// Initlizations the terminal.
		/// </summary>
		/// <param name="terminal">The terminal.</param>
		/// <param name="io">The io.</param>
		private void InitTerminal(GraphicTerminal terminal, CfgIO io)
		{
			// Group is tested as bit flags. The terminal is grayed out when it shares no flag with
			// the group being configured.
			bool grayedOut = ((terminal.BackPanelTerminal.Group & ConfigurationGrop) == 0);

			terminal.Initialize(io.GetLogicalIo().Name, GetPictogram(io), io.Enabled, grayedOut);
		}

		/// <summary>
		/// Called when [pictogram action].
		/// </summary>
		/// <param name="io">The io.</param>
		private void OnPictogramAction(CfgIO io)
		{
			if (PictogramAction != null)
				PictogramAction(io, EventArgs.Empty);
		}

		/// <summary>
		/// Called when [terminal selected].
		/// </summary>
		/// <param name="cfgIO">Represents input or output.</param>
		private void OnTerminalSelected(CfgIO cfgIO)
		{
			if (TerminalSelected != null)
				TerminalSelected(this, new ConfigurationTreeSelectNodeEventArgs(cfgIO));
		}

		/// <summary>
		/// Perform pictogram action.
		/// </summary>
		/// <param name="io">Object</param>
		/// <return>TRUE if pictogram was changed</return>
		public bool DoPictogramAction(CfgIO io)
		{
			// Only binary inputs and outputs have a polarity to flip. Other input kinds are left
			// unchanged and false is returned.
			if (io is CfgInput && ((CfgInput) io).Kind != CfgInput.InputKind.Binary)
				return false;

			io.Negation = !io.Negation;

			// The configuration is marked changed before listeners are told, so they see the new
			// polarity.
			Cfg.Change();

			OnPictogramAction(io);

			return true;
		}

		/// <summary>
		/// Gets or sets the val configuration.
		/// </summary>
		/// <value>
		/// The val configuration.
		/// </value>
		public InteliNanoCfg Cfg { get; set; }

		/// <summary>
		/// Gets or sets the back panel file.
		/// </summary>
		/// <value>
		/// The back panel file.
		/// </value>
		public BackPanelFile BackPanelFile { get; set; }

		/// <summary>
		/// Configuration type (Inputs/Outputs)
		/// </summary>
		/// <value>
		/// The configuration grop.
		/// </value>
		public TerminalGroup ConfigurationGrop { get; set; }

		/// <summary>
		/// Gets or sets the selected io.
		/// </summary>
		/// <value>
		/// The selected io.
		/// </value>
		public CfgIO SelectedIO
		{
			get
			{
				IEnumerable<GraphicTerminal> selectedQuery =
					from terminal in graphicBackPanel.Terminals
					where terminal.Selected
					select terminal;

				// Null when no terminal is selected or the selected one has no matching IO.
				if (selectedQuery.Count() > 0)
					return FindIO(selectedQuery.First().BackPanelTerminal.Identifier);
				return null;
			}
			set
			{
				IEnumerable<GraphicTerminal> selectedQuery =
					from terminal in graphicBackPanel.Terminals
					where terminal.BackPanelTerminal.Identifier.Equals(value.ControllerName)
					select terminal;

				if (selectedQuery.Count() > 0)
				{
					// Sets the selection flag and also moves focus to the terminal.
					selectedQuery.First().Selected = true;
					selectedQuery.First().Select();
				}
			}
		}

		/// <summary>
		/// Clicked on terminal pictogram
		/// </summary>
		private void graphicBackPanel_PictogramClicked(object sender, GraphicTerminalEventArgs e)
		{
			CfgIO cfgIO = FindIO(e.Terminal.BackPanelTerminal.Identifier);
			if (cfgIO != null)
				if (DoPictogramAction(cfgIO))
					InitTerminal(e.Terminal, cfgIO);
		}

		private void graphicBackPanel_TerminalInitialization(object sender, GraphicTerminalEventArgs e)
		{
			CfgIO cfgIO = FindIO(e.Terminal.BackPanelTerminal.Identifier);
			if (cfgIO != null)
				InitTerminal(e.Terminal, cfgIO);
			else
				e.Terminal.Enabled = false;
		}

		private void graphicBackPanel_TerminalSelected(object sender, GraphicTerminalEventArgs e)
		{
			CfgIO selectedIO = FindIO(e.Terminal.BackPanelTerminal.Identifier);
			
			// Raised even when no IO matches, in which case the event carries null.
			OnTerminalSelected(selectedIO);
		}
	}
}
