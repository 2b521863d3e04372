/*
 * Serialized fault carrying the Guid of a connection that already exists.
 */
using System;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    public class OpenConnectionFault
    {
        [DataMember]
        public Guid ExistingConnectionIdentifier { get; set; }
    }
}
