/*
 * Reads and writes control window templates through the inherited item operations, using one
 * singleton instance. The main lookup picks a template for an exact controller type, application
 * type and branch whose application and library versions do not exceed the requested ones. It
 * falls back across languages and returns the record together with its stored bytes. The other
 * methods forward an item or Guid to the inherited get, add, delete and update calls, using the
 * storage client resolved from the optional LiteEdit client.
 */
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.Linq;



namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class CtrlWinTemplateHelper: BaseLiteEditHelperClass
    {

        /// <summary>
        /// Supplies the stored object type to the inherited item operations, since the calls in
        /// this class pass no type of their own.
        /// </summary>
        protected override CoreObjectType DataType => CoreObjectType.ControlWindow;

        private static readonly CtrlWinTemplateHelper Instance = new CtrlWinTemplateHelper();

        private CtrlWinTemplateHelper() { }

        public static CtrlWinTemplateHelper GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// A requested LCID with no match retries with English. English with no match retries with
        /// no language filter, so at most three queries run. A null LCID with no match returns null
        /// and sets data to null.
        /// </summary>
        public ControlWindowDto GetControlWindowTemplate(byte controllerType, int applicationType, int applicationBranch, 
            Version applicationVersion, Version gaugeControlsVersion, out byte[] data, int? languageLcid = null, LiteEditClient leClient = null)
        {
            Func<ControlWindowDto, bool> templateFilter = t =>
            {
                if( t.ControllerType == controllerType && t.ApplicationType == applicationType 
                    && t.ApplicationBranch == applicationBranch && t.ApplicationVersion <= applicationVersion
                   && t.LibraryVersion <= gaugeControlsVersion ) 
                {
                    if (languageLcid != null)
                    {
                        return t.FdLanguageLcid == languageLcid;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            };

            var items = GetItems(templateFilter, GetPsClientFromLiteEditClient(leClient));
            


            if (items == null || items.Count == 0)
            {

                if (languageLcid != null)
                {
                   return GetControlWindowTemplate(controllerType, applicationType, applicationBranch, applicationVersion, gaugeControlsVersion, 
                       out data, languageLcid == LeConsts.LcidEnglish ? null : (int?)LeConsts.LcidEnglish, leClient);
                }

                data = null;
                return null;

            }
            else
            {
                // get newest one
                ControlWindowDto newestItem = items.First();
                // The highest ApplicationVersion wins; on equal versions the first returned item
                // is kept.
                foreach (var i in items)
                {
                    if (newestItem.ApplicationVersion < i.ApplicationVersion)
                    {
                        newestItem = i;
                    }
                }
                // The template bytes come from a second fetch by the chosen record's Id.
                data = GetFieldData(newestItem.Id, GetPsClientFromLiteEditClient(leClient));

                return newestItem;
            }
        }

        public byte[] GetCtrlWinTemplateData(ControlWindowDto item, LiteEditClient leClient = null)
        {
            return GetCtrlWinTemplateData(item.Id, leClient);
        }

        public byte[] GetCtrlWinTemplateData(Guid itemId, LiteEditClient leClient = null)
        {
            return GetFieldData(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool AddControlWindowTemplate(ControlWindowDto item, byte[] fieldData, LiteEditClient leClient = null)
        {
            return AddItem(item, fieldData, GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteGetControlWindowTemplate(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateGetControlWindowTemplate(ControlWindowDto item, byte[] data = null, LiteEditClient leClient = null)
        {
            return UpdateItem(item, data, GetPsClientFromLiteEditClient(leClient));
        }
    }
}
