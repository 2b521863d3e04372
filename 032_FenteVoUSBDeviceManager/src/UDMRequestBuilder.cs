/*
 * Builds the IPC requests the packages send: device removal, COM database claims, a scan for new
 * devices and a device list query. Only the removal request reads manager state, using the
 * manager's cached device list; the others just fill fixed fields.
 */
using System;
using System.Collections.Generic;
using FenteVo.IPC;
using FenteVo.IPC.UDM;

namespace FenteVo.USBDeviceManager
{
    public class UDMRequestBuilder
    {
        private USBDeviceManager usbDeviceManager;

        public UDMRequestBuilder(USBDeviceManager usbDeviceManager)
        {
            this.usbDeviceManager = usbDeviceManager;
        }           

        /// <summary>
        /// Groups each device that has conflicts with its conflict devices and queues that group's
        /// FenteVo members for removal, keeping one when the whole group is FenteVo. Devices
        /// already placed in a group are skipped by instance ID.
        /// </summary>
        public IUDMRequestRemoveUSBDevices CreateRequestForRemoveAllFenteVoUSBDevicesInConflict()
        {
            IUDMRequestRemoveUSBDevices request = new UDMRequestRemoveUSBDevices();

            IUDMAnswerUSBDeviceList totalDeviceList = usbDeviceManager.USBDeviceList;
            IUDMAnswerUSBDeviceList deviceListToRemove = new UDMAnswerUSBDeviceList();
            IUDMAnswerUSBDeviceList deviceListRemoved = new UDMAnswerUSBDeviceList();

            foreach (UDMUSBDevice totalDevice in totalDeviceList.Items)
            {
                if (FindUSBDeviceByDeviceInstanceID(deviceListRemoved, totalDevice.DeviceInstanceID) == null && totalDevice.ConflictDevices.Count > 0)
                {
                    // Create new device list which contains this device and all conflict devices to this device
                    IUDMAnswerUSBDeviceList conflictDeviceList = new UDMAnswerUSBDeviceList();
                    conflictDeviceList.Items.AddRange(totalDevice.ConflictDevices);
                    conflictDeviceList.Items.Add(totalDevice);

                    IUDMAnswerUSBDeviceList conflictFenteVoDeviceList = new UDMAnswerUSBDeviceList();
                    foreach (UDMUSBDevice conflictDevice in conflictDeviceList.Items)
                    {
                        if (usbDeviceManager.IsFenteVoDevice(conflictDevice))
                        {
                            conflictFenteVoDeviceList.Items.Add(conflictDevice);
                        }
                    }
                    
                    // If all of conflict device are FenteVo device, we prefer to leave first conflict devcie instead of all
                    if (conflictFenteVoDeviceList.Items.Count == conflictDeviceList.Items.Count)
                    {
                        // Example: FenteVo device A conflicts with FenteVo device B, so the group
                        // is [B, A] and both are FenteVo; index 0 (B) is dropped and only A is
                        // removed. If B were not FenteVo, the FenteVo list [A] would count 1
                        // against 2, and A would be removed.
                        conflictFenteVoDeviceList.Items.RemoveAt(0);
                    }

                    deviceListToRemove.Items.AddRange(conflictFenteVoDeviceList.Items);
                    // Every group member, FenteVo or not, is marked as handled, so when B comes up
                    // later in the outer loop its group is not built again.
                    deviceListRemoved.Items.AddRange(conflictDeviceList.Items);
                }
            }

            request.DevicesToRemove = deviceListToRemove.Items;
            return request;
        }

        public IUDMRequestClaimCOMDatabase CreateRequestForAutoClaimCOMDatabase()
        {
            IUDMRequestClaimCOMDatabase request = new UDMRequestClaimCOMDatabase();
            // COMPortNumber is left unset here; the single-port variant below sets AutoClaim false
            // with an explicit port.
            request.AutoClaim = true;
            return request;
        }

        public IUDMRequestClaimCOMDatabase CreateRequestForClaimSingleCOMDatabase(int comPortNumber)
        {
            IUDMRequestClaimCOMDatabase request = new UDMRequestClaimCOMDatabase();
            request.AutoClaim = false;
            request.COMPortNumber = comPortNumber;
            return request;
        }

        public IUDMRequestScanForNewUSBDevices CreateRequestForScanForNewDevices()
        {
            IUDMRequestScanForNewUSBDevices request = new UDMRequestScanForNewUSBDevices();
            return request;
        }

        public IUDMRequestUSBDeviceList CreateRequestForUSBDeviceList()
        {
            IUDMRequestUSBDeviceList request = new UDMRequestUSBDeviceList();
            return request;
        }

        private UDMUSBDevice FindUSBDeviceByDeviceInstanceID(IUDMAnswerUSBDeviceList deviceList, string deviceInstanceID)
        {
            try
            {
                // Any exception during the search yields null, the same result as no match.
                return deviceList.Items.Find(delegate(UDMUSBDevice dev) { return dev.DeviceInstanceID.Equals(deviceInstanceID); });
            }
            catch
            {
            }

            return null;
        }
    }
}
