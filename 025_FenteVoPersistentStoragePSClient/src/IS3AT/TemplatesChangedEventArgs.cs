/*
 * Event arguments for template changes, holding either one template change record or a list of
 * them.
 */
using System.Collections.Generic;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
	public class TemplatesChangedEventArgs : DtoChangedEventArgs<TemplateChangeInfo>
	{
		public TemplatesChangedEventArgs(TemplateChangeInfo changedTemplate) :
			base(changedTemplate)
		{
		}

		public TemplatesChangedEventArgs(IList<TemplateChangeInfo> changedTemplates) :
			base(changedTemplates)
		{
		}
	}
}
