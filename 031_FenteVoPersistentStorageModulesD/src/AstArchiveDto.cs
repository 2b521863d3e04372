/*
 * Describes a named group of archives, held as a list of Guids, together with a version and
 * creation and modification dates. It persists through the base item serialization with a
 * versioned key layout. Reads and writes are split into two blocks handed to
 * SpecificVersionUpdate. FdDateModified is tied to 1.1.0 only, while name, archive list, version
 * and creation date are tied to both 1.0 and 1.1.0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.Helper;

namespace FenteVo.PersistentStorageModules.Dto
{
    [Serializable]
    public class AstArchiveDto : ItemDto, IDtoFdDateCreated, IDtoFdDateModified
    {
        private static readonly Version Version1 = new Version(1, 0);
        private readonly Version _currentVersion = new Version(1, 1, 0);
        
        private SerializableDictionary<CoreObjectType, int> _getMaxParentType;
        public string Name { get; set; }
        public List<Guid> Archives { get; set; }
        public Version AstVersion { get; set; }
        public DateTime FdDateCreated { get; set; }
        public override bool CanBeAlone => true;
        public override SerializableDictionary<CoreObjectType, int> GetMaxParentType => _getMaxParentType;
        public DateTime FdDateModified { get; set; }

        public AstArchiveDto()
        {
            Init();
            MyVersion = _currentVersion;
        }

        public AstArchiveDto(Guid id) : base(id)
        {
            Init();
            MyVersion = _currentVersion;
        }

        public AstArchiveDto(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Init sets defaults first, including FdDateCreated as the current local time, which
            // stays unless the stream read replaces it.
            Init();
            SpecificVersionUpdate(() =>
            {
                FdDateModified = info.GetDateTime("FdDateModified");
            }, MyVersion, _currentVersion);
            
            SpecificVersionUpdate(() =>
            {
                Name = info.GetString("Name");
                Archives = (List<Guid>) info.GetValue("Archives", typeof(List<Guid>));
                AstVersion = (Version) info.GetValue("AstVersion", typeof(Version));
                FdDateCreated = info.GetDateTime("FdDateCreated");
            }, MyVersion, Version1, _currentVersion);

            // Marks the instance as 1.1.0 after reading, so later saves use the current layout by
            // default.
            MyVersion = _currentVersion;
        }

        private void Init()
        {
            Name = string.Empty;
            Archives = new List<Guid>();
            AstVersion = null;
            FdDateCreated = DateTime.Now;
            _getMaxParentType = new SerializableDictionary<CoreObjectType, int>
            {
                {CoreObjectType.Customer, 1},
                {CoreObjectType.Configuration, 1}
            };
        }

        public override bool UpdateMe(object inputItem)
        {
            try
            {
                // A wrong type throws InvalidCastException here, and null passes the cast but
                // throws on item.Name; both are caught and return false. If base.UpdateMe throws,
                // the fields already assigned stay changed and false is returned.
                var item = (AstArchiveDto) inputItem;
                Name = item.Name;
                // Shares the other instance's list rather than copying its entries.
                Archives = item.Archives;
                AstVersion = item.AstVersion;
                FdDateCreated = item.FdDateCreated;
                FdDateModified = item.FdDateModified;
                base.UpdateMe(item);
                return true;
            }
            catch
            {
                return false;
            }
        }


        public override void GetDtoObjectData(SerializationInfo info, StreamingContext context)
        {
            var version = _currentVersion;
            // A ContextInfo DtoVersion at or below 1.1.0 replaces the version passed on, for
            // example 1.0. A higher or null one is ignored.
            if (context.Context is ContextInfo result && result.DtoVersion != null && result.DtoVersion <= _currentVersion)
            {
                version = result.DtoVersion;
            }
            
            SpecificVersionUpdate(() =>
            {
                info.AddValue("FdDateModified", FdDateModified);
            }, version, _currentVersion);
            
            SpecificVersionUpdate(() =>
            {
                info.AddValue("Name", Name);
                info.AddValue("Archives", Archives);
                info.AddValue("AstVersion", AstVersion);
                info.AddValue("FdDateCreated", FdDateCreated);
            }, version, Version1, _currentVersion);
        }
    }
}
