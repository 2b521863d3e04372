using System;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Class for storage additional datas
    /// </summary>
    [Serializable]
    public class AdditionalData : ICloneable
    {
        /// <summary>
        /// Def. file ext
        /// </summary>
        public string DefaultExtension { get; set; }
        /// <summary>
        /// Name of the data
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Guid to datas
        /// </summary>
        public Guid Data { get; set; }

        /// <summary>
        /// Clone object
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // new Guid() is Guid.Empty, so this clone keeps the current Data value.
            return Clone(new Guid());
        }

        /// <summary>
        /// Clone object with new Guid
        /// </summary>
        /// <param name="newId"></param>
        /// <returns></returns>
        public AdditionalData Clone(Guid newId)
        {
            // Data is replaced only when a non-empty Guid is given.
            return new AdditionalData
                       {
                           DefaultExtension = DefaultExtension,
                           Name = Name,
                           Data = newId != Guid.Empty ? newId : Data
                       };
        }
    }
}
