/*
 * Base for forms that create a new directory object. The new object is held as the inherited
 * TargetObject, so assigning NewObjectInfo also passes it to the form view, while the parent
 * object and the new object type sit in plain fields. The explicit interface members forward to
 * these properties for the presenter. At init, the save button and its loading text switch to the
 * create strings.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Resources;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public abstract class DirectoryObjectCreator : DirectoryObjectFormViewControl, IDirectoryObjectCreator
	{
		/// <summary>
		/// Plain fields, not view state, so these values last only for the current request unless
		/// set again.
		/// </summary>
		private BoundDirectoryObjectInfo parentObjectInfo;
		private string newObjectType;

		#region IDirectoryObjectCreator Members

		BoundDirectoryObjectInfo IDirectoryObjectCreator.NewObjectInfo
		{
			get { return NewObjectInfo; }
			set { NewObjectInfo = value; }
		}

		string IDirectoryObjectCreator.NewObjectType
		{
			get { return NewObjectType; }
			set { NewObjectType = value; }
		}

		BoundDirectoryObjectInfo IDirectoryObjectCreator.ParentObjectInfo
		{
			get { return ParentObjectInfo; }
			set { ParentObjectInfo = value; }
		}

		#endregion

		public string Title
		{
			get { return TitleControl.InnerHtml; }
			set { TitleControl.InnerHtml = value; }
		}

		public string NewObjectType
		{
			get { return newObjectType; }
			set { newObjectType = value; }
		}

		protected BoundDirectoryObjectInfo ParentObjectInfo
		{
			get { return parentObjectInfo; }
			set { parentObjectInfo = value; }
		}

		/// <summary>
		/// Setting this goes through TargetObject, so null throws ArgumentNullException.
		/// </summary>
		protected BoundDirectoryObjectInfo NewObjectInfo
		{
			get { return TargetObject; }
			set { TargetObject = value; }
		}

		protected abstract System.Web.UI.HtmlControls.HtmlGenericControl TitleControl { get; }

		protected override IPresenter CreatePresenter()
		{
			return new DirectoryObjectCreatorPresenter(this);
		}


		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			FormView.SaveButtonText = Strings.Create;
			FormView.FormSubmitComponentLoadingPanelSubmitText = Strings.Creating;
		}


		/// <summary>
		/// The form stays visible in every mode; the title shows only in WholeControl mode.
		/// </summary>
		protected override void SetDisplayMode(DirectoryObjectFormViewControlDisplayMode mode)
		{
			FormView.Visible = true;
			TitleControl.Visible = mode == DirectoryObjectFormViewControlDisplayMode.WholeControl;
		}
	}
}
