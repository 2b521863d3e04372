/*
 * Keeps a cached list of COM port devices reconciled with the system's current PORTS devices. It
 * also forwards removal, rescan and port-claim calls to system helpers. Refresh updates the cache
 * under a private lock. GetUSBDevices refreshes before returning the list, so callers receive the
 * cached objects as of that refresh.
 */
using System;
using System.Collections.Generic;
using FenteVo.WinSystem.SystemDevices;
using FenteVo.WinSystem.COMPortDB;

namespace FenteVo.USBDeviceManagerService
{
    public class USBDeviceManager
    {
        private object thisLock = new Object();
        private SystemCOMPortDeviceList usbDevices;
        /// <summary>
        /// Never assigned in this class, so it stays false and new entries are created without
        /// reading driver info.
        /// </summary>
        private bool readDeviceDriverInfo;

        /// <summary>
        /// Reconciles the cache in three steps, working on a copy. Devices already cached, matched
        /// by instance ID, get their port name and number updated. Unknown devices are created and
        /// added. Entries the system no longer reports are removed. Example: cache {A, B} and
        /// system {B, C} give B updated, C added and A removed, leaving {B, C}.
        /// </summary>
        private void RefreshUSBDeviceList()
        {
            if (usbDevices == null)
            {
                usbDevices = new SystemCOMPortDeviceList();
            }

            SystemCOMPortDeviceList systemDevices = SystemDevices.GetPORTSDeviceList(false, 0);

            SystemCOMPortDeviceList oldUSBDevices = new SystemCOMPortDeviceList(usbDevices);
            foreach (ISystemCOMPortDevice device in systemDevices)
            {
                ISystemCOMPortDevice oldDevice = oldUSBDevices.FindDeviceByDeviceID(device.InstanceID);
                if (oldDevice != null)
                {
                    oldDevice.PortName = device.PortName;
                    oldDevice.PortNumber = device.PortNumber;
                }
                else
                {
                    ISystemCOMPortDevice newDevice = null;

                    // The callback cancels enumeration after the first entry it receives. If no
                    // entry arrives, newDevice stays null and the device is skipped until a later
                    // refresh.
                    SystemDevices.GetPORTSDeviceEntry(device.InstanceID, delegate(SystemDeviceEntryArgs args)
                    {
                        args.ReadDriverInfoData = readDeviceDriverInfo;
                        newDevice = SystemDevices.CreateSystemCOMPortDevice(args);
                        args.Cancel = true;
                    });

                    if (newDevice != null)
                    {
                        oldUSBDevices.Add(newDevice);
                    }
                }
            }

            // Removals are collected first and applied afterwards, so the list being iterated is
            // not modified mid-iteration.
            SystemCOMPortDeviceList devicesToRemove = new SystemCOMPortDeviceList();
            foreach (ISystemCOMPortDevice device in oldUSBDevices)
            {
                if (systemDevices.FindDeviceByDeviceID(device.InstanceID) == null)
                {
                    devicesToRemove.Add(device);
                }
            }
            foreach (ISystemCOMPortDevice device in devicesToRemove)
            {
                oldUSBDevices.Remove(device);
            }

            // The cache is swapped only once the copy is complete, so an exception partway through
            // leaves the previous list in place.
            usbDevices = oldUSBDevices;
        }

        public void Refresh()
        {
            lock (thisLock)
            {
                RefreshUSBDeviceList();
            }
        }

        public SystemCOMPortDeviceList GetUSBDevices()
        {
            Refresh();
            return usbDevices;
        }

        /// <summary>
        /// Reads the database anew on each call; the result is neither cached nor taken under the
        /// lock.
        /// </summary>
        public SystemCOMPortStatusList GetCOMPortDBStatus(byte maxCOMPorts = 255)
        {
            return SystemCOMPortDB.GetCOMPortStatusList(maxCOMPorts);
        }

        public void RemoveDevice(string deviceInstanceID)
        {
            SystemDevices.RemoveDevice(deviceInstanceID);
        }

        public void ScanForNewDevices()
        {
            SystemDevices.ConfigurationManagerScanForNewDevices();
        }

        public void ClaimCOMPortDatabase(int comPortNumber)
        {
            SystemCOMPortDB.ClaimPort(comPortNumber);
        }
    }
}
