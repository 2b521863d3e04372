/*
 * Base for the LiteEdit helpers. It turns a LiteEditClient into the PsClient that the inherited
 * item methods take, and adds two save flows on top of them. SaveItem updates a stored non-default
 * item or adds a new one. SaveItemAs always adds, giving the item a fresh Id when its Id is
 * already taken.
 */
using System;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public abstract class BaseLiteEditHelperClass : BaseHelperClass
    {
        /// <summary>
        /// Registruje LiteEditClienta do systemu
        /// </summary>
        /// <param name="client"></param>
        public void RegisterLiteEditClient(LiteEditClient client)
        {
            RegisterPsClient(client?.Client);
        }

        protected bool SaveItem<T>(T item, byte[] data, Func<T, byte[], LiteEditClient, bool> addMethod,
            Func<T, byte[], LiteEditClient, bool> updateMethod, LiteEditClient client = null) where T : ItemDto
        {
            if (item == null)
            {
                return false;
            }

            bool isDefault;
            PsClient psClient = client?.Client;

            if (ItemExists(item.Id, out isDefault, psClient))
            {
                // An existing non-default item is updated in place, with IsDefault cleared first.
                if (!isDefault)
                {
                    item.IsDefault = false;
                    return updateMethod(item, data, client);
                }
                // An existing default item is never overwritten: the item gets a new Id and is
                // added as a separate copy.
                item.Id = Guid.NewGuid();
            }

            return addMethod(item, data, client);
        }

        public bool SaveItemAs<T>(T item, byte[] data, Func<T, byte[], LiteEditClient, bool> addMethod, LiteEditClient client = null) where T : ItemDto
        {
            if (item == null)
            {
                return false;
            }
            try
            {
                PsClient psClient = client?.Client;

                // An unknown Id may surface as ArgumentOutOfRangeException. The catch below
                // handles that case by also assigning a new Id.
                if (ItemExists(item.Id, psClient))
                {
                    item.Id = Guid.NewGuid();
                }
            }
            catch (ArgumentOutOfRangeException) //Item not found
            {
                item.Id = Guid.NewGuid(); //Item does not exist - create new item
            }
            return addMethod(item, data, client);
        }

        protected PsClient GetPsClientFromLiteEditClient(LiteEditClient leClient)
        {
            return leClient?.Client;
        }
    }
}
