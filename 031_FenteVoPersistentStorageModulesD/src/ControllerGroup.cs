using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Represents a group of controllers consisting of other groups and controllers.
    /// </summary>
    [Serializable]
    public class ControllerGroup : ISerializable
    {
        /// <summary>
        /// Gets or sets group name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets child groups.
        /// </summary>
        public List<ControllerGroup> Groups { get; set; }

        /// <summary>
        /// Gets or sets child controllers.
        /// </summary>
        public List<ControllerDto> Controllers { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ControllerGroup()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the ControllerGroup class.
        /// </summary>
        /// <param name="info">
        ///     Serialization.
        /// </param>
        /// <param name="context">
        ///     Streaming context.
        /// </param>
        public ControllerGroup(SerializationInfo info, StreamingContext context)
        {
            // Only version 1.0 is read; otherwise the name and both lists stay null.
            if ((System.Version)info.GetValue("MyVersion", typeof(System.Version)) == CurrentItemVersion)
            {
                Name = info.GetString(nameof(Name));
                Groups = (List<ControllerGroup>)info.GetValue(nameof(Groups), typeof(List<ControllerGroup>));
                Controllers = (List<ControllerDto>)info.GetValue(nameof(Controllers), typeof(List<ControllerDto>));
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Name), Name);
            // Null lists are stored as null and come back null, which Equals treats as distinct
            // from an empty list.
            info.AddValue(nameof(Groups), Groups);
            info.AddValue(nameof(Controllers), Controllers);
            info.AddValue("MyVersion", CurrentItemVersion);
        }

        /// <summary>
        /// Object equality.
        /// </summary>
        /// <param name="obj">
        /// Compared object.
        /// </param>
        /// <returns>
        /// True if equal.
        /// </returns>
        public override bool Equals(object obj)
        {
            var item = obj as ControllerGroup;

            if (item != null)
            {
                if (!Equals(Name, item.Name))
                {
                    return false;
                }

                if (Controllers != null && item.Controllers != null)
                {
                    // Controllers are compared as a set of members with equal counts, so order is
                    // ignored; duplicates can make unequal lists look equal, for example [a, a, b]
                    // against [a, b, b].
                    if (Controllers.Count != item.Controllers.Count || Controllers.Any(controller => !item.Controllers.Contains(controller)))
                    {
                        return false;
                    }
                }
                else if (Controllers != null || item.Controllers != null)
                {
                    return false;
                }

                // Null child groups equal only null; one null and one empty list are unequal.
                if (Groups == null || item.Groups == null)
                {
                    return Groups == null && item.Groups == null;
                }
                
                // Child groups are compared in order and recursively through this same Equals.
                return Groups.SequenceEqual(item.Groups);
            }
            return false;
        }

        /// <summary>
        /// Standard override.
        /// </summary>
        /// <returns>
        /// Standard behavior.
        /// </returns>
        public override int GetHashCode()
        {
            // Reference-based hash, which disagrees with the value-based Equals.
            return base.GetHashCode();
        }

        private static readonly System.Version CurrentItemVersion = new System.Version(1, 0);
    }
}
