/*
 * Serializable user record pairing a name with a bit array of access attributes.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace FenteVo.Communication.ConnectionManager.UserAccess
{
    [DataContract]
    public class User
    {
        [DataMember]
        public BitArray AccessAttributes { get; set; }

        [DataMember]
        public String   Name             { get; set; }
    }
}
