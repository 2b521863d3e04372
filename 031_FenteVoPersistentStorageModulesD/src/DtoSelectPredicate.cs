/*
 * Holds a filter for selecting DTOs: a target object type, a flag, and an optional predicate
 * object whose setter only accepts two-argument generic types that take an ItemDto subclass and
 * return bool.
 */
using System;

namespace FenteVo.PersistentStorageModules.Dto
{
    public class DtoSelectPredicate
    {
        private object _predicate;

        /// <summary>
        /// Type of Dto.
        /// </summary>
        public CoreObjectType TypePredicate { get; set; }

        /// <summary>
        /// Filter for additional properties.
        /// </summary>
        public object Predicate
        {
            get { return _predicate; }
            set
            {
                if (!value.GetType().IsGenericType)
                {
                    throw new NotSupportedException();
                }
                var arg = value.GetType().GetGenericArguments();
                // Func<ControllerDto, bool> passes, but Func<ItemDto, bool> is rejected because
                // IsSubclassOf excludes ItemDto itself.
                if ((arg.Length == 2) && (arg[1] == typeof (bool)) && (arg[0].IsSubclassOf(typeof (ItemDto))))
                {
                    _predicate = value;
                }
                else
                    throw new NotSupportedException();
            }
        }

        public bool IsChild { get; set; }
    }
}
