using System;
using System.IO;


namespace FenteVo.PersistentStorage.Server.PersistentStorageIOLayer
{
    /// <summary>
    /// PSItem represents file in PS working dir.
    /// </summary>
    public class PSItem : IEquatable<PSItem>, IDisposable
    {
        #region fields ---------------------------------------------------------

        /// <summary>
        /// Backing field for ForUse; setting it to true also closes and drops the stream.
        /// </summary>
        private bool _forUse;

        private Stream _streamHandle;

        #endregion

        #region prototypes -----------------------------------------------------

        /// <summary>
        /// See <see cref="ItemID"/>.
        /// </summary>
        public Guid ItemID { get; set; }

        /// <summary>
        /// See <see cref="ForUse"/>.
        /// </summary>
        public bool ForUse
        {
            get { return _forUse; }
            set
            {
                // Marking the item in use releases any open stream, so a stream held by this item
                // must not be used after ForUse is set.
                if (value && StreamHandle != null)
                {
                    StreamHandle.Close();
                    StreamHandle = null;
                }
                _forUse = value;
            }
        }

        /// <summary>
        /// See <see cref="StreamHandle"/>.
        /// </summary>
        public Stream StreamHandle
        {
            get { return _streamHandle; }
            set { _streamHandle = value; }
        }

        #endregion

        #region initializations ------------------------------------------------

        /// <summary>
        /// Constructor of PSItem.
        /// </summary>
        public PSItem()
        {
            // A new item gets a fresh GUID and starts in use with no stream.
            PSItemCreate(Guid.NewGuid());
        }

        /// <summary>
        /// Constructor of PSItem with parameters.
        /// </summary>
        /// <param name="itemId">ID of item.</param>
        /// <param name="forUse">Defines if item is currently <see cref="ForUse">in use</see>.</param>
        public PSItem(Guid itemId, bool forUse = true)
        {
            PSItemCreate(itemId, forUse);
        }

        /// <summary>
        /// Constructor for PSItem.
        /// </summary>
        /// <param name="itemId">See <see cref="ItemID"/>.</param>
        /// <param name="forUse">See <see cref="ForUse"/>.</param>
        private void PSItemCreate(Guid itemId, bool forUse = true)
        {
            StreamHandle = null;
            ItemID = itemId;
            ForUse = forUse;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~PSItem()
        {
            // Runs on the finalizer thread; it closes a still-open stream only when the item is
            // not in use.
            if (!ForUse) ForUse = true;
        }

        #endregion

        #region comparators ----------------------------------------------------

        /// <summary>
        /// Checks two items for equality.
        /// </summary>
        /// <param name="other">Item to be compared to.</param>
        public bool Equals(PSItem other)
        {
            // Equality uses only ItemID; other must not be null.
            return (ItemID == other.ItemID);
        }

        #endregion

        #region interfaces -----------------------------------------------------

        /// <summary>
        /// If after instance deletion property of <see cref="ForUse"/> is <i><c>false</c></i>, this property will be set to <i>true</i>.
        /// </summary>
        public void Dispose()
        {
            if (!ForUse) ForUse = true;
            // The stream was already closed by the ForUse setter unless the item was in use;
            // calling Dispose on a closed stream is harmless.
            _streamHandle?.Dispose();
            
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
