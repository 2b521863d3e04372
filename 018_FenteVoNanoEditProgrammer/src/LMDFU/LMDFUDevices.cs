using System;
using System.Collections.Generic;
using System.Threading;

namespace FenteVo.NanoEdit.Programmer.LMDFU
{
    /// <summary>
    /// Základní kontener na zachítnuté zařízení.
    /// </summary>
    public abstract class LMDFUDevices
    {
        #region ----- Private members -------------------------------------------------------------

        /// <summary>
        /// Seznam všech devajsů, které se skenují.
        /// </summary>
        private List<LMDFUDevice> FScanDeviceList;

        /// <summary>
        /// Seznam připojených devajsů, tj. těch, které se podařilo otevřít.
        /// </summary>
        private List<LMDFUDevice> FOnBusDeviceList;

        /// <summary>
        /// Filtrovaný seznam devajsů.
        /// FFilterDeviceList = FOnBusDeviceList - Devajsi, kteří nevyhoví kritériím filtrace. Ty se
        /// zavřou přes Close(false).
        /// Bázová třída provede ScanDevice (viz ScanDevices) a zavolá abstraktní metodu, kterou
        /// potomek implementuje na základě svých filtrů.
        /// </summary>
        private List<LMDFUDevice> FFilterDeviceList;

        /// <summary>
        /// Static, and reassigned by every constructor call, so all instances share the most
        /// recently created named mutex. The name makes it system-wide, serialising scans across
        /// processes too.
        /// </summary>
        private static Mutex FLockScan;

        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Construct & Destruct --------------------------------------------------------

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="aMaxNumScannedDevices"></param>
        public LMDFUDevices(int aMaxNumScannedDevices)
        {
            // Město myši
            FScanDeviceList = new List<LMDFUDevice>();
            FOnBusDeviceList = new List<LMDFUDevice>();
            FFilterDeviceList = new List<LMDFUDevice>();

            // Naplnit diskovou podložku ...
            for (int i = 0; i < aMaxNumScannedDevices; i++)
            {
                // Each slot is identified only by its index from 0 to aMaxNumScannedDevices - 1;
                // zero or a negative count leaves the scan list empty.
                LMDFUDevice iDevice = new LMDFUDevice(i);

                FScanDeviceList.Add(iDevice);
            }

            // Další instance, která potřebuje scanovat nevrhnou bobra
            FLockScan = new Mutex(false, "FenteVo.Programming.DFU.Devices.ScanDevices");
        }

        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Life-Cycle Methods ----------------------------------------------------------

        /// <summary>
        /// Find všeho co je veBusu
        /// </summary>
        /// <returns>Devajsy, které prošly filtrem a jsou otevřené</returns>
        public List<LMDFUDevice> ScanDevices()
        {
            // Zamko
            try
            {
                // An abandoned mutex is still acquired by this thread when the exception is
                // thrown, so the scan continues and the finally block releases it once.
                FLockScan.WaitOne();
            }
            catch (AbandonedMutexException iException)
            {
                if (iException.Mutex != null)
                {
                    // This releases the acquired ownership early, so the finally block's
                    // ReleaseMutex then throws because the mutex is no longer owned.
                    iException.Mutex.ReleaseMutex();
                }
            }

            try
            {
                // Rebuilt on every scan; the returned list is the same instance each time, so
                // earlier results change when ScanDevices is called again.
                FOnBusDeviceList.Clear();

                foreach (LMDFUDevice iDevice in FScanDeviceList)
                {
                    // Every slot is tried; indexes that fail to open are skipped silently.
                    if (iDevice.Open())
                    {
                        FOnBusDeviceList.Add(iDevice);
                    }
                }

                // Filtrace on-busu dle customisu ----------------------------------------------
                FFilterDeviceList.Clear();

                // The subclass fills the filter list and should add only items taken from the bus
                // list; anything it leaves out is closed below.
                DoFilterDevices(FOnBusDeviceList, FFilterDeviceList);

                // Čistka toho, co filtr nevydlabal - OnBus jsou všechny.
                foreach (LMDFUDevice iDevice in FOnBusDeviceList)
                {
                    if (!FFilterDeviceList.Contains(iDevice))
                    {
                        // Rejected devices are closed without reset, so a scan never restarts a
                        // device it does not keep.
                        iDevice.Close(false);
                    }
                }
            }
            catch(Exception)
            {
                // On any failure every opened device is closed, including those the filter
                // accepted, so no handle is left open by a failed scan.
                foreach (LMDFUDevice iDevice in FOnBusDeviceList)
                {
                    iDevice.Close(false);
                }

                throw;
            }
            finally
            {
                FLockScan.ReleaseMutex();
            }

            return FFilterDeviceList;
        }

        #endregion // ----- // -----------------------------------------------------------------


        #region ----- Important filtering code ----------------------------------------------------

        /// <summary>
        /// Abstraktní filtr nad devajsama:
        /// -    potomek může ponechat pouze VID FenteVo
        /// </summary>
        /// <param name="aBusDeviceList">Seznam ňůroušků, co jsou aktuálně connected</param>
        /// <param name="aFilterDeviceList">Při návratu obsahuje ňůroušky, které projely
        /// na základě implementace, potomka</param>
        protected abstract void DoFilterDevices(List<LMDFUDevice> aBusDeviceList, List<LMDFUDevice> aFilterDeviceList);

        #endregion // ----- // -----------------------------------------------------------------

    }
}
