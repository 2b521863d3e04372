/*
 * Change record pairing a changed template with its change type.
 */
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
	public class TemplateChangeInfo : ObjectChangeInfo<TemplateDto>
	{
		public TemplateChangeInfo(TemplateDto changedObject, WcfConst.CallbackTypes changeType)
			: base(changedObject, changeType)
		{
		}
	}
}
