/*
 * Supplies a DirectoryObjectHeader with its icon, name and description labels, action links and
 * additional operations panel, and creates a SimpleDirectoryObjectHeaderPresenter for itself.
 * Name, Description and SetObjectIconInfo write straight into those controls.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	using System;
	using Daldalio.Adaxes.Web.UI.Common.Controls;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Utils;
	using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
	using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations;

	public class SimpleDirectoryObjectHeader : DirectoryObjectHeader, ISimpleDirectoryObjectHeader
	{
		protected Image ObjectIcon;
		protected LabelWithoutID NameLabel;
		protected Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.ObjectActionsLinks ALinks;
		protected LabelWithoutID DescriptionLabel;
		protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations.AdditionalOperationsPanel AOpsPanel;

		public string Description
		{
			get { return DescriptionLabel.Text; }
			// Visibility follows the text: null or "" hides the label, while any other text such
			// as "Sales" shows it.
			set
			{
				DescriptionLabel.Text = value;
				DescriptionLabel.Visible = !String.IsNullOrEmpty( DescriptionLabel.Text );
			}
		}

		/// <summary>
		/// Only the icon's file name is passed in; CommonImages.BuildObjectTypeIconUrl turns it
		/// into the image URL.
		/// </summary>
		public void SetObjectIconInfo( string iconFileName,
			string altText )
		{
			ObjectIcon.ImageUrl = CommonImages.BuildObjectTypeIconUrl( iconFileName );
			ObjectIcon.AlternateText = altText;
		}

		protected override IPresenter CreatePresenter()
		{
			return new SimpleDirectoryObjectHeaderPresenter( this );
		}

		protected override ObjectActionsLinks ObjectActionsLinks
		{
			get { return ALinks; }
		}

		protected override AdditionalOperationsPanel AdditionalOperationsPanel
		{
			get { return AOpsPanel; }
		}

		/// <summary>
		/// Unlike Description, Name does not change visibility, so an empty name leaves the label
		/// shown.
		/// </summary>
		protected override string Name
		{
			get { return NameLabel.Text; }
			set { NameLabel.Text = value; }
		}
	}
}
