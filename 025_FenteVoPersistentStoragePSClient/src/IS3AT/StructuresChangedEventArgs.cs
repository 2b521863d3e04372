/*
 * Event arguments for StructureChanged, holding either one structure change record or a list of
 * them from a bulk add.
 */
using System.Collections.Generic;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
	public class StructuresChangedEventArgs : DtoChangedEventArgs<StructureChangeInfo>
	{
		public StructuresChangedEventArgs(StructureChangeInfo changedStructure) :
			base(changedStructure)
		{
		}

		public StructuresChangedEventArgs(IList<StructureChangeInfo> changedStructures) :
			base(changedStructures)
		{
		}
	}
}
