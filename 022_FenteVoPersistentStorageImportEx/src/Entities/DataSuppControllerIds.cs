/*
 * Imports lists of supported controllers. Each SuppControllerId inner node becomes one
 * SuppControllerId through LoadSuppController, which appends it to the list on a
 * SuppControllerIdsDto. The parameter names match those written by
 * DataExportSuppContollerIds.GetInnerTypesForSuppControllers. Plain parameters on the entity
 * itself are ignored.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal abstract class DataSuppControllerIds: ImportItemDto
    {
        protected DataSuppControllerIds(PsClient client, XmlFileConsts.TransformIds transform)
          : base(client, transform)
        {
        }

        /// <summary>
        /// Each call handles one inner node; inner types with any other name are ignored.
        /// </summary>
        protected override void LoadInnerType(ItemDto inputItem, XmlNode node, string type)
        {
            if (type.Equals("SuppControllerId", StringComparison.InvariantCultureIgnoreCase))
            {
                // The item's current list is passed in, so the new controller is appended to it
                // rather than replacing it.
                LoadSuppController(x => { ((SuppControllerIdsDto)inputItem).SuppControllerIds = x; }, ((SuppControllerIdsDto)inputItem).SuppControllerIds, node); 
            }

        }

        /// <summary>
        /// Reads one controller from the Parameter children of inputNode, adds it to actualValue,
        /// then stores the list through setParameter.
        /// </summary>
        internal static void LoadSuppController(Action<List<SuppControllerId>> setParameter, List<SuppControllerId> actualValue, XmlNode inputNode)
        {
            // A missing list is created here; setParameter below is what stores it on the item.
            if (actualValue == null)
            {
                actualValue = new List<SuppControllerId>();
            }

            // Fields not given in the node keep these defaults: zero for the three ids and null
            // for the version.
            var suppController = new SuppControllerId(0, 0, 0, null);
            foreach (XmlNode node in inputNode.ChildNodes)
            {
                // Only Parameter nodes with a usable value attribute count. Unknown names and
                // other nodes are skipped without logging.
                if (XmlFileConsts.CheckNodeAndName(node, "Parameter") && XmlFileConsts.AttributeIsOk(node.Attributes["value"]))
                {
                    var parName = node.Attributes["name"].Value;
                    var parValue = node.Attributes["value"].Value;

                    if (parName.Equals("ApplicationBranch", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetValue(x => { suppController.ApplicationBranch = x; }, parValue, int.MaxValue, int.MinValue);
                    }
                    else if (parName.Equals("ApplicationType", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetValue(x => { suppController.ApplicationType = x; }, parValue, int.MaxValue, int.MinValue);
                    }
                    else if (parName.Equals("ControllerType", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetValueByte(x => { suppController.ControllerType = x; }, parValue, byte.MaxValue, byte.MinValue);
                    }
                    else if (parName.Equals("ApplicationVersion", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetValue(x => { suppController.ApplicationVersion = x; }, parValue);
                    }
                    else if (parName.Equals("ControllerTypeValidation", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetEnum<ValueValidationType>(x => { suppController.ControllerTypeValidation = x; }, parValue);
                    }
                    else if (parName.Equals("ApplicationTypeValidation", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetEnum<ValueValidationType>(x => { suppController.ApplicationTypeValidation = x; }, parValue);
                    }
                    else if (parName.Equals("ApplicationBranchValidation", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetEnum<ValueValidationType>(x => { suppController.ApplicationBranchValidation = x; }, parValue);
                    }
                    else if (parName.Equals("ApplicationVersionValidation", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetEnum<ValueValidationType>(x => { suppController.ApplicationVersionValidation = x; }, parValue);
                    }

                }
            }

            // A controller the list's Contains check already finds is not added again. For
            // example, inner nodes A, B, A give a list of A and B.
            if (!actualValue.Contains(suppController))
            {
                actualValue.Add(suppController);
            }
            // Called even when nothing was added, so a list created above still reaches the item.
            setParameter(actualValue);
        }

        /// <summary>
        /// Left empty: this entity takes its data only from inner types.
        /// </summary>
        protected override void SetValue(ItemDto inputItem, string name, string value)
        {

        }

    }
}
