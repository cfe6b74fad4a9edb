#nullable disable
using System;
using Daldalio.Adaxes.Management.WebInterface.FormsAndViews;
using System.Xml.Serialization;
using System.Collections.Generic;
using Daldalio.Adaxes.Management.WebInterface;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	/// <summary>
	/// Configuration of views used for managed objects of a type. 
	/// </summary>
	public class ObjectTypeConfiguration : ConfigurationSettingsContainer
	{
		/// <summary>
		/// Directory object type to which configured actions apply.
		/// </summary>
		[XmlAttribute("objectType")]
		public string ObjectType
		{
			get { return this.objectType; }
			set { this.objectType = value; }
		}

		/// <summary>
		/// Details View to use for viewing objects of the specified object type.
		/// </summary>
		[XmlIgnore]
		public DirectoryObjectView DetailsView
		{
			// Read-only; only XML deserialization, through DetailsViewInternal, can replace the
			// view.
			get { return this.detailsView; }
		}

		/// <summary>
		/// Create page view to use for creating objects of the specified object type.
		/// </summary>
		[XmlIgnore]
		public DirectoryObjectView CreateView
		{
			get { return this.createView; }
		}

		/// <summary>
		/// Modify page view to use for editing objects of the specified object type.
		/// </summary>
		[XmlIgnore]
		public DirectoryObjectView ModifyView
		{
			get { return this.modifyView; }
		}

		/// <summary>
		/// Rename page view to use for editing objects of the specified object type.
		/// </summary>
		[XmlIgnore]
		public DirectoryObjectView RenameView
		{
			get { return this.renameView; }
		}

		[XmlElement("detailsView", Namespace = "http://daldalio.com/adaxes")]
		public DirectoryObjectView DetailsViewInternal
		{
			get { return this.detailsView; }
			// A null view is replaced with an empty one, so the view fields are never null.
			set { this.detailsView = value ?? new DirectoryObjectView(); }
		}

		[XmlElement("createView", Namespace = "http://daldalio.com/adaxes")]
		public DirectoryObjectView CreateViewInternal
		{
			get { return this.createView; }
			// Null is replaced with an empty view, which keeps the field non-null.
			set { this.createView = value ?? new DirectoryObjectView(); }
		}

		[XmlElement("modifyView", Namespace = "http://daldalio.com/adaxes")]
		public DirectoryObjectView ModifyViewInternal
		{
			get { return this.modifyView; }
			// Null is replaced with an empty view, which keeps the field non-null.
			set { this.modifyView = value ?? new DirectoryObjectView(); }
		}

		[XmlElement("renameView", Namespace = "http://daldalio.com/adaxes")]
		public DirectoryObjectView RenameViewInternal
		{
			get { return this.renameView; }
			// Null is replaced with an empty view, which keeps the field non-null.
			set { this.renameView = value ?? new DirectoryObjectView(); }
		}

		#region Helpers

		/// <summary>
		/// All four views are always added, in details, create, modify, rename order. They are
		/// never null because of the field initializers and the setters that replace null.
		/// </summary>
		protected override void AddChildContainers(
			IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);
			children.Add(detailsView);
			children.Add(createView);
			children.Add(modifyView);
			children.Add(renameView);
		}

		#endregion Helpers

		#region Fields

		private string objectType;
		private DirectoryObjectView detailsView = new DirectoryObjectView();
		private DirectoryObjectView createView = new DirectoryObjectView();
		private DirectoryObjectView modifyView = new DirectoryObjectView();
		private DirectoryObjectView renameView = new DirectoryObjectView();

		#endregion Fields
	}
}
