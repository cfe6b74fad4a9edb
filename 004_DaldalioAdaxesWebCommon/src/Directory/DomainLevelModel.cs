/*
 * Two holders for functional level choices. The domain model pairs the levels that can be chosen
 * with the domain controllers listed as not appropriate. The forest model adds domains listed as
 * NT mixed mode or Windows 2003 interim. Arrays are stored and returned as the same references, so
 * a change made by one caller is seen by all.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DomainLevelModel
	{
		int[] availableLevels;
		string[] notAppropriateDCs;

		public DomainLevelModel(int[] availableLevels, string[] notAppropriateDCs)
		{
			this.availableLevels = availableLevels;
			this.notAppropriateDCs = notAppropriateDCs;
		}

		public int[] AvailableLevels
		{
			get { return this.availableLevels; }
		}

		public string[] NotAppropriateDCs
		{
			get { return this.notAppropriateDCs; }
		}
	}

	public class ForestLevelModel : DomainLevelModel
	{
		string[] ntMixedModeDomains;
		string[] win2003InterimDomains;

		public ForestLevelModel(int[] availableLevels, string[] notAppropriateDCs,
			string[] ntMixedModeDomains, string[] win2003InterimDomains)
			: base(availableLevels, notAppropriateDCs)
		{
			this.ntMixedModeDomains = ntMixedModeDomains;
			this.win2003InterimDomains = win2003InterimDomains;
		}

		public string[] NtMixedModeDomains
		{
			get { return this.ntMixedModeDomains; }
		}

		public string[] Win2003InterimDomains
		{
			get { return this.win2003InterimDomains; }
		}
	}
}
