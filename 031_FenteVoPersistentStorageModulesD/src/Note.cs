using System;
using System.Collections.Generic;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Class for storage note
    /// </summary>
    [Serializable]
    public class Note : ICloneable
    {
        /// <summary>
        /// ctor
        /// </summary>
        public Note()
        {
            // Only Id is set. Both dates start as DateTime.MinValue, so IsEdited stays false until
            // they differ.
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Date created note
        /// </summary>
        public DateTime CreateDateTime { get; set; }
        /// <summary>
        /// Date note modified
        /// </summary>
        public DateTime ModifiedDateTime { get; set; }
        /// <summary>
        /// Check if was modifield
        /// </summary>
        public bool IsEdited { get { return CreateDateTime.CompareTo(ModifiedDateTime) != 0; } }
        /// <summary>
        /// Name note
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Description modifield
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Name user created or modifield note
        /// </summary>
        public string User { get; set; }
        /// <summary>
        /// Id note
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// List of additional datas Guids with DefaultExt extensions
        /// </summary>
        public List<AdditionalData> AdditionalDataList { get; set; }

        /// <summary>
        /// Add AdditionalData to adittional note list
        /// </summary>
        /// <param name="additionalData"></param>
        public void AddAdditionalDataToList(AdditionalData additionalData)
        {
            if (AdditionalDataList == null)
            {
                // The list is created on first add. There is no duplicate check, so the same Data
                // Guid can appear more than once.
                AdditionalDataList = new List<AdditionalData>();
            }
            AdditionalDataList.Add(additionalData);
        }

        /// <summary>
        /// Remove AdditionalData from list by data from data
        /// </summary>
        /// <param name="dataId"></param>
        /// <returns></returns>
        public bool RemoveFromAdditionalDataListByDataId(Guid dataId)
        {
            // Removes every entry with that Data Guid. Returns false when the list is null or
            // nothing matched.
            if (AdditionalDataList != null && AdditionalDataList.RemoveAll(p => p.Data == dataId) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Update AditionalData item
        /// </summary>
        /// <param name="additionalData"></param>
        /// <returns></returns>
        public bool UpdateAdditionalData(AdditionalData additionalData)
        {
            if (AdditionalDataList != null && additionalData != null)
            {
                if (AdditionalDataList.Exists(p => p.Data == additionalData.Data))
                {
                    // All entries with the same Data Guid are replaced by a single one appended at
                    // the end, so the list order changes.
                    AdditionalDataList.RemoveAll(p => p.Data == additionalData.Data);
                    AdditionalDataList.Add(additionalData);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Update clone note info
        /// </summary>
        /// <param name="n"></param>
        public void UpdateMe(Note n)
        {
            // The list reference is taken over, not copied. ModifiedDateTime takes the local time,
            // which makes IsEdited true unless it equals CreateDateTime. Id and CreateDateTime are
            // kept.
            AdditionalDataList = n.AdditionalDataList;
            ModifiedDateTime = DateTime.Now;
            Description = n.Description;
            Name = n.Name;
            User = n.User;
        }
        /// <summary>
        /// Make Clone for storage or return
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Shallow copy: the clone keeps the same Id and shares the same AdditionalDataList
            // instance.
            return new Note
            {
                AdditionalDataList = AdditionalDataList,
                CreateDateTime = CreateDateTime,
                Description = Description,
                Id = Id,
                ModifiedDateTime = ModifiedDateTime,
                Name = Name,
                User = User
            };
        }
    }
}
