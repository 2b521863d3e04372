/*
 * Declares the handler signatures for back panel events: terminal events, background painting,
 * terminal selection and pictogram clicks, each taking the sender first.
 */
using System;

namespace FenteVo.NanoEdit.Shared.BackPanel
{
    #region Public delegates

    public delegate void GraphicTerminalEventHandler(Object sender, GraphicTerminalEventArgs e);
    public delegate void PaintBackgroundEventHandler(Object sender, System.Windows.Forms.PaintEventArgs e);
    public delegate void TerminalSelectedEventHanldler(Object sender, TerminalSelectedEventArgs e);
    public delegate void PictogramClickEventHandler(Object sender, PictogramClickEventArgs e);

    #endregion
}
