/*
 * Pairs one merged property pattern item with the patterns that contributed to it. The merger
 * returns one of these per property name.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns {

	[Serializable]
	public class AdmPropertyPatternItemMergeResult : IAdmPropertyPatternItemMergeResult {

		private IAdmPropertyPatternItemInfo mergedItem;
		private IAdmPropertyPatternInfo[] usedPropertyPatterns;

		public AdmPropertyPatternItemMergeResult(IAdmPropertyPatternItemInfo mergedItem, IAdmPropertyPatternInfo[] usedPropertyPatterns) {
			// Both arguments are required. The used-pattern array may be empty but not null; it is
			// empty when no pattern contributed anything to that property.
			if (mergedItem == null) {
				throw new ArgumentNullException("mergedItem");
			}
			if (usedPropertyPatterns == null) {
				throw new ArgumentNullException("usedPropertyPatterns");
			}

			this.mergedItem = mergedItem;
			this.usedPropertyPatterns = usedPropertyPatterns;
		}
	
		public IAdmPropertyPatternItemInfo MergedItem {
			get { return mergedItem; }
		}

		public IAdmPropertyPatternInfo[] UsedPropertyPatterns {
			get { return usedPropertyPatterns; }
		}
	}
}
