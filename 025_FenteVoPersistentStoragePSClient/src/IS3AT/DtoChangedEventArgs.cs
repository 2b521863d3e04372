using System;
using System.Collections.Generic;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
    /// <summary>
    /// Event args with DTO changes content.
    /// </summary>
    /// <typeparam name="T">DTO object type.</typeparam>
    public class DtoChangedEventArgs<T> : EventArgs where T : class
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="DtoChangedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="changedObject">Instance of a changed DTO object.</param>
        protected DtoChangedEventArgs(T changedObject)
        {
            // A single changed object is wrapped, so ChangedObjects always has at least one entry,
            // even when that entry is null.
            ChangedObjects = new List<T> { changedObject };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DtoChangedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="changedDtoObjects">List of DTO objects changed .</param>
        protected DtoChangedEventArgs(IList<T> changedDtoObjects)
        {
            // The caller's list is kept as given and is not copied.
            ChangedObjects = changedDtoObjects;
        }
        
        /// <summary>
        /// Changed DTO objects.
        /// </summary>
        public IList<T> ChangedObjects { get; }
    }
}
