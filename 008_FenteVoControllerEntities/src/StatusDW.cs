using FenteVo.Cooperation;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Decoded status double word; each flag is one bit of the raw value, with the bit number at
    /// the start of its summary.
    /// </summary>
    public class StatusDW
    {
        /// <summary>
        /// 0 - Protection Level 1 is active
        /// </summary>
        public bool IsLevel1ProtectionActive { get; private set; }
        /// <summary>
        /// 1 - Protection Level 2 is active
        /// </summary>
        public bool IsLevel2ProtectionActive { get; private set; }
        /// <summary>
        /// 2 - Not confirmed Protection level 1 exists
        /// </summary>
        public bool NotConfirmedLevel1ProtectionExists { get; private set; }
        /// <summary>
        /// 3 - Not confirmed Protection level 2 exists
        /// </summary>
        public bool NotConfirmedLevel2ProtectionExists { get; private set; }
        /// <summary>
        /// 4 - InteliMains (InteliMains or IM-NT) is in ControlMode AUT
        /// </summary>
        public bool IsInteliMains { get; private set; }
        /// <summary>
        /// 5 - Genset is in HMode SBY
        /// </summary>
        public bool IsGeneratorNotReady { get; private set; }
        /// <summary>
        /// 6 - Genset is in GMode RDY
        /// </summary>
        public bool IsGeneratorReady { get; private set; }
        /// <summary>
        /// 7 - Genset is in GMode STR
        /// </summary>
        public bool IsGeneratorRunning { get; private set; }
        /// <summary>
        /// 8 - Genset is either in GMode RDY, LOD, or STP
        /// </summary>
        public bool IsGeneratorLoaded { get; private set; }
        /// <summary>
        /// 9 - MCB control is used (MCB outputs are configured)
        /// </summary>
        public bool IsMcbUsed { get; private set; }
        /// <summary>
        /// 10 - MCB is closed
        /// </summary>
        public bool IsMcbClosed { get; private set; }
        /// <summary>
        /// 11 - Synchronizing ISLAND or ISL+SPtM
        /// </summary>
        public bool IsMcbSynchronizing { get; private set; }
        /// <summary>
        /// 12 - GCB control is used (GCB outputs are configured)
        /// </summary>
        public bool IsGcbUsed { get; private set; }
        /// <summary>
        /// 13 - GCB is closed
        /// </summary>
        public bool IsGcbClosed { get; private set; }
        /// <summary>
        /// 14 - Synchronizing ISLAND or ISL+SPtM
        /// </summary>
        public bool IsGcbSynchronizing { get; private set; }
        /// <summary>
        /// 30 - Fake app detected flag has been shown
        /// </summary>
        public bool IsFakeDetectedMessageShown { get; private set; }
        /// <summary>
        /// 31 - Terminal is running in fake application mode 
        /// </summary>
        public bool IsFakeDetected { get; private set; }

        /// <summary>
        /// Bits 15 to 29 are not decoded and are ignored. For example, 0x2401 sets bits 0, 10 and
        /// 13: Level 1 protection active, MCB closed and GCB closed, with every other flag false.
        /// </summary>
        public static StatusDW Load(uint data)
        {
            // Each call builds a new snapshot; the setters are private, so the flags cannot change
            // after decoding.
            return new StatusDW()
            {
                IsLevel1ProtectionActive = BitsOperator.GetBit(data, 0),
                IsLevel2ProtectionActive = BitsOperator.GetBit(data, 1),
                NotConfirmedLevel1ProtectionExists = BitsOperator.GetBit(data, 2),
                NotConfirmedLevel2ProtectionExists = BitsOperator.GetBit(data, 3),
                IsInteliMains = BitsOperator.GetBit(data, 4),
                IsGeneratorNotReady = BitsOperator.GetBit(data, 5),
                IsGeneratorReady = BitsOperator.GetBit(data, 6),
                IsGeneratorRunning = BitsOperator.GetBit(data, 7),
                IsGeneratorLoaded = BitsOperator.GetBit(data, 8),
                IsMcbUsed = BitsOperator.GetBit(data, 9),
                IsMcbClosed = BitsOperator.GetBit(data, 10),
                IsMcbSynchronizing = BitsOperator.GetBit(data, 11),
                IsGcbUsed = BitsOperator.GetBit(data, 12),
                IsGcbClosed = BitsOperator.GetBit(data, 13),
                IsGcbSynchronizing = BitsOperator.GetBit(data, 14),
                IsFakeDetectedMessageShown = BitsOperator.GetBit(data, 30),
                IsFakeDetected = BitsOperator.GetBit(data, 31)
            };
        }
    }
}
