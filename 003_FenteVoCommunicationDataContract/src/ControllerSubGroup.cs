/*
 * Describes a sub-group that owns a list of group items together with its identifiers, name and
 * visibility settings, all exposed as serializable members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    public class ControllerSubGroup
    {
        #region Public Members
        public ControllerSubGroup()
        {
            // Only new instances get this empty list. DataContractSerializer skips constructors
            // when reading, so after deserialization the list is whatever the data supplied.
            ComObjects = new List<ControllerGroupItem>();
        }

        [DataMember]
        public List<ControllerGroupItem> ComObjects { get; private set; }

        [DataMember]
        public int ContentsIdentification { get; set; }

        [DataMember]
        public Guid GroupIdentification { get; set; }

        [DataMember]
        public ControllerName Name { get; set; }

        [DataMember]
        public ControllerComObjectType IsHiddenForComObjectType { get; set; }

        [DataMember]
        public bool IsInvisibleExternal { get; set; }
        #endregion
    }
}
