using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    /// <summary>
    /// Povoluje pristup k metodam PsClienta pro praci se clones
    /// </summary>
    public class CloneHelper : BaseLiteEditHelperClass
    {
        /// <summary>
        /// Single shared instance; callers go through GetInstance.
        /// </summary>
        private static readonly CloneHelper Instance = new CloneHelper();
        protected override CoreObjectType DataType
        {
            get { return CoreObjectType.Clone; }
        }
        private CloneHelper()
            : base()
        {
        }

        public static CloneHelper GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Vrati seznam Clones
        /// </summary>
        /// <param name="controllerType">Typ controlleru</param>
        /// <param name="applicationType">Typ aplikace</param>
        /// <param name="applicationBranch">Verze aplikace</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public List<CloneDto> GetClones(List<byte> controllerType = null, int? applicationType = null, int? applicationBranch = null, LiteEditClient leClient = null)
        {
            // A null list means all supported controllers. An empty list matches nothing.
            controllerType = controllerType ?? LiteEditClient.SupportedControllers;
            // A null applicationType or applicationBranch switches that filter off, so any value
            // matches.
            Func<CloneDto, bool> isValidClone = t =>
                controllerType.Any(x => x == t.ControllerType)
                && (applicationType == null || t.ApplicationType == applicationType)
                && (applicationBranch == null || t.ApplicationBranch == applicationBranch);

            return GetItems(isValidClone, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Vrati obsah clone pro zadany clone Dto objekt
        /// </summary>
        /// <param name="item">Objekt typu Clone</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public byte[] GetCloneData(CloneDto item, LiteEditClient leClient = null)
        {
            // A null item gives null data instead of a lookup.
            return item == null ? null : GetCloneData(item.Id, leClient);
        }

        /// <summary>
        /// Vrati obsah clone
        /// </summary>
        /// <param name="itemId">Kod clone</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public byte[] GetCloneData(Guid itemId, LiteEditClient leClient = null)
        {
            return GetFieldData(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Vrati novy Dto objekt clone
        /// </summary>
        /// <param name="name">Jmeno</param>
        /// <param name="applicationType">Typ aplikace</param>
        /// <param name="applicationBranch">Verze aplikace</param>
        /// <param name="applicationVersion">Revize aplikace</param>
        /// <param name="controllerType">Typ kontroleru</param>
        /// <returns></returns>
        public CloneDto CreateCloneDto(string name, int applicationType, int applicationBranch,
             Version applicationVersion, byte controllerType)
        {
            // A new clone is always a user item with its creation time in local time. The modified
            // date is not set here.
            CloneDto result = new CloneDto
            {
                ControllerType = controllerType,
                ApplicationType = applicationType,
                ApplicationBranch = applicationBranch,
                ApplicationVersion = applicationVersion,
                IsDefault = false,
                Name = name,
                FdDateCreated = DateTime.Now
            };
            return result;
        }

        /// <summary>
        /// Prida clone do databaze
        /// </summary>
        /// <param name="item">Clone Dto objekt</param>
        /// <param name="fieldData">Data souboru</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public bool AddClone(CloneDto item, byte[] fieldData, LiteEditClient leClient = null)
        {
            return AddItem(item, fieldData, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Smaze clone z databaze
        /// </summary>
        /// <param name="itemId">Kod clone</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public bool DeleteClone(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Updatuje clone v databazi
        /// </summary>
        /// <param name="item">Clone Dto objekt</param>
        /// <param name="data">Data souboru</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public bool UpdateClone(CloneDto item, byte[] data = null, LiteEditClient leClient = null)
        {
            return UpdateItem(item, data, GetPsClientFromLiteEditClient(leClient));
        }
    }
}
