using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Represents a WebUI object view section.
	/// </summary>
	public abstract class DirectoryObjectViewSection
	{
		private readonly string id;
		private readonly string title;
		private readonly string description;
		private readonly bool hiddenByDefault;
		/// <summary>
		/// Starts false and only MakeReadOnly sets it; there is no way to clear it again.
		/// </summary>
		private bool isReadOnly;
		
		/// <summary>
		/// Initializes a new instance of <see cref="DirectoryObjectViewSection"/> class.
		/// </summary>
		protected DirectoryObjectViewSection(string id, string title, string description, bool hiddenByDefault)
		{
			// No argument is validated here; a null or empty title means a default title is
			// expected to be shown instead.
			this.id = id;
			this.hiddenByDefault = hiddenByDefault;
			this.title = title;
			this.description = description;
		}

		/// <summary>
		/// Gets section type;
		/// </summary>
		public abstract ADM_WEBUI_SECTION_TYPE_ENUM SectionType { get; }

		/// <summary>
		/// Gets the section id.
		/// </summary>
		public string Id
		{
			get { return id; }
		}

		/// <summary>
		/// Gets a value that indicates if the section should be hidden by default.
		/// </summary>
		public bool HiddenByDefault
		{
			get { return hiddenByDefault; }
		}

		/// <summary>
		/// Gets the section title. If null or empty, then a default title should be used.
		/// </summary>
		public string Title
		{
			get { return title; }
		}

		/// <summary>
		/// Gets the section description. Shown below the section title.
		/// </summary>
		public string Description
		{
			get { return description; }
		}

		/// <summary>
		/// Marks the instance and all owned data as immutable.
		/// </summary>
		public void MakeReadOnly()
		{
			// One-way switch. Only setters that call EnsureNotReadOnly are blocked after this;
			// getters and objects reached through them stay as they are.
			isReadOnly = true;
		}

		/// <summary>
		/// Subclass setters must call this before changing state so that a frozen section rejects
		/// the change.
		/// </summary>
		protected void EnsureNotReadOnly()
		{
			if (isReadOnly)
				throw new InvalidOperationException(Strings.ErrorInstanceCannotBeModified);
		}
	}
}
