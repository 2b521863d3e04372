using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.PersistentStorage.Logging;

namespace FenteVo.PersistentStorage.Server.PersistentStorageIOLayer
{
    /// <summary>
    /// One module of the file persistent storage: a folder whose items are the files
    /// &lt;item id&gt;.&lt;extension&gt; in it. The item Guid.Empty is the module's index file; it
    /// exists from the module's creation on.
    /// </summary>
    internal sealed class PSModule
    {
        private readonly List<PSItem> _items = new List<PSItem>();
        private readonly object _lock = new object();

        public Guid ModuleId { get; }

        /// <summary>
        /// Full path of the module folder.
        /// </summary>
        public string Uri { get; }

        public string Extension { get; }

        public event PSConstants.MessageLogHandler ModuleMessageLogger;

        public PSModule(string path, string extension, Guid moduleId)
        {
            Uri = path;
            Extension = extension;
            ModuleId = moduleId;
            try
            {
                Directory.CreateDirectory(path);
                var indexPath = GetUri(Guid.Empty, true);
                if (!File.Exists(indexPath)) File.WriteAllBytes(indexPath, new byte[0]);
                // The index item is registered whether its file is new or already existed, so
                // Guid.Empty is always in _items after a successful start.
                _items.Add(new PSItem(Guid.Empty));
            }
            catch (Exception e)
            {
                LogMessage(e.Message, LogLevel.Error);
            }
        }

        public bool IsItemRegistred(Guid itemId)
        {
            lock (_lock) return Find(itemId) != null;
        }

        public bool IsItemFree(Guid itemId)
        {
            lock (_lock) return Find(itemId)?.ForUse == true;
        }

        /// <summary>
        /// Registers every file of the module folder whose name is an item id.
        /// </summary>
        public void LoadAllItems()
        {
            lock (_lock)
            {
                // A three-character extension in a search pattern also matches longer extensions,
                // for example "psw" also matches ".pswx". The exact Path.GetExtension check below
                // removes those.
                foreach (var file in Directory.GetFiles(Uri, "*" + PSConstants.FileSystemExtDelimeter + Extension))
                {
                    Guid itemId;
                    if (Path.GetExtension(file) == PSConstants.FileSystemExtDelimeter + Extension &&
                        Guid.TryParse(Path.GetFileNameWithoutExtension(file), out itemId) && Find(itemId) == null)
                    {
                        _items.Add(new PSItem(itemId));
                    }
                }
            }
        }

        public void RegisterExistedItem(Guid itemId)
        {
            lock (_lock)
            {
                if (Find(itemId) == null) _items.Add(new PSItem(itemId));
            }
        }

        public bool RemoveAllItems(bool forceUnregister)
        {
            lock (_lock)
            {
                // The ids are copied first because RemoveItem changes _items. All stops at the
                // first failure, and the index item is removed as well.
                return _items.Select(i => i.ItemID).ToList().All(id => RemoveItem(id, forceUnregister));
            }
        }

        public bool RemoveItem(Guid itemId, bool forceUnregister)
        {
            lock (_lock)
            {
                var item = Find(itemId);
                // An item in use (ForUse false) is removed only with forceUnregister.
                if (item == null || (!item.ForUse && !forceUnregister)) return false;
                try
                {
                    // The item is disposed before its file is deleted.
                    item.Dispose();
                    File.Delete(GetUri(itemId, true));
                    _items.Remove(item);
                    return true;
                }
                catch (Exception e)
                {
                    LogMessage(e.Message, LogLevel.Error);
                    return false;
                }
            }
        }

        /// <summary>
        /// Item ids of the module, its index file left aside.
        /// </summary>
        public Guid[] GetModuleItems()
        {
            // Guid.Empty is the index file and is left out.
            lock (_lock) return _items.Select(i => i.ItemID).Where(id => id != Guid.Empty).ToArray();
        }

        public string GetUri(Guid itemId, bool uriAsFileSystem)
        {
            return Path.Combine(Uri, itemId + PSConstants.FileSystemExtDelimeter + Extension);
        }

        /// <summary>
        /// Opens the item's file for reading and writing; the item is in use until its stream is closed.
        /// </summary>
        public Stream GetItemStream(Guid itemId, bool lockItem)
        {
            lock (_lock)
            {
                var item = Find(itemId);
                if (item == null) return null;
                try
                {
                    // OpenOrCreate recreates a missing file. FileShare.ReadWrite lets the same
                    // file be opened again while this stream is open.
                    var stream = new FileStream(GetUri(itemId, true), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                    if (lockItem)
                    {
                        // Only a locking open marks the item as in use; IsItemFree is false until
                        // CloseItemStream.
                        item.ForUse = false;
                        item.StreamHandle = stream;
                    }
                    return stream;
                }
                catch (Exception e)
                {
                    LogMessage(e.Message, LogLevel.Error);
                    return null;
                }
            }
        }

        public Stream CreateItemStream(ref Guid itemId)
        {
            lock (_lock)
            {
                // Guid.Empty is the index file's id, so it asks for a new id, which the caller
                // receives through ref.
                if (itemId == Guid.Empty) itemId = Guid.NewGuid();
                // An existing id gives null; nothing is overwritten.
                if (Find(itemId) != null) return null;
                _items.Add(new PSItem(itemId));
                // The lock is taken again inside GetItemStream; Monitor locks are reentrant.
                return GetItemStream(itemId, true);
            }
        }

        public bool CloseItemStream(Guid itemId)
        {
            lock (_lock)
            {
                var item = Find(itemId);
                if (item == null) return false;
                // This only marks the item as free; the stream itself is for the caller to close.
                item.ForUse = true;
                return true;
            }
        }

        public byte[] GetItemBytes(Guid itemId)
        {
            lock (_lock)
            {
                if (Find(itemId) == null) return null;
                try
                {
                    return File.ReadAllBytes(GetUri(itemId, true));
                }
                catch (Exception e)
                {
                    LogMessage(e.Message, LogLevel.Error);
                    return null;
                }
            }
        }

        public bool SaveItemBytes(ref Guid itemId, byte[] buffer)
        {
            lock (_lock)
            {
                if (itemId == Guid.Empty) itemId = Guid.NewGuid();
                // The file is written before the item is registered, so a failed write leaves no
                // entry.
                if (Find(itemId) != null || !WriteBytes(itemId, buffer)) return false;
                _items.Add(new PSItem(itemId));
                return true;
            }
        }

        public bool UpdateItemBytes(Guid itemId, byte[] buffer)
        {
            // Only registered items are written; this never creates an item.
            lock (_lock) return Find(itemId) != null && WriteBytes(itemId, buffer);
        }

        private bool WriteBytes(Guid itemId, byte[] buffer)
        {
            try
            {
                File.WriteAllBytes(GetUri(itemId, true), buffer);
                return true;
            }
            catch (Exception e)
            {
                LogMessage(e.Message, LogLevel.Error);
                return false;
            }
        }

        private PSItem Find(Guid itemId)
        {
            return _items.Find(i => i.ItemID == itemId);
        }

        private void LogMessage(string text, LogLevel level)
        {
            ModuleMessageLogger?.Invoke(text, level);
        }
    }
}
