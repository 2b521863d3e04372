/*
 * Represents one registered application by a Guid drawn at construction. Equality and hashing use
 * only that Guid, so Context and ApplicationName can change without breaking lookups in hashed
 * collections or in the Client lists.
 */
using System;
using FenteVo.Communication.Core.Contexts;

namespace FenteVo.Communication.ConnectionManager
{
    public class Client
    {
        public Client(IContext context, string applicationName)
        {
            Identifier = Guid.NewGuid();
            Context = context;
            ApplicationName = applicationName;
        }

        public Guid Identifier { get; private set; }
        public IContext Context { get; internal set; }
        public string ApplicationName { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact type check means an instance of a derived class never equals a plain
            // Client, even when both have the same Identifier.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Identifier.Equals(((Client)obj).Identifier);
        }

        public override int GetHashCode()
        {
            return Identifier.GetHashCode();
        }
    }
}
