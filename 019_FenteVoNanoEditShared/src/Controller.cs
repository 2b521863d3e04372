/*
 * Holds the firmware entries listed under one controller element, together with that controller's
 * hardware id, and decides whether a firmware id, branch and product id match any entry.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace FenteVo.NanoEdit.Shared
{
    public class Controller : List<CompatibleFirmware>
    {
        public const short Undefined = -1;

        public CompatibleFirmware.Compatibility IsFwCompatible(short identifier, short branch, ushort pid)
        {
            foreach (var list in this)
            {
                // An entry matches when its controller id equals identifier or is -1, its branch
                // equals branch or is -1, and its pid equals pid or is 0. For example, an entry
                // with id 5, branch -1 and pid 0 accepts id 5 with any branch and any pid.
                if ((list.ControllerId == identifier && list.ApplicationBranch == branch && list.Pid == pid)
                    || (list.ControllerId == identifier && list.ApplicationBranch == branch && (list.Pid == CompatibleFirmware.UndefinedPid || list.Pid == pid))
                    || (list.ControllerId == identifier && list.ApplicationBranch == Undefined && (list.Pid == CompatibleFirmware.UndefinedPid || list.Pid == pid))
                    || (list.ControllerId == Undefined && list.ApplicationBranch == branch && (list.Pid == CompatibleFirmware.UndefinedPid || list.Pid == pid))
                    || (list.ControllerId == Undefined && list.ApplicationBranch == Undefined && (list.Pid == CompatibleFirmware.UndefinedPid || list.Pid == pid))
                    )
                {
                    return CompatibleFirmware.Compatibility.Compatible;
                }
            }

            // A controller with no firmware entries accepts every firmware.
            return Count == 0 ? CompatibleFirmware.Compatibility.Compatible : CompatibleFirmware.Compatibility.InCompatible;
        }

        public void LoadFromXml(XElement element)
        {
            // Drops entries from an earlier load, so reloading replaces the list rather than
            // appending to it.
            Clear();

            try
            {
                Hwid = (short)element.Attribute("hwid");
            }
            catch
            {
                Hwid = Undefined;
            }

            var elements = element.Elements("firmware");

            foreach (var el in elements)
            {
                var firmware = new CompatibleFirmware();
                firmware.LoadFromXml(el);
                Add(firmware);
            }
        }

        public short Hwid { get; private set; }
    }
}
