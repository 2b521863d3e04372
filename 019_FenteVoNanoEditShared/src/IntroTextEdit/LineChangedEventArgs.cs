/*
 * Carries the index of a changed line to LineCollection.Update handlers. Display treats a negative
 * index as many lines changed and repaints everything.
 */
using System;

namespace FenteVo.NanoEdit.Shared.IntroTextEdit
{
    public class LineChangedEventArgs : EventArgs
    {
        #region Private variables
        private int _index;
        #endregion

        #region Constructors
        public LineChangedEventArgs(int index)
        {
            _index = index;
        }
        #endregion
        #region Public properties
        public int Index
        {
            get { return _index; }
        }
        #endregion
    }
}
