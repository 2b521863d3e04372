/*
 * Lets a waiting dialog take title and detail text and report when shown.
 */
using System;

namespace FenteVo.Forms
{
    public interface IWaitingDialog
    {
        void SetTitleText(string text);

        void SetDetailText(string text);

        event EventHandler ShownWaitingDialog;
    }
}
