/*
 * Detects changes between two snapshots of breaker data. Breaker lists are compared as unordered
 * collections. Status words are compared only through their Mcb and Gcb used, closed and
 * synchronizing flags.
 */
using System.Collections.Generic;
using System.Linq;
using FenteVo.Communication.ConnectionManager.Breakers;
using FenteVo.Controller.Entities;

namespace FenteVo.Communication.ConnectionManager.Breakers
{
	public static class BreakersChangeDetector
	{
		public static bool BreakersChanged(IEnumerable<ControllerBreaker> oldBreakers, IEnumerable<ControllerBreaker> newBreakers)
		{
			if (oldBreakers == null && newBreakers == null)
				return false;
			if (oldBreakers == null || newBreakers == null)
				return true;

			// Sorting both sides by Meaning makes the result ignore input order. SequenceEqual
			// then uses the element type's default equality, so any difference in count or in
			// duplicates counts as a change.
			var orderedOldBreakers = oldBreakers.OrderBy(breaker => breaker.Meaning);
			var orderedNewBreakers = newBreakers.OrderBy(breaker => breaker.Meaning);
			return !orderedOldBreakers.SequenceEqual(orderedNewBreakers);
		}

		public static bool BreakersRelatedBitsChanged(StatusDW oldStatusDW, StatusDW newStatusDW)
		{
			// A missing status word on either side reports no change, whereas BreakersChanged
			// reports a change when only one side is null.
			if (oldStatusDW == null || newStatusDW == null)
				return false;

			return oldStatusDW.IsMcbUsed != newStatusDW.IsMcbUsed
				|| oldStatusDW.IsMcbClosed != newStatusDW.IsMcbClosed
				|| oldStatusDW.IsMcbSynchronizing != newStatusDW.IsMcbSynchronizing
				|| oldStatusDW.IsGcbUsed != newStatusDW.IsGcbUsed
				|| oldStatusDW.IsGcbClosed != newStatusDW.IsGcbClosed
				|| oldStatusDW.IsGcbSynchronizing != newStatusDW.IsGcbSynchronizing;
		}
	}
}
