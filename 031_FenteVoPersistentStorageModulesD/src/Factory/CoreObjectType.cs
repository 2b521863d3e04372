namespace FenteVo.PersistentStorageModules.Dto.Factory
{
    /// <summary>
    /// Byte-backed so it fits one byte wherever it is stored. The explicit values are part of the
    /// stored form, so existing members must not be renumbered.
    /// </summary>
    public enum FactoryType : byte
    {
        FactoryStd = 0x00,
        FactoryWithFieldData = 0x01,
        FactoryPsw = 0x02,
        FactoryWithLargeFieldData = 0x03
    }

    public static class FactoryHelperClass
    {
        //! Helper method for retrieval of FactoryType by given parameter CoreObjectType.

        /*! \param [CoreObjectType] coreObjectType parameter of type CoreObjectType which specifies for what type convert is required
         *  \return [FactoryType] 
         */
        public static FactoryType GetFactoryTypeByCoreObjectType(CoreObjectType coreObjectType)
        {
            // Any kind without its own case falls to the default, so a newly added CoreObjectType
            // gets FactoryWithFieldData unless a case is added here. General files (documents of
            // any type and size) are kept and handed out as files.
            switch (coreObjectType)
            {
                case CoreObjectType.Controller:
                case CoreObjectType.Group:
                case CoreObjectType.AstArchive:
                case CoreObjectType.Manual:
                case CoreObjectType.QuickConnection:
                case CoreObjectType.Help:
                    return FactoryType.FactoryStd;
                // Connection and Password share the FactoryPsw factory.
                case CoreObjectType.Connection:
                case CoreObjectType.Password:
                    return FactoryType.FactoryPsw;
                case CoreObjectType.GeneralFile:
                    return FactoryType.FactoryWithLargeFieldData;
                default:
                    return FactoryType.FactoryWithFieldData;
            }
        }
    }
}
