using System;
using System.Threading;
using FenteVo.LicenceService.PsCommunication;
using FenteVo.LicenceService.WebLayer;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.LicenceService.LogicLayer
{
    /// <summary>
    /// Main logic class for sent data
    /// </summary>
    public class LogicDataWorker
    {
        #region Constants
        /// <summary>
        /// PS setting pid for value "DelayBetweenSent"
        /// </summary>
        private const string SettingDelayBetweenSent = "DelayBetweenSent";
        /// <summary>
        /// PS setting pid for value "DelayAddRandomTime"
        /// </summary>
        private const string SettingDelayAddRandomTime = "DelayAddRandomTime";
        /// <summary>
        /// Default value for "DelayBetweenSent"
        /// </summary>
        private static readonly TimeSpan DefaultDelayBetweenSent = new TimeSpan(0, 5, 0);
        /// <summary>
        /// Default value for "DelayAddRandomTime"
        /// </summary>
        private static readonly TimeSpan DefaultDelayAddRandomTime = new TimeSpan(0, 3, 0);
        /// <summary>
        /// Waiting delay while was make abort thread
        /// </summary>
        private static readonly TimeSpan DelayForAbortThread = new TimeSpan(0, 0, 3);
        /// <summary>
        /// Random generator for evaluate sent
        /// </summary>
        private readonly static Random RndGenerator = new Random(Thread.CurrentThread.GetHashCode());
        #endregion Constants
        #region Data
        /// <summary>
        /// How long will be waiting between send data
        /// </summary>
        private static TimeSpan _delayBetweenSent;
        /// <summary>
        /// How long (max) will be adding random time between send data
        /// </summary>
        private static int _delayAddRandomTime;

        /// <summary>
        /// Worker thread
        /// </summary>
        private Thread _actualWorker;
        #endregion Data

        #region Methods
        /// <summary>
        /// Take valued from pid setting
        /// </summary>
        private static void Prepare()
        {
            // Settings are read again on every Start. A missing setting, or one that is not a
            // TimeSpan, falls back to the defaults of 5 and 3 minutes.
            _delayBetweenSent = PsComm.GetTimeSettingsValue(SettingDelayBetweenSent) ?? DefaultDelayBetweenSent;
            // The random part is kept as whole seconds. The 3-minute default gives 180, and 90.7
            // seconds gives 90.
            Double sec = Math.Floor((PsComm.GetTimeSettingsValue(SettingDelayAddRandomTime) ?? DefaultDelayAddRandomTime).TotalSeconds);
            // Negative values and values above Int32.MaxValue become 0, which turns the random
            // part off.
            _delayAddRandomTime = ((sec > Int32.MaxValue) || (sec < 0)) ? 0 : (Int32)sec;
        }
        /// <summary>
        /// Start thread function
        /// </summary>
        /// <param name="psMode">PS bariant for server</param>
        /// <returns>is thread started</returns>
        public bool Start(CustomizationMode psMode)
        {
            // The PS client must exist before Prepare, because Prepare reads its settings through
            // it. Both run on every call, even when a worker is already running.
            PsComm.InitilazePsClient(psMode);
            Prepare();
            if (_actualWorker != null)
                return false;

            _actualWorker = new Thread(LicenceServiceWorker)
            {
                IsBackground = true
            };

            _actualWorker.Start();

            return true;
        }
        /// <summary>
        /// Stop thread function
        /// </summary>
        /// <returns></returns>
        public bool Stop()
        {
            if (_actualWorker == null)
                return false;

            try
            {
                _actualWorker.Abort();
                // Waits at most 3 seconds for the thread to end. Exceptions from abort or join are
                // ignored, and the worker is dropped either way so that Start can create a new
                // one.
                _actualWorker.Join(DelayForAbortThread);
            }

            catch
            {
            }

            _actualWorker = null;

            return true;
        }
        /// <summary>
        /// Thread logic function, sent first prepared archive and wait to next by random time
        /// </summary>
        /// <remarks>
        /// Sent only archive which is Not last archive - first archive which will not see
        /// </remarks>
        private void LicenceServiceWorker()
        {
            // At most one archive is sent per cycle. An archive is marked as sent only after a
            // successful send, so a failed one is picked again in the next cycle.
            while (true)
            {
                var bufferedArchiveId = PsComm.GetBufferedArchiveForSent();

                if (bufferedArchiveId != Guid.Empty)
                {
                    byte[] metaData, fieldData;

                    if (PsComm.GetItemData(CoreObjectType.BufferedArchive, bufferedArchiveId, out metaData, out fieldData))
                    {
                        if (WebComm.Send(metaData, fieldData))  // there are only BufferedArchive in this DataWorker
                            PsComm.SetBufferedArchiveAsSentOut(bufferedArchiveId);
                    }
                }

                // Next(n) returns 0 to n-1 seconds, so with the defaults the pause lasts from 5:00
                // to 7:59. The pause also follows empty or failed cycles.
                Thread.Sleep((_delayAddRandomTime == 0) ? _delayBetweenSent : _delayBetweenSent.Add(new TimeSpan(0, 0, RndGenerator.Next(_delayAddRandomTime))));
            }
        }
        #endregion Methods
    }
}
