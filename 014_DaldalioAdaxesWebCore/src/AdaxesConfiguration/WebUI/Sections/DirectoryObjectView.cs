using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Represents a WebUI object view.
	/// </summary>
	public class DirectoryObjectView
	{
		private readonly bool navigationLinksEnabled;
		/// <summary>
		/// Never null: a null array becomes an empty collection. Order follows the array passed in.
		/// </summary>
		private ReadOnlyCollection<DirectoryObjectViewSection> sections;

		/// <summary>
		/// Initializes a new instance of <see cref="DirectoryObjectView"/> class.
		/// </summary>
		/// <param name="navigationLinksEnabled">
		/// <value>True</value> if navigation links are enabled; <value>false</value> otherwise.
		/// </param>
		/// <param name="sections">WebUI object view sections.</param>
		public DirectoryObjectView(bool navigationLinksEnabled, DirectoryObjectViewSection[] sections)
		{
			this.navigationLinksEnabled = navigationLinksEnabled;
			// The wrapper is a view over the caller's array rather than a copy, so the sections
			// list itself stays changeable through that array.
			this.sections =
				new ReadOnlyCollection<DirectoryObjectViewSection>(
					sections ?? Array.Empty<DirectoryObjectViewSection>());
		}

		/// <summary>
		/// Gets a value that indicates if WebUI navigation links are enabled.
		/// </summary>
		/// <value><value>True</value> if WebUI navigation links are enabled; <value>false</value> otherwise.</value>
		public bool NavigationLinksEnabled
		{
			get { return navigationLinksEnabled; }
		}

		/// <summary>
		/// Gets WebUI object view sections.
		/// </summary>
		public ReadOnlyCollection<DirectoryObjectViewSection> Sections
		{
			get { return sections; }
		}

		/// <summary>
		/// Marks the instance and all owned data as immutable.
		/// </summary>
		public void MakeReadOnly()
		{
			// Only the sections are frozen. The view has no read-only flag of its own, and a null
			// entry in the sections array would throw here.
			foreach (var section in sections)
				section.MakeReadOnly();
		}
	}
}
