using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.Factory;

namespace FenteVo.LicenceService.WebLayer
{
    /// <summary>
    /// Class for communication whit FenteVo web server
    /// </summary>
    internal static class WebComm
    {
        #region Methods
        /// <summary>
        /// Sent archive to the FenteVo web server
        /// </summary>
        /// <param name="metaData">archive meta data</param>
        /// <param name="fieldData">archive field data</param>
        /// <param name="itemType">item type - only archive can be sent</param>
        /// <returns>send is successful</returns>
        internal static bool Send(byte[] metaData, byte[] fieldData = null, CoreObjectType itemType = CoreObjectType.BufferedArchive)
        {
            try
            {
                // Without an allowed interface no request is made, and the archive stays pending.
                if (!NetworkConnectionInfo.AllowedConnectionExists())
                    return false;

                string statusReason;
                bool HasFieldData = (FactoryHelperClass.GetFactoryTypeByCoreObjectType(itemType ) == FactoryType.FactoryWithFieldData);
                bool allGood = WebCommData.SendData(out statusReason, metaData, HasFieldData, fieldData, itemType);

                // Only an expired session is retried, and only once. The retry repeats the
                // metadata upload to get a new session id.
                if (statusReason == WebCommConst.StatusSessionExpired)
                    allGood = WebCommData.SendData(out statusReason, metaData, HasFieldData, fieldData, itemType);

                return allGood;
            }

            catch
            {
                // Any exception becomes false so the worker loop keeps running.
                return false;
            }
        }
        #endregion Methods
    }
}
