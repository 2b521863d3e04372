/*
 * Filters untyped record lists for one DTO type T and holds a BinaryFormatter whose streaming
 * context carries T's version. The constructor builds a throwaway T to read MyVersion.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient
{
    #region Special classes ans interfaces

    internal class SelectFactory<T> : ISelectFactory where T : ItemDto
    {
        public SelectFactory()
        {
            // T needs a public parameterless constructor; otherwise Activator throws.
            var tmp = (T) System.Activator.CreateInstance(typeof(T));

            ActualVersion = tmp?.MyVersion;
            var ctx = new ContextInfo
            {
                WcfSerialization = true, DtoVersion = ActualVersion,
            };
            var context = new StreamingContext(StreamingContextStates.All, ctx);

            MaxVersionSerializator = new BinaryFormatter(null, context);
        }

        public System.Version ActualVersion { get; private set; }
        public BinaryFormatter MaxVersionSerializator { get; private set; }

        /// <summary>
        /// Null or empty input is returned as is. The predicate must be exactly
        /// Func&lt;ItemDto,bool&gt; or Func&lt;T,bool&gt;; any other type gives null. Every element
        /// is cast to T, so a non-T element throws.
        /// </summary>
        public List<object> ApplyPredicate(List<object> collection, object predObject)
        {
            if (collection == null || collection.Count == 0) return collection;

            System.Func<T, bool> preItem;
            if (predObject.GetType() == typeof(System.Func<ItemDto, bool>))
            {
                // Allowed by delegate contravariance, since T derives from ItemDto.
                preItem = (System.Func<ItemDto, bool>) predObject;
            }
            else if (predObject.GetType() == typeof(System.Func<T, bool>))
            {
                preItem = (System.Func<T, bool>) predObject;
            }
            else return null;

            return collection.Where(p => preItem((T) p)).ToList();
        }
    }
    #endregion /////////////////////////////////////////////////////////////////
}
