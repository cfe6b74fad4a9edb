/*
 * Holds the ordered list of sections shown for a directory object, plus a flag for navigation
 * links. MakeReadOnly freezes every section it holds.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using System;
	using System.Collections.ObjectModel;

	[Serializable]
	public class DirectoryObjectView
	{
		private readonly bool navigationLinksEnabled;
		private ReadOnlyCollection<DirectoryObjectViewSection> sections;

		public DirectoryObjectView(
			bool navigationLinksEnabled,
			DirectoryObjectViewSection[] sections)
		{
			this.navigationLinksEnabled = navigationLinksEnabled;
			// A null array becomes an empty collection. Otherwise the caller's array is wrapped
			// rather than copied, so later writes to that array show through Sections.
			this.sections = new ReadOnlyCollection<DirectoryObjectViewSection>(sections ?? new DirectoryObjectViewSection[0]);
		}


		public bool NavigationLinksEnabled
		{
			get { return navigationLinksEnabled; }
		}


		public ReadOnlyCollection<DirectoryObjectViewSection> Sections
		{
			get { return sections; }
		}


		public void MakeReadOnly()
		{
			foreach (var section in sections)
				section.MakeReadOnly();
		}
	}
}
