using System;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Class for encrypting data
    /// </summary>
    [Serializable]
    public class EncryptData
    {
        /// <summary>
        /// Id encrypting array
        /// </summary>
        public Guid PasswordId { get; set; }

        /// <summary>
        /// Array of encrypting bytes
        /// </summary>
        public Password PasswordData { get; set; }

        /// <summary>
        /// Empty ctor
        /// </summary>
        public EncryptData()
        {
            
        }

        /// <summary>
        /// Ctor for a stored password known only by its id
        /// </summary>
        /// <param name="passwordId"></param>
        public EncryptData(Guid passwordId)
            : this(passwordId, null)
        {
        }

        /// <summary>
        /// Ctor for encrypt data
        /// </summary>
        /// <param name="passwordId"></param>
        /// <param name="passwordData"></param>
        public EncryptData(Guid passwordId, Password passwordData)
        {
            PasswordId = passwordId;
            PasswordData = passwordData;
        }

        /// <summary>
        /// Override for identify same encrypt data
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any object that is not an EncryptData, including null, gives false.
            var otherEncryptData = obj as EncryptData;

            if (otherEncryptData != null)
            {
                // Passwords are compared by their decrypted text through Password.ToString. Two
                // distinct Password instances holding the same text count as equal.
                return otherEncryptData.PasswordId.Equals(PasswordId) && otherEncryptData.PasswordData.ToString() == PasswordData.ToString();
            }

            return false;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
