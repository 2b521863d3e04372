/*
 * Setting FirmwareDirectory loads every firmware file in that folder into this list, reading only
 * headers. Groups then splits the list into sublists by group name.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace FenteVo.NanoEdit.Shared
{
    public class InteliNanoFirmwares : List<InteliNanoFirmware>
    {
        private string _directory;
        private void          Init()
        {
            Clear();
            // A missing folder leaves the list empty instead of throwing.
            if (!Directory.Exists(FirmwareDirectory))
                return;

            IEnumerable<string> files = Directory.EnumerateFiles(FirmwareDirectory, "*" + Extensions.Firmware);
            foreach (string fileName in files)
            {
                InteliNanoFirmware firmware = new InteliNanoFirmware();
                // Header-only load; files that fail to parse are skipped, so the list can hold
                // fewer entries than the folder has files.
                if (firmware.LoadFromXml(fileName))
                {
                    Add(firmware);
                }
            }
        }

        public  string FirmwareDirectory
        {
            get
            {
                return _directory;
            }
            set
            {
                _directory = value;
                // Any assignment, even the same path again, clears the list and reloads it from
                // disk.
                Init();
            }
        }

        public InteliNanoFirmware   FindGroup(string groupName)
        {
            foreach (InteliNanoFirmware group in this)
            {
                // Exact, case-sensitive comparison; the first match in list order is returned.
                if (group.Group.Equals(groupName))
                    return group;
            }
            return null;
        }

        /// <summary>
        /// Partitions the list by Group, keeping first-seen order: groups A, B, A give [[first,
        /// third], [second]]. Each sublist is found by FindGroup on its members. Sublists have no
        /// directory set, so they never read files themselves.
        /// </summary>
        public List<InteliNanoFirmwares>     Groups()
        {
            List<InteliNanoFirmwares> result = new List<InteliNanoFirmwares>();

            foreach (InteliNanoFirmware firmware in this)
            {
                InteliNanoFirmwares groupedFirmwares = null;
                foreach (InteliNanoFirmwares group in result)
                {
                    if (group.FindGroup(firmware.Group) != null)
                    {
                        groupedFirmwares = group;
                        break;
                    }
                }
                if (groupedFirmwares == null)
                {
                    groupedFirmwares = new InteliNanoFirmwares();
                    result.Add(groupedFirmwares);
                }
                groupedFirmwares.Add(firmware);
            }

            return result;
        }

    }
}
