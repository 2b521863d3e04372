using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.Properties;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// This class defines class of source object with abstract methods for universal use in persistent storage
    /// </summary>
    [Serializable]
    public abstract class ItemDto : ISerializable
    {
        /// <summary>
        /// Can be item alone (ControllerGradient) or is it direct part/child of another item?
        /// </summary>
        public abstract bool CanBeAlone { get; }

        /// <summary>
        /// Contains max count of parents for each type of CoreObjectType
        /// </summary>
        public abstract SerializableDictionary<CoreObjectType, int> GetMaxParentType { get; }

        /// <summary>
        /// Instanced item identifier
        /// </summary>
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Dictionary, which contains all parents directly above 1st level of item itself
        /// </summary>
        public SerializableDictionary<CoreObjectType, List<Guid>> Parents
        {
            get { return _parents; }
            set { _parents = value; }
        }

        /// <summary>
        /// Dictionary, which contains all childs directly below 1st level of item itself
        /// </summary>
        public SerializableDictionary<CoreObjectType, List<Guid>> Childs
        {
            get { return _childs; }
            set { _childs = value; }
        }

        /// <summary>
        /// Version of source DTO 
        /// </summary>
        public Version ItemDtoVersion { get; private set; }

        /// <summary>
        /// Version of this specific DTO
        /// </summary>
        public Version MyVersion { get; protected set; }

        /// <summary>
        /// Date when item was first time stored to storage
        /// </summary>
        public DateTime StorageCreateDateUtc { get; set; }

        /// <summary>
        /// Date when item was last time stored to storage
        /// </summary>
        public DateTime StorageModifiedDateUtc { get; set; }

        public bool IsDefault { get; set; }

        public bool IsUnique { get; set; }

        /// <summary>
        /// Declaration of item with his current version
        /// </summary>
        private readonly Version _currentItemDtoVersion = new Version(1, 0);
        private Guid _id;
        private SerializableDictionary<CoreObjectType, List<Guid>> _parents;
        private SerializableDictionary<CoreObjectType, List<Guid>> _childs;

        /// <summary>
        /// Empty ctor for creating new DTO
        /// </summary>
        protected ItemDto()
        {
            // New items get a fresh Id. MyVersion is left for the subclass to set.
            _id = Guid.NewGuid();
            Parents = new SerializableDictionary<CoreObjectType, List<Guid>>();
            Childs = new SerializableDictionary<CoreObjectType, List<Guid>>();
            ItemDtoVersion = _currentItemDtoVersion;
            IsDefault = false;
        }

        /// <summary>
        /// Ctor for write new DTO with new id 
        /// </summary>
        /// <param name="id"></param>
        protected ItemDto(Guid id)
            : this()
        {
            // Replaces the Guid created by the chained constructor.
            _id = id;
            ItemDtoVersion = _currentItemDtoVersion;
        }

        /// <summary>
        /// deserialization ctor
        /// </summary>
        /// <param name="info">serialization information</param>
        /// <param name="context">streaming context</param>
        protected ItemDto(SerializationInfo info, StreamingContext context)
        {
            // Both versions are read before anything else. Subclasses check MyVersion themselves
            // after this constructor returns.
            ItemDtoVersion = (Version)info.GetValue("ItemDtoVersion", typeof(Version));
            MyVersion =  (Version)info.GetValue("MyVersion", typeof(Version));

            // This constructor does not chain to the parameterless one. On a version mismatch Id
            // stays Guid.Empty and Parents and Childs stay null.
            if (ItemDtoVersion.Equals(_currentItemDtoVersion))
            {
                Id = (Guid)info.GetValue("Id", typeof(Guid));
                Parents = (SerializableDictionary<CoreObjectType, List<Guid>>)info.GetValue("Parents", typeof(SerializableDictionary<CoreObjectType, List<Guid>>));
                Childs = (SerializableDictionary<CoreObjectType, List<Guid>>)info.GetValue("Childs", typeof(SerializableDictionary<CoreObjectType, List<Guid>>));
                StorageCreateDateUtc = (DateTime)info.GetValue("StorageCreateDateUtc", typeof(DateTime));
                StorageModifiedDateUtc = (DateTime)info.GetValue("StorageModifiedDateUtc", typeof(DateTime));
                IsDefault = info.GetBoolean("IsDefault");
                IsUnique = info.GetBoolean("IsUnique");
            }
        }

        /// <summary>
        /// Method for updating DTO object by other object
        /// </summary>
        /// <param name="item"></param>
        /// <returns>true: successs / false: cannot update</returns>
        public virtual bool UpdateMe(object item)
        {
            var inDto = item as ItemDto;

            if (inDto != null)
            {
                // Only IsDefault and IsUnique are copied; Id, links and storage dates are kept.
                // Null or a non-ItemDto gives false.
                IsDefault = inDto.IsDefault;
                IsUnique = inDto.IsUnique;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Method for validating list on null (0 count with empty list and null list)
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        protected static int Count(List<Guid> list)
        {
            // Null and an empty list both give 0.
            return list != null ? list.Count : 0;
        }

        /// <summary>
        /// Method for checking entering enum type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        protected static T CheckEnum<T>(T value) where T : struct, IConvertible
        {
            // The struct, IConvertible constraint also admits non-enum types such as int, so this
            // is checked at run time.
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException(string.Format(Resources.EnumException, typeof(T)));
            }
            // Undefined values fall back to default(T). Combined flag values that are not
            // themselves members also count as undefined.
            return Enum.IsDefined(typeof(T), value) ? value : default(T);
        }

        /// <inheritdoc />
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", _id);
            info.AddValue("ItemDtoVersion", ItemDtoVersion, typeof(Version));

            // Without a ContextInfo the real MyVersion is written. With one, a requested version
            // that is null or newer than MyVersion is written as 1.0; otherwise the requested
            // version is written. Example: MyVersion 1.1.0 with 1.0.1 requested writes 1.0.1,
            // while 2.0 requested writes 1.0.
            var ctx = context.Context as ContextInfo;
            if (ctx == null)
            {
                info.AddValue("MyVersion", MyVersion);
            }
            else
            {
                if (ctx.DtoVersion == null || ctx.DtoVersion > MyVersion)
                {
                    info.AddValue("MyVersion", new Version(1, 0));
                }
                else // ctx.DtoVersion <= this.MyVersion
                {
                    info.AddValue("MyVersion", ctx.DtoVersion);
                }
            }

            info.AddValue("Parents", Parents);
            info.AddValue("Childs", Childs);
            info.AddValue("StorageCreateDateUtc", StorageCreateDateUtc);
            info.AddValue("StorageModifiedDateUtc", StorageModifiedDateUtc);
            info.AddValue("IsDefault", IsDefault);
            info.AddValue("IsUnique", IsUnique);

            // Subclass values go last into the same info, so their keys must not clash with the
            // ones above.
            GetDtoObjectData(info, context);
        }

        /// <inheritdoc />
        public abstract void GetDtoObjectData(SerializationInfo info, StreamingContext context);

        /// <summary>
        /// Specific version update by some of versions without problem with database upgrade
        /// </summary>
        /// <param name="updateMethod"></param>
        /// <param name="v"></param>
        /// <param name="versions"></param>
        public static void SpecificVersionUpdate(Action updateMethod, Version v, params Version[] versions)
        {
            // A null list means nothing runs.
            if (versions == null)
            {
                return;
            }
            // Versions compare with ==, so the number of components matters: 1.0 and 1.0.0 are not
            // equal. Example: v 1.0.1 with versions 1.0.1 and 1.0.2 runs updateMethod once.
            if (versions.Any(version => version == v))
            {
                updateMethod();
            }
        }
    }
}
