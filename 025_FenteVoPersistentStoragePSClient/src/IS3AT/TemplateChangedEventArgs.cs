/*
 * Carries a template callback's change type and the affected TemplateDto to event handlers; only
 * this assembly can create it, and both values stay fixed afterwards.
 */
using System;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
    public class TemplateChangedEventArgs: EventArgs
    {
        internal TemplateChangedEventArgs(WcfConst.CallbackTypes changeType, TemplateDto template)
        {
            ChangeType = changeType;
            Template = template;
        }

        public WcfConst.CallbackTypes ChangeType { get; private set; }
        public TemplateDto Template { get; private set; }
    }
}
