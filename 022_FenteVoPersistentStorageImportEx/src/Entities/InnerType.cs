/*
 * A named node of the export tree: it holds its own Parameter list plus child InnerType nodes,
 * which are written out recursively as nested InnerType elements.
 */
using System.Collections.Generic;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    public class InnerType
    {
        /// <summary>
        /// Settable so a caller can swap in an existing list, as the controller export does.
        /// </summary>
        public List<Parameter> Parameters { get; set; }
        public string Name { get; set; }
        public List<InnerType> InnerTypes { get; private set; }

        public InnerType(string name)
        {
            Name = name;
            Parameters = new List<Parameter>();
            InnerTypes = new List<InnerType>();
        }

        public void AddParameter(string name, string value)
        {
            Parameters.Add(new Parameter(name, value));
        }

        /// <summary>
        /// Null children are ignored.
        /// </summary>
        public void AddInnerType(InnerType innerType)
        {
            if (innerType != null)
            {
                InnerTypes.Add(innerType);
            }
        }

        /// <summary>
        /// Appends the given nodes themselves, not copies. A null list is ignored.
        /// </summary>
        public void AddInnerType(List<InnerType> innerTypes)
        {
            if (innerTypes != null)
            {
                InnerTypes.AddRange(innerTypes);
            }
        }
    }
}
