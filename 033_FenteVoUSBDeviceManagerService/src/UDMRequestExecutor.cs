/*
 * Turns IPC requests from clients into operations on a shared USBDeviceManager and wraps the
 * results in typed answers. ExecuteRequest picks one private handler by the request's interface
 * type. Unsupported requests and any thrown exception both become a UDMAnswerError instead of
 * propagating, so the caller receives an answer in every case. The device-list and auto-claim
 * handlers join live port devices with the COM port database status by port number, and
 * ToUDMCOMPortState maps database entries to the IPC state enum.
 */
using System;
using FenteVo.IPC;
using FenteVo.IPC.UDM;
using FenteVo.WinSystem.SystemDevices;
using FenteVo.WinSystem.COMPortDB;

namespace FenteVo.USBDeviceManagerService
{
    public class UDMRequestExecutor
    {
        private USBDeviceManager usbDeviceManager;

        public UDMRequestExecutor(USBDeviceManager usbDeviceManager)
        {
            this.usbDeviceManager = usbDeviceManager;
        }

        /// <summary>
        /// The is-checks run in order, so a request object that implements more than one of these
        /// interfaces is handled by the first match. The out parameter is assigned on every path.
        /// In the catch, that includes the full exception text, with type, message and stack trace,
        /// which goes back to the client.
        /// </summary>
        public void ExecuteRequest(IIPCRequest request, out IIPCAnswer answer)
        {
            try
            {
                if (request is IUDMRequestCOMDatabaseState)
                {
                    answer = ExecuteRequestCOMDatabaseState((IUDMRequestCOMDatabaseState)request);
                }
                else if (request is IUDMRequestUSBDeviceList)
                {
                    answer = ExecuteRequestUSBDeviceList((IUDMRequestUSBDeviceList)request);
                }
                else if (request is IUDMRequestClaimCOMDatabase)
                {
                    answer = ExecuteRequestClaimCOMDatabase((IUDMRequestClaimCOMDatabase)request);
                }
                else if (request is IUDMRequestRemoveUSBDevices)
                {
                    answer = ExecuteRequestRemoveUSBDevice((IUDMRequestRemoveUSBDevices)request);
                }
                else if (request is IUDMRequestScanForNewUSBDevices)
                {
                    answer = ExecuteRequestScanForNewUSBDevice((IUDMRequestScanForNewUSBDevices)request);
                }
                else
                {
                    answer = new UDMAnswerError(request, UDMServiceTexts.ErrorMessageRequestIsNotSupported);
                }
            }
            catch (Exception err)
            {
                answer = new UDMAnswerError(request, err.ToString());
            }
        }

        /// <summary>
        /// Builds one UDMUSBDevice per port device with its database state, plus the other devices
        /// that share its port name. Example: if devices A and B both report COM3, the COM3 group
        /// has Count 2. A's entry then lists B as a conflict, and B's entry lists A. Each conflict
        /// entry copies the outer device's port number, name and state but carries the other
        /// device's instance ID and description.
        /// </summary>
        private IUDMAnswerUSBDeviceList ExecuteRequestUSBDeviceList(IUDMRequestUSBDeviceList request)
        {
            IUDMAnswerUSBDeviceList answer = new UDMAnswerUSBDeviceList();

            // GetUSBDevices below refreshes the cached device list under the manager's lock before
            // returning it.
            SystemCOMPortStatusList comPortDbStatusList = usbDeviceManager.GetCOMPortDBStatus();
            SystemCOMPortDeviceList usbDevices = usbDeviceManager.GetUSBDevices();
            SystemCOMPortDeviceGroupList usbDeviceEqualNameGroups = usbDevices.ConvertToSystemCOMPortDeviceGroupList();
            foreach (ISystemCOMPortDevice systemCOMPortDevice in usbDevices)
            {
                // A port with no database entry yields null, which ToUDMCOMPortState maps to
                // Unknown.
                ISystemCOMPortDBItem comPortDatabaseItem = comPortDbStatusList.GetSystemCOMPortDBItem(systemCOMPortDevice.PortNumber);

                UDMCOMPortState state = ToUDMCOMPortState(comPortDatabaseItem);
                UDMUSBDevice device = new UDMUSBDevice(systemCOMPortDevice.PortNumber, systemCOMPortDevice.PortName,
                                                       state, systemCOMPortDevice.InstanceID, systemCOMPortDevice.DeviceDescription);

                SystemCOMPortDeviceGroup devicesGroup = usbDeviceEqualNameGroups.GetGroupByGroupName(systemCOMPortDevice.PortName);
                // A group of one holds only this device, so conflicts are collected only when at
                // least two devices share the name.
                if ((devicesGroup != null) && (devicesGroup.Count > 1))
                {
                    foreach (ISystemCOMPortDevice conflictDevice in devicesGroup)
                    {
                        // Comparing instance IDs skips the device itself within its own group.
                        if (conflictDevice.InstanceID != device.DeviceInstanceID)
                        {
                            UDMUSBDevice conflictUSBDevice = new UDMUSBDevice(device.COMPortNumber, device.COMPortName,
                                                                              device.COMPortState, conflictDevice.InstanceID,
                                                                              conflictDevice.DeviceDescription);
                            device.ConflictDevices.Add(conflictUSBDevice);
                        }
                    }
                }

                answer.Items.Add(device);
            }

            return answer;
        }

        /// <summary>
        /// Reports every entry of the COM port database, up to the manager's default limit of 255
        /// ports, with its number and mapped state.
        /// </summary>
        private IUDMAnswerCOMDatabaseState ExecuteRequestCOMDatabaseState(IUDMRequestCOMDatabaseState request)
        {
            SystemCOMPortStatusList comPortDbStatusList = usbDeviceManager.GetCOMPortDBStatus();
            IUDMAnswerCOMDatabaseState answer = new UDMAnswerCOMDatabaseState();

            foreach (ISystemCOMPortDBItem item in comPortDbStatusList)
            {
                answer.Items.Add(new UDMCOMDatabaseItem(item.COMPortNumber, ToUDMCOMPortState(item)));
            }

            return answer;
        }

        /// <summary>
        /// Removes devices one at a time by instance ID. An exception on one device stops the loop,
        /// leaving earlier removals in place, and ExecuteRequest turns it into an error answer.
        /// </summary>
        private IUDMAnswerRemoveUSBDevices ExecuteRequestRemoveUSBDevice(IUDMRequestRemoveUSBDevices request)
        {
            foreach (UDMUSBDevice device in request.DevicesToRemove)
            {
                usbDeviceManager.RemoveDevice(device.DeviceInstanceID);
            }

            return new UDMAnswerRemoveUSBDevices();
        }

        /// <summary>
        /// Triggers a system rescan and returns an empty answer; the scan result is not reported
        /// back.
        /// </summary>
        private IUDMAnswerScanForNewUSBDevices ExecuteRequestScanForNewUSBDevice(IUDMRequestScanForNewUSBDevices request)
        {
            usbDeviceManager.ScanForNewDevices();

            IUDMAnswerScanForNewUSBDevices answer = new UDMAnswerScanForNewUSBDevices();
            return answer;
        }

        /// <summary>
        /// With AutoClaim, claims the port of every present device whose database state is Free.
        /// Otherwise it claims only the port number given in the request, whatever its current
        /// state.
        /// </summary>
        private IUDMAnswerClaimCOMDatabase ExecuteRequestClaimCOMDatabase(IUDMRequestClaimCOMDatabase request)
        {
            if (request.AutoClaim)
            {
                SystemCOMPortStatusList comPortDbStatusList = usbDeviceManager.GetCOMPortDBStatus();
                SystemCOMPortDeviceList usbDevices = usbDeviceManager.GetUSBDevices();

                foreach (ISystemCOMPortDevice systemCOMPortDevice in usbDevices)
                {
                    ISystemCOMPortDBItem comPortDatabaseItem = comPortDbStatusList.GetSystemCOMPortDBItem(systemCOMPortDevice.PortNumber);

                    UDMCOMPortState state = ToUDMCOMPortState(comPortDatabaseItem);
                    if (state == UDMCOMPortState.Free)
                    {
                        usbDeviceManager.ClaimCOMPortDatabase(systemCOMPortDevice.PortNumber);
                        // Status is re-read after each claim, so a later device with the same port
                        // number sees the updated state rather than the stale Free entry.
                        comPortDbStatusList = usbDeviceManager.GetCOMPortDBStatus();
                    }
                }
            }
            else
            {
                usbDeviceManager.ClaimCOMPortDatabase(request.COMPortNumber);
            }

            return new UDMAnswerClaimCOMDatabase();
        }

        /// <summary>
        /// Null, and any database state other than Claimed or Free, map to Unknown.
        /// </summary>
        private UDMCOMPortState ToUDMCOMPortState(ISystemCOMPortDBItem systemCOMPortDBItem)
        {
            if (systemCOMPortDBItem != null)
            {
                switch (systemCOMPortDBItem.COMPortState)
                {
                    case SystemCOMPortDBItemState.Claimed:
                        return UDMCOMPortState.Claimed;
                    case SystemCOMPortDBItemState.Free:
                        return UDMCOMPortState.Free;
                    default:
                        break;
                }
            }

            return UDMCOMPortState.Unknown;
        }
    }
}
