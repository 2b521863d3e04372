using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.Server.Manager;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.Logging;
using System.IO;
using FenteVo.Cooperation.Logging;

namespace FenteVo.PersistentStorage.Server.ServerWcfLib
{
	/// <summary>
	/// Class WcfService implements the callback service contract.
	/// </summary>
	[ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
	public class WcfService : IWcfService, ILoggingService
	{
		#region Fields
		/// <summary>
		///     Version for this service can be changed only with changing contract. All clients with the same major and minor version as the server should connect.
		/// </summary>
		private static Version _basicVersion = new Version(1, 0);

		/// <summary>
		///     The serializator
		/// </summary>
		private readonly BinaryFormatter _serializator;

		/// <summary>
		/// ThisLock is required in each method of the service. This ensures, that there is only one executed method at the time.
		/// </summary>
		private static readonly object ThisLock = new object();
		#endregion

		#region Constructor
		/// <summary>
		///     Initializes a new instance of the <see cref="WcfService" /> class.
		/// </summary>
		public WcfService()
		{
			var context = new ContextInfo
			{
				WcfSerialization = true,
				DtoVersion = _basicVersion,
			};

			var stream = new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.All, context);

			_serializator = new BinaryFormatter(null, stream) { Binder = new AllowedTypesBinder() };
		}
		#endregion

		#region IWcfService Members
		/// <summary>
		///     Method for subscribing callback channel for specific client.
		///     This ensures, when some other client changes some item in the storage, callback channel for this specific client
		///     can call the callback method.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool SubscribeClient(Guid id)
		{
			return WcfServiceCallback.RegisterClientChannel(id, OperationContext.Current.Channel);
		}

		/// <summary>
		///     In some cases (Wireless connection, radio turned off of device) WCF connection may not time-out, but it can't be
		///     used. This is a simple method, which is called after connection.
		///     If it does not return result, the connection is stalled and new one is established.
		/// </summary>
		/// <returns></returns>
		public bool Ping() { return true; }

		/// <summary>
		///     Return the version of the service This is to make sure that proper version of the service is used.
		///     Version should be the same, if major and minor version numbers are the same. Revision and Build numbers may vary.
		/// </summary>
		/// <returns></returns>
		public Version GetPsVersion()
		{
			// Change version information in the AssemblyInfo.cs file.
			return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
		}

		/// <summary>
		///     Method for checking if there wasnt a storage crash or some deletion was aborted during last storages shutdown.
		/// </summary>
		/// <param name="startStateOfPs"> If there was a crash, this is set to CorrupOCF, otherwise it's set to unused. </param>
		/// <returns></returns>
		public bool StartingStateOfPs(out int startStateOfPs)
		{
			startStateOfPs = (int) WcfConst.StartStateOfPs.AllIsOk;

			if (PsInitialization.GlobalManager == null)
				return false;
			
			var result = true;
			lock (ThisLock)
			{
				if (PsInitialization.GlobalManager.GetStartStateOfPs() == WcfConst.StartStateOfPs.CorruptedDataOneTimeInfo)
				{
					startStateOfPs = (int)WcfConst.StartStateOfPs.CorruptedDataOneTimeInfo;
					result = PsInitialization.GlobalManager.RemoveCorruptedState();
				}
			}
			return result;
		}

		/// <summary>
		///     Used for adding new item to the storage.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="item"></param>
		/// <param name="parents">Child must have list of parents when created</param>
		/// <param name="fieldData"></param>
		/// <returns></returns>
		public bool Add(CoreObjectType type, byte[] item, SerializableDictionary<CoreObjectType, List<Guid>> parents = null, byte[] fieldData = null)
		{
			if (PsInitialization.GlobalManager == null)
				return false;

			object deserializedData;

			try
			{
				using (var deserMs = new MemoryStream(item))
				{
					deserMs.Position = 0;
					deserializedData = _serializator.Deserialize(deserMs);
				}
			}
			catch (Exception ex)
			{
				PsInitialization.WriteMessage(this, string.Format(Properties.Resources.AddDeserializationExc, ex.Message), LogLevel.Error);
				return false;
			}

			bool result;

			lock (ThisLock)
			{
				result = PsInitialization.GlobalManager.Add(type, deserializedData, parents, fieldData);
			}
			WcfServiceCallback.SendCallback(WcfConst.CallbackTypes.DataAdd, OperationContext.Current.Channel, result, type, ((ItemDto)deserializedData).Id);
		
			return result;
		}

		/// <summary>
		///     Used to update specific item in the storage
		/// </summary>
		/// <param name="type"></param>
		/// <param name="item"></param>
		/// <param name="fieldData"></param>
		/// <param name="ignoreLinks">If true, ignore updating links</param>
		/// <returns></returns>
		public bool Update(CoreObjectType type, byte[] item, byte[] fieldData = null, bool ignoreLinks = false)
		{
			if (PsInitialization.GlobalManager == null)
			{
				return false;
			}

			object deserializedData;

			try
			{
				using (var deserMs = new MemoryStream(item))
				{
					deserMs.Position = 0;
					deserializedData = _serializator.Deserialize(deserMs);
				}
			}
			catch (Exception ex)
			{
				PsInitialization.WriteMessage(this, string.Format(Properties.Resources.UpdateDeserializationExc, ex.Message), LogLevel.Error);
				return false;
			}

			bool result;

			lock (ThisLock)
			{
				result = PsInitialization.GlobalManager.Update(type, deserializedData, fieldData, ignoreLinks);
			}
			WcfServiceCallback.SendCallback(WcfConst.CallbackTypes.DataUpd, OperationContext.Current.Channel, result, type, ((ItemDto)deserializedData).Id);
		

			return result;
		}

		/// <summary>
		/// Used to remove specific item by his GUID from the storage.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="itemId"></param>
		/// <returns></returns>
		public bool Del(CoreObjectType type, Guid itemId)
		{
			if (PsInitialization.GlobalManager == null)
			{
				return false;
			}

			bool result;
			lock (ThisLock)
			{
				result = PsInitialization.GlobalManager.Del(type, itemId);
			}
			WcfServiceCallback.SendCallback(WcfConst.CallbackTypes.DataDel, OperationContext.Current.Channel, result, type, itemId);
			
			return result;
		}

		/// <summary>
		///     Return object's field data.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="fieldData"></param>
		/// <param name="itemId"></param>
		/// <returns></returns>
        public bool GetFieldDataByGuid(CoreObjectType type, out byte[] fieldData, Guid itemId)
		{
			if (PsInitialization.GlobalManager == null)
			{
				fieldData = null;
				return false;
			}

			lock (ThisLock)
			{
				return PsInitialization.GlobalManager.GetFieldDataByGuid(type, out fieldData, itemId);
			}
		}

		/// <summary>
		///     Select all items, which meet all conditions.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public byte[] SelectAll(CoreObjectType type, Guid id = new Guid(), Version version = null)
		{
			// list of CoreItems
			if (PsInitialization.GlobalManager == null)
			{
				return null;
			}

			Func<ItemDto, bool> lambda;
			if (id == Guid.Empty)
			{
				lambda = t => true;
			}
			else
			{
				lambda = t => t.Id == id;
			}

			List<object> resultList;
			lock (ThisLock)
			{
				resultList = PsInitialization.GlobalManager.Select(type, lambda);
			}
			var serializator = GetSerializatorForVersion(version);
			byte[] data;
			using (var ms = new MemoryStream())
			{
				serializator.Serialize(ms, resultList);
				data = ms.ToArray();
				ms.Close();
			}
			return data;
		}

		/// <summary>
		///     Return one specific object from the storage.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public byte[] GetSingle(CoreObjectType type, Guid id, Version version = null)
		{
			if (PsInitialization.GlobalManager == null)
			{
				return null;
			}

			byte[] result;
			object obj;
			lock (ThisLock)
			{
				obj = GetOne(type, id, version);
			}

			if (obj == null)
				return null;

			BinaryFormatter serializator = GetSerializatorForVersion(version);
			using (MemoryStream ms = new MemoryStream())
			{
				serializator.Serialize(ms, obj);
				result = ms.ToArray();
				ms.Close();
			}
			return result;
		}

		public bool Exists(CoreObjectType type, Guid id, out bool exists)
		{
			exists = false;
			if (PsInitialization.GlobalManager == null)
			{
				return false;
			}

			object obj;
			lock (ThisLock)
			{
				obj = GetOne(type, id);
			}
			if (obj != null)
			{
				exists = true;
				return true;
			}
			return true;
		}

        /// <summary>
        /// Return one specific item
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <param name="version"></param>
        /// <returns></returns>
		private object GetOne(CoreObjectType type, Guid id, Version version = null)
		{
			Func<ItemDto, bool> lambda;
			lambda = t => t.Id == id;

			List<object> returnValue = PsInitialization.GlobalManager.Select(type, lambda);
			if (returnValue == null || returnValue.Count == 0 || returnValue.Count > 1)
				return null;

			return returnValue[0];
		}

		/// <summary>
		/// Creates copy of <paramref name="itemId"/> object in same storage and returns when operation succeedes and GUID of newly created object
		/// </summary>
		/// <param name="type"></param>
		/// <param name="itemId"></param>
		/// <param name="copiedItemId"></param>
		/// <param name="parents"></param>
		/// <returns></returns>
		public bool Copy(CoreObjectType type, Guid itemId, out Guid copiedItemId, Dictionary<CoreObjectType, List<Guid>> parents = null)
		{
			if (PsInitialization.GlobalManager == null)
			{
				copiedItemId = new Guid();
				return false;
			}

			bool result;
			List<ListCoreItem> createdItems;
			lock (ThisLock)
			{
				result = PsInitialization.GlobalManager.Copy(type, itemId, out copiedItemId, out createdItems, parents);
			}

			if (createdItems != null && createdItems.Count > 0)
			{
				if (createdItems.Count > 1)
				{
					SerializableDictionary<CoreObjectType, List<Guid>> newCopiedItems = new SerializableDictionary<CoreObjectType, List<Guid>>();
					foreach (ListCoreItem item in createdItems)
					{
						if (newCopiedItems.ContainsKey(item.Type))
						{
							newCopiedItems[item.Type].Add(item.ItemId);
						}
						else
						{
							newCopiedItems.Add(item.Type, new List<Guid> { item.ItemId });
						}
					}
					WcfServiceCallback.SendBulkCallback(WcfConst.CallbackTypes.DataAdd, OperationContext.Current.Channel, result, newCopiedItems);
					
				}
				else
				{
					WcfServiceCallback.SendCallback(WcfConst.CallbackTypes.DataAdd, OperationContext.Current.Channel, result, createdItems[0].Type, createdItems[0].ItemId);
				}
			}

			return result;
		}

		/// <summary>
		/// Gets field data from device as a file
		/// </summary>
		/// <param name="type"></param>
		/// <param name="itemId"></param>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public bool GetFieldDataAsFile(CoreObjectType type, Guid itemId, out string filePath)
		{
			if (PsInitialization.GlobalManager == null)
			{
				filePath = null;
				return false;
			}

			lock (ThisLock)
			{
				return PsInitialization.GlobalManager.GetFieldDataAsFile(type, itemId, out filePath);
			}

			
		}

		public bool SaveFieldDataAsFile(CoreObjectType type, byte[] item, Dictionary<CoreObjectType, List<Guid>> parents = null, string filePath = null, bool ignoreLinks = false)
		{
			if (PsInitialization.GlobalManager == null)
			{
				return false;
			}

			object deserializedData;

			try
			{
				using (MemoryStream deserMs = new MemoryStream(item))
				{
					deserMs.Position = 0;
					deserializedData = _serializator.Deserialize(deserMs);
				}
			}
			catch (Exception ex)
			{
				PsInitialization.WriteMessage(this, string.Format(Properties.Resources.AddDeserializationExc, ex.Message), LogLevel.Error);
				return false;
			}

			bool result;

			lock (ThisLock)
			{
				result = PsInitialization.GlobalManager.SaveFieldDataAsFile(type, deserializedData, parents, filePath, ignoreLinks);
			}

			WcfServiceCallback.SendCallback(WcfConst.CallbackTypes.DataAdd, OperationContext.Current.Channel, result, type, ((ItemDto)deserializedData).Id);
			WcfServiceCallback.SendCallback(WcfConst.CallbackTypes.DataUpd, OperationContext.Current.Channel, result, type, ((ItemDto)deserializedData).Id);
			return result;
		}

		/// <summary>
		/// Adds specific parent(s) to the object in the storage.
		/// </summary>
		/// <param name="itemType"></param>
		/// <param name="itemId"></param>
		/// <param name="parents"></param>
		/// <returns></returns>
		public bool AddParents(CoreObjectType itemType, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> parents)
		{
			if (PsInitialization.GlobalManager == null)
			{
				return false;
			}

			bool result;
			lock (ThisLock)
			{
				result = PsInitialization.GlobalManager.AddParents(itemType, itemId, parents);
			}
			
			WcfServiceCallback.SendCallback(WcfConst.CallbackTypes.LinksAdd, OperationContext.Current.Channel, result, itemType, itemId, parents);
			
			return result;
		}

		/// <summary>
		/// Adds specific child(ren) to the object in the storage.
		/// </summary>
		/// <param name="itemType"></param>
		/// <param name="itemId"></param>
		/// <param name="childs"></param>
		/// <returns></returns>
		public bool AddChilds(CoreObjectType itemType, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> childs)
		{
			if (PsInitialization.GlobalManager == null)
			{
				return false;
			}
			bool result;
			lock (ThisLock)
			{
				result = PsInitialization.GlobalManager.AddChilds(itemType, itemId, childs);
			}
			
			WcfServiceCallback.SendCallback(WcfConst.CallbackTypes.LinksAdd, OperationContext.Current.Channel, result, itemType, itemId, childs);
			
			return result;
		}

		/// <summary>
		/// Deletes specific parent(s) with corresponding child from the object in the storage.
		/// </summary>
		/// <param name="itemType"></param>
		/// <param name="itemId"></param>
		/// <param name="parents"></param>
		/// <returns></returns>
		public bool DelParents(CoreObjectType itemType, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> parents)
		{
			if (PsInitialization.GlobalManager == null)
			{
				return false;
			}
			bool result;
			lock (ThisLock)
			{
				result = PsInitialization.GlobalManager.DelParents(itemType, itemId, parents);
			}
			
			WcfServiceCallback.SendCallback(WcfConst.CallbackTypes.LinksDel, OperationContext.Current.Channel, result, itemType, itemId, parents);
			
			return result;
		}

		/// <summary>
		/// Deletes specific child(ren) with corresponding parent from the object in the storage.
		/// </summary>
		/// <param name="itemType"></param>
		/// <param name="itemId"></param>
		/// <param name="childs"></param>
		/// <returns></returns>
		public bool DelChilds(CoreObjectType itemType, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> childs)
		{
			if (PsInitialization.GlobalManager == null)
			{
				return false;
			}

			bool result;
			lock (ThisLock)
			{
				result = PsInitialization.GlobalManager.DelChilds(itemType, itemId, childs);
			}
			
			WcfServiceCallback.SendCallback(WcfConst.CallbackTypes.LinksDel, OperationContext.Current.Channel, result, itemType, itemId, childs);
		
			return result;
		}

		/// <summary>
		/// Moves link from an object to another
		/// </summary>
		/// <param name="itemType"></param>
		/// <param name="itemId"></param>
		/// <param name="fromType"></param>
		/// <param name="fromItemId"></param>
		/// <param name="toType"></param>
		/// <param name="toItemId"></param>
		/// <returns></returns>
		public bool MoveLink(CoreObjectType itemType, Guid itemId, CoreObjectType fromType, Guid fromItemId, CoreObjectType toType, Guid toItemId)
		{
			if (PsInitialization.GlobalManager == null)
			{
				return false;
			}

			bool result;
			lock (ThisLock)
			{
				result = PsInitialization.GlobalManager.MoveLink(itemType, itemId, fromType, fromItemId, toType, toItemId);
			}

			WcfServiceCallback.SendCallbackMoveLink(OperationContext.Current.Channel, result, itemType, itemId, fromType, fromItemId, toType, toItemId);

			return result;
		}

		/// <summary>
		/// Saves service settings
		/// </summary>
		/// <param name="item"></param>
		/// <param name="itemId"></param>
		/// <param name="isClientObject"></param>
		/// <param name="productGuid"></param>
		/// <returns></returns>
		public bool SaveSettings(byte[] item, string itemId, bool isClientObject, Guid productGuid = new Guid())
		{
			if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.SettingManager == null)
			{
				return false;
			}

			bool result;
			object obj;
			if (isClientObject)
				obj = item;
			else
			{
				using (MemoryStream deserMs = new MemoryStream(item))
				{
					deserMs.Position = 0;
					try
					{
						obj = _serializator.Deserialize(deserMs);
					}
					catch
					{
						return false;
					}
					
				}
			}

			lock (ThisLock)
			{
				result = PsInitialization.GlobalManager.SettingManager.SaveSettings(obj, itemId, productGuid);
			}

			WcfServiceCallback.SendCallbackSettings(OperationContext.Current.Channel, result, itemId, productGuid);
			
			return result;
		}

		/// <summary>
		/// Gets specific service settings (string arguments)
		/// </summary>
		/// <param name="item"></param>
		/// <param name="itemId"></param>
		/// <param name="productGuid"></param>
		/// <returns></returns>
		public bool GetStringSettings(out string item, string itemId, Guid productGuid = new Guid())
		{
			if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.SettingManager == null)
			{
				item = string.Empty;
				return false;
			}

			lock (ThisLock)
			{
				return PsInitialization.GlobalManager.SettingManager.GetStringSettings(out item, itemId, productGuid);
			}
		}

		/// <summary>
		/// Gets specific service settings (object as byte array)
		/// </summary>
		/// <param name="item"></param>
		/// <param name="itemId"></param>
		/// <param name="productGuid"></param>
		/// <returns></returns>
		public bool GetByteArraySettings(out byte[] item, string itemId, Guid productGuid = new Guid())
		{
			if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.SettingManager == null)
			{
				item = null;
				return false;
			}
			
			lock (ThisLock)
			{
				return PsInitialization.GlobalManager.SettingManager.GetByteArray(out item, itemId, productGuid);
			}
		}

		/// <summary>
		/// Finds out if the service settings item is present in storage
		/// </summary>
		/// <param name="exists"></param>
		/// <param name="itemId"></param>
		/// <param name="productGuid"></param>
		/// <returns></returns>
		public bool ExistsSettings(out bool exists, string itemId, Guid productGuid = new Guid())
		{
			if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.SettingManager == null)
			{
				exists = false;
				return false;
			}
			lock (ThisLock)
			{
				return PsInitialization.GlobalManager.SettingManager.ExistsSettings(out exists, itemId, productGuid);
			}
		}

		/// <summary>
		/// Gets list of available ItemId for specific service type
		/// </summary>
		/// <param name="itemIdList"></param>
		/// <param name="productGuid"></param>
		/// <returns></returns>
		public bool GetSettingsItemIds(out List<string> itemIdList, Guid productGuid = new Guid())
		{
			if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.SettingManager == null)
			{
				itemIdList = null;
				return false;
			}

			lock (ThisLock)
			{
				return PsInitialization.GlobalManager.SettingManager.GetSettingsItemIds(out itemIdList, productGuid);
			}
		}

        public bool GetNotes(out byte[] notesList, CoreObjectType type, Guid notedItemId)
	    {
	        notesList = new byte[0];
	        if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.NotesManager == null)
	        {
	            return false;
	        }

	        List<Note> notes;
	        bool result;
	        lock (ThisLock)
	        {
	            result = PsInitialization.GlobalManager.NotesManager.GetNotes(out notes, type, notedItemId);
	        }

	        if (result)
	        {
	            try
	            {
	                using (MemoryStream ms = new MemoryStream())
	                {
	                    _serializator.Serialize(ms, notes);
	                    notesList = ms.ToArray();
	                    return true;
	                }
	            }
	            catch (Exception ex)
	            {
	                PsInitialization.WriteMessage(this, string.Format(Properties.Resources.GetNotesDeserializationExc, ex), LogLevel.Error);
	            }
	        }
	        return false;
	    }

	    public bool AddNote(byte[] note, CoreObjectType type, Guid notedItemId)
	    {
	        if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.NotesManager == null)
	        {
	            return false;
	        }

            Note deserializedData;

            try
            {
                using (var deserMs = new MemoryStream(note))
                {
                    deserMs.Position = 0;
                    deserializedData = _serializator.Deserialize(deserMs) as Note;
                }
            }
            catch (Exception ex)
            {
                PsInitialization.WriteMessage(this, string.Format(Properties.Resources.AddNoteDeserializationExc, ex), LogLevel.Error);
                return false;
            }

	        bool result;
	        lock (ThisLock)
	        {
	            result = PsInitialization.GlobalManager.NotesManager.AddNote(deserializedData, type, notedItemId);
	        }

            WcfServiceCallback.SendNoteCallback(WcfConst.CallbackNoteTypes.NoteAdd, OperationContext.Current.Channel, result, type, notedItemId);
	        return result;
	    }

	    public bool DeleteNote(Guid noteId)
	    {
	        if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.NotesManager == null)
	        {
	            return false;
	        }

	        bool result;
	        lock (ThisLock)
	        {
	            result = PsInitialization.GlobalManager.NotesManager.DeleteNote(noteId);
	        }

            WcfServiceCallback.SendNoteCallback(WcfConst.CallbackNoteTypes.NoteDel, OperationContext.Current.Channel, result, default(CoreObjectType), default(Guid), noteId);
	        return result;
	    }

	    public bool DeleteNotes(CoreObjectType type, Guid notedItemId)
	    {
	        if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.NotesManager == null)
	        {
	            return false;
	        }

	        bool result;
	        lock (ThisLock)
	        {
	            result = PsInitialization.GlobalManager.NotesManager.DeleteNotes(type, notedItemId);
	        }

            WcfServiceCallback.SendNoteCallback(WcfConst.CallbackNoteTypes.NotesAllDel, OperationContext.Current.Channel, result, type, notedItemId);
	        return result;
	    }

	    public bool UpdateNote(Note note)
	    {
	        if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.NotesManager == null)
	        {
	            return false;
	        }

	        bool result;
	        lock (ThisLock)
	        {
	            result = PsInitialization.GlobalManager.NotesManager.UpdateNote(note);
	        }

            WcfServiceCallback.SendNoteCallback(WcfConst.CallbackNoteTypes.NoteUpdate, OperationContext.Current.Channel, result, default(CoreObjectType), default(Guid), note.Id);
	        return result;
	    }

	    public bool UpdateNoteData(Guid noteId, AdditionalData additionalData, byte[] data)
	    {
	        if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.NotesManager == null)
	        {
	            return false;
	        }

	        bool result;
	        lock (ThisLock)
	        {
	            result = PsInitialization.GlobalManager.NotesManager.UpdateData(noteId, additionalData, data);
	        }

            WcfServiceCallback.SendNoteCallback(WcfConst.CallbackNoteTypes.NoteDataUpdate, OperationContext.Current.Channel, result, default(CoreObjectType), default(Guid), noteId, additionalData.Data);
	        return result;
	    }

	    public bool DeleteDataFromNote(Guid noteId, Guid dataGuid)
	    {
	        if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.NotesManager == null)
	        {
	            return false;
	        }

	        bool result;
	        lock (ThisLock)
	        {
	            result = PsInitialization.GlobalManager.NotesManager.DeleteDataFromNote(noteId, dataGuid);
	        }

            WcfServiceCallback.SendNoteCallback(WcfConst.CallbackNoteTypes.NoteDataDel, OperationContext.Current.Channel, result, default(CoreObjectType), default(Guid), noteId, dataGuid);
	        return result;
	    }

	    public bool AddDataToNote(Guid noteId, byte[] additionalData, byte[] data)
	    {
	        if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.NotesManager == null)
	        {
	            return false;
	        }

	        AdditionalData deserializedData;

	        try
	        {
	            using (var deserMs = new MemoryStream(additionalData))
	            {
	                deserializedData = _serializator.Deserialize(deserMs) as AdditionalData;
	            }
	        }
	        catch (Exception ex)
	        {
                PsInitialization.WriteMessage(this, string.Format(Properties.Resources.AddDataToNoteDeserializationExc, ex), LogLevel.Error);
	            return false;
	        }

	        bool result;
	        lock (ThisLock)
	        {
	            result = PsInitialization.GlobalManager.NotesManager.AddDataToNote(noteId, deserializedData, data);
	        }

            WcfServiceCallback.SendNoteCallback(WcfConst.CallbackNoteTypes.NoteDataAdd, OperationContext.Current.Channel, result, default(CoreObjectType), default(Guid), noteId);
	        return result;
	    }

	    public bool GetNotesRawData(Guid dataId, out byte[] data)
	    {
	        if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.NotesManager == null)
	        {
	            data = null;
	            return false;
	        }

	        lock (ThisLock)
	        {
	            return PsInitialization.GlobalManager.NotesManager.GetNotesRawData(dataId, out data);
	        }
	    }

		public bool NotesSearchText(string searchedText, List<CoreObjectType> typesForSearching, NotesSearchedGoals searchingGoals, List<Guid> suspectNotes, out List<NotesSearchResult> result)
	    {
	        if (PsInitialization.GlobalManager == null || PsInitialization.GlobalManager.NotesManager == null)
	        {
	            result = null;
	            return false;
	        }

	        lock (ThisLock)
	        {
	            result = PsInitialization.GlobalManager.NotesManager.TextSearch(searchedText, suspectNotes, typesForSearching, searchingGoals);
	            return true;
	        }
	    }

		/// <summary>
		/// Returns binary formatter for specific version
		/// </summary>
		/// <param name="version"></param>
		/// <returns></returns>
		private BinaryFormatter GetSerializatorForVersion(Version version)
	    {
	        if (version == null || version == _basicVersion)
	            return _serializator;

	        var context = new ContextInfo
	        {
	            WcfSerialization = true,
	            DtoVersion = version
	        };

	        var stream = new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.All, context);

	        return new BinaryFormatter(null, stream);
	    }
        #endregion

        #region ILoggingService Members
        public LoggingLevel GetLoggingLevel()
        {
            return PsInitialization.LoggingService.GetLoggingLevel();
        }

        public void SetLoggingLevel(LoggingLevel valueToSet)
        {
            PsInitialization.LoggingService.SetLoggingLevel(valueToSet);
        }

        public string GetLoggingDirectory()
        {
            return PsInitialization.LoggingService.GetLoggingDirectory();
        }
        #endregion
    }

	/// <summary>
	/// Binds only the types that clients send and settings keep: the types of the DTO assembly, enums, primitives, string, DateTime,
	/// TimeSpan, decimal, Guid, Version, IPAddress, arrays of these, and lists, dictionaries (with their default comparers),
	/// key-value pairs and tuples of these.
	/// </summary>
	internal sealed class AllowedTypesBinder : SerializationBinder
	{
		private static readonly string[] AllowedGenerics = { "List`1", "Dictionary`2", "KeyValuePair`2", "Tuple`2", "GenericEqualityComparer`1", "ObjectEqualityComparer`1", "EnumEqualityComparer`1" };

		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName, false);
			if (type == null || !IsAllowedType(type))
			{
				throw new SerializationException("Type is not allowed: " + typeName);
			}
			return type;
		}

		private static bool IsAllowedType(Type type)
		{
			if (type.IsArray)
			{
				return IsAllowedType(type.GetElementType());
			}
			if (type.IsGenericType)
			{
				return (type.Assembly == typeof(ItemDto).Assembly || (type.Assembly == typeof(object).Assembly && AllowedGenerics.Contains(type.Name)))
					&& type.GetGenericArguments().All(IsAllowedType);
			}
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(decimal)
				|| type == typeof(Guid) || type == typeof(Version) || type == typeof(IPAddress) || type.Assembly == typeof(ItemDto).Assembly;
		}
	}
}
