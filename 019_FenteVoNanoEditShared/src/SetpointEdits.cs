/*
 * Groups SetpointEdit controls so a caller can attach or detach one AfterChange handler and
 * refresh every edit's data with a single call. SetpointEditChangeArgs carries the CfgParameter
 * that a change concerns.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Resources;
using FenteVo;


using FenteVo.NanoEdit.Controls;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared
{
    public class SetpointEditChangeArgs : EventArgs
    {
        CfgParameter _parameter;

        public SetpointEditChangeArgs(CfgParameter parameter)
        {
            this._parameter = parameter;
        }

        public CfgParameter Parameter
        {
            get { return _parameter; }
        }
    }

    public class SetpointEdits : List<SetpointEdit>
    {
        /// <summary>
        /// The handler is attached only to the edits in the list at the moment of subscription, so
        /// edits added afterwards do not receive it, and removing it affects only the current
        /// members.
        /// </summary>
        public event SetpointEdit.SetpointEditChange AfterChange
        {
            add
            {
                foreach (SetpointEdit setpointEdit in this)
                {
                    setpointEdit.AfterChange += value;
                }
            }
            remove
            {
                foreach (SetpointEdit setpointEdit in this)
                {
                    setpointEdit.AfterChange -= value;
                }
            }
        }

        /// <summary>
        /// Calls UpdateData on each edit in list order and does nothing when the list is empty.
        /// </summary>
        public void UpdateData()
        {
            foreach (SetpointEdit setpointEdit in this)
            {
                setpointEdit.UpdateData();
            }
        }


    }

}
