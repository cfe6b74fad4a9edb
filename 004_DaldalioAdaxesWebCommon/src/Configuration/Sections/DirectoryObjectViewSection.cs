/*
 * Base for every section kind. It holds the id, title, description and hidden-by-default flag
 * given at construction, and each subclass reports its kind through SectionType. A one-way
 * read-only flag lets settable members in subclasses reject changes once the view has been frozen.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using System;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Resources;


	[Serializable]
	public abstract class DirectoryObjectViewSection
	{
		private readonly string id;
		private readonly string title;
		private readonly string description;
		private readonly bool hiddenByDefault;
		/// <summary>
		/// Starts false and is only ever set to true; no member clears it again.
		/// </summary>
		private bool isReadOnly;


		protected DirectoryObjectViewSection(string id, string title, string description, bool hiddenByDefault)
		{
			this.id = id;
			this.hiddenByDefault = hiddenByDefault;
			this.title = title;
			this.description = description;
		}


		public string Id
		{
			get { return id; }
		}


		public bool HiddenByDefault
		{
			get { return hiddenByDefault; }
		}


		public string Title
		{
			get { return title; }
		}


		public string Description
		{
			get { return description; }
		}


		public abstract ADM_WEBUI_SECTION_TYPE_ENUM SectionType { get; }


		public void MakeReadOnly()
		{
			isReadOnly = true;
		}


		/// <summary>
		/// Subclass setters call this before changing state;
		/// ExchangePropertiesSection.RecipientTypeSettings is one such setter.
		/// </summary>
		protected void EnsureNotReadOnly()
		{
			if (isReadOnly)
				throw new InvalidOperationException(Strings.ErrorInstanceCannotBeModified);
		}
	}
}
