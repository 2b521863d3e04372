/*
 * Shows a whole back panel, or a single connector, as child panels. Each child panel carries its
 * connector's picture as background and holds one GraphicTerminal per terminal. Each display call
 * first disposes and removes the previous child controls and forgets their terminals. Selection is
 * kept to one terminal: when a terminal reports it was selected, all others across every connector
 * are deselected before TerminalSelected is raised. TerminalInitialization gets each terminal once
 * it is placed, bound to its BackPanelTerminal and wired.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace FenteVo.NanoEdit.Shared.BackPanel
{
    /// <summary>
    /// Draws a back panel, or one connector of it, as its pictures with a GraphicTerminal on each
    /// terminal. Each new terminal is handed to TerminalInitialization; clicks come out as
    /// TerminalSelected and PictogramClicked.
    /// </summary>
    public class GraphicBackPanel : Panel
    {
        /// <summary>
        /// Flat list of the terminals of all shown connectors, in display order; used to deselect
        /// the others and exposed through Terminals.
        /// </summary>
        private readonly List<GraphicTerminal> _terminals = new List<GraphicTerminal>();

        [Description("Occurs for each terminal shown, to fill in its text and pictogram")]
        public event GraphicTerminalEventHandler TerminalInitialization;

        [Description("Occurs when the pictogram of a terminal was clicked")]
        public event GraphicTerminalEventHandler PictogramClicked;

        [Description("Occurs when a terminal was selected")]
        public event GraphicTerminalEventHandler TerminalSelected;

        public IEnumerable<GraphicTerminal> Terminals
        {
            get { return _terminals; }
        }

        /// <summary>
        /// A null panel just clears the display.
        /// </summary>
        public void DisplayBackPanel(BackPanel backPanel)
        {
            Clear();
            if (backPanel != null)
            {
                foreach (BackPanelTerminalGrop group in backPanel)
                {
                    AddGroup(group, group.Location);
                }
            }
        }

        /// <summary>
        /// The connector's own Location is ignored here and it is placed at the top-left corner.
        /// </summary>
        public void DisplayBackPanel(BackPanelTerminalGrop group)
        {
            Clear();
            AddGroup(group, new System.Drawing.Point(0, 0));
        }

        private void Clear()
        {
            // Iterates over a copy, since disposing a child control removes it from Controls and
            // would change the collection being walked.
            foreach (Control control in Controls.Cast<Control>().ToArray())
            {
                control.Dispose();
            }
            Controls.Clear();
            _terminals.Clear();
        }

        private void AddGroup(BackPanelTerminalGrop group, System.Drawing.Point location)
        {
            Panel connector = new Panel
            {
                BackgroundImage = group.Picture,
                BackgroundImageLayout = ImageLayout.None,
                Location = location,
                Size = group.Size,
            };
            Controls.Add(connector);
            foreach (BackPanelTerminal backPanelTerminal in group)
            {
                GraphicTerminal terminal = new GraphicTerminal();
                // The terminal becomes a child of the connector, so its position is relative to
                // the connector, not to this panel.
                connector.Controls.Add(terminal);
                terminal.BackPanelTerminal = backPanelTerminal;
                terminal.TerminalSelected += terminal_TerminalSelected;
                terminal.PictogramClick += terminal_PictogramClick;
                _terminals.Add(terminal);
                // Raised after the handlers are attached and the terminal is in _terminals, so a
                // handler already finds it in Terminals.
                TerminalInitialization?.Invoke(this, new GraphicTerminalEventArgs(terminal));
            }
        }

        private void terminal_TerminalSelected(object sender, TerminalSelectedEventArgs e)
        {
            // Only the other terminals are cleared; the reporting terminal keeps its own selected
            // state.
            foreach (GraphicTerminal terminal in _terminals.Where(t => t != e.Terminal))
            {
                terminal.Selected = false;
            }
            TerminalSelected?.Invoke(this, new GraphicTerminalEventArgs(e.Terminal));
        }

        private void terminal_PictogramClick(object sender, PictogramClickEventArgs e)
        {
            PictogramClicked?.Invoke(this, new GraphicTerminalEventArgs(e.Terminal));
        }
    }
}
