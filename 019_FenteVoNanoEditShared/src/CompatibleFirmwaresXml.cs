/*
 * Loads the controller compatibility XML file and answers whether a firmware suits given hardware.
 * In normal mode the match goes by hardware id through Controllers and Controller. In DFU mode it
 * goes by the DFU product id across every controller.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace FenteVo.NanoEdit.Shared
{
    public class CompatibleFirmwaresXml
    {
        private Controllers controllers = new Controllers();
        private bool _xmlLoaded = false;

        public Controllers AllControllers
        {
            get
            {
                return controllers;
            }
        }

        /// <summary>
        /// Every load or parse error is swallowed and leaves Loaded false. A second successful load
        /// appends to the existing controllers, because Controllers.LoadFromXml does not clear the
        /// list.
        /// </summary>
        public void LoadFromFile(String fileName)
        {
            try
            {
                var xel = XElement.Load(fileName);
                controllers.LoadFromXml(xel);

                this._xmlLoaded = true;
            }
            catch { }
        }

        public CompatibleFirmware.Compatibility IsFwCompatibleDfuMode(short fwIdentifier, short fwBranch, ushort hwPidDfu)
        {
            foreach (var c in controllers)
            {
                // Hardware id is ignored here. The DFU pid and controller id must match exactly,
                // while a branch of -1 in the file accepts any fwBranch.
                var res = c.Any(x => x.PidDfu == hwPidDfu && x.ControllerId == fwIdentifier && (x.ApplicationBranch == fwBranch || x.ApplicationBranch == Controller.Undefined));
                if (res) { return CompatibleFirmware.Compatibility.Compatible; }
            }

            return CompatibleFirmware.Compatibility.InCompatible;
        }

        public CompatibleFirmware.Compatibility IsFwCompatible(short hardwareIdentification,
            short identifier, short branch, ushort pid)
        {
            var con = controllers.GetControllers(hardwareIdentification);
            // No controller with this hwid gives Unknown. If controllers exist but none accepts
            // the firmware, the result is InCompatible. A controller with no firmware entries
            // counts as accepting.
            if (con.Count > 0)
            {
                foreach (var c in con)
                {
                    if (c.IsFwCompatible(identifier, branch, pid) == CompatibleFirmware.Compatibility.Compatible)
                    {
                        return CompatibleFirmware.Compatibility.Compatible;
                    }
                }
                return CompatibleFirmware.Compatibility.InCompatible;
            }
            else
            {
                return CompatibleFirmware.Compatibility.Unknown;
            }
        }

        public Boolean Loaded { get { return this._xmlLoaded; } }

    }
}
