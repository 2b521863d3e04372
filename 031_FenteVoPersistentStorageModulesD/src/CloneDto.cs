/*
 * Describes a saved clone: a name, description, archive name, a firmware-module flag, a creation
 * date and a list of CloneDisplay entries. It persists through the base controller DTO
 * serialization. Only one layout exists, 1.0. The serialization constructor reads the six keys
 * only when the stored MyVersion equals it, and GetDtoObjectData always writes all six after the
 * base data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.Helper;

namespace FenteVo.PersistentStorageModules.Dto
{
    [Serializable]
    public class CloneDto : ControllerIdDto, IDtoFdDateCreated
    {
        private readonly Version _currentVersion = new Version(1, 0);
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;

        public string Name { get; set; }
        public string Description { get; set; }
        public string ArchiveName { get; set; }
        public bool HasFwModule { get; set; }
        public DateTime FdDateCreated { get; set; }
        public List<CloneDisplay> Displays { get; set; }
        public override bool CanBeAlone => true;
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType => _getMaxParentType;

        public CloneDto()
        {
            Init();
            MyVersion = _currentVersion;
        }
        public CloneDto(Guid id) : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }
        
        
        public CloneDto(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Init only builds the empty parent map. Displays is not created here, so it stays
            // null when the stream version does not match.
            Init();
            if (MyVersion == _currentVersion)
            {
                Name = info.GetString("Name");
                Description = info.GetString("Description");
                ArchiveName = info.GetString("ArchiveName");
                HasFwModule = info.GetBoolean("HasFwModule");
                FdDateCreated = info.GetDateTime("FdDateCreated");
                Displays = (List<CloneDisplay>) info.GetValue("Displays", typeof(List<CloneDisplay>));
                
            }

            // Stamps 1.0 onto the instance whether or not the fields were read.
            MyVersion = _currentVersion;
        }

        private void Init()
        {
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>();
        }

        public override bool UpdateMe(object item)
        {
            // Null or any other type returns false without touching this instance.
            if (!(item is CloneDto dto)) return false;

            Name = dto.Name;
            Description = dto.Description;
            ArchiveName = dto.ArchiveName;
            HasFwModule = dto.HasFwModule;
            FdDateCreated = dto.FdDateCreated;
            // Both instances now share one Displays list.
            Displays = dto.Displays;

            UpdateContrId(dto);
            base.UpdateMe(dto);
            return true;
        }

        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data goes first, and the six keys added after it are the ones the
            // serialization constructor reads back.
            base.GetDtoObjectData(info, context);
            info.AddValue("Name", Name);
            info.AddValue("Description", Description);
            info.AddValue("ArchiveName", ArchiveName);
            info.AddValue("HasFwModule", HasFwModule);
            info.AddValue("FdDateCreated", FdDateCreated);
            info.AddValue("Displays", Displays);
        }
    }
}
