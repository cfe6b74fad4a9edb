using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represents a base class for Directory Object Editors.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class DirectoryObjectEditor : UserControlBase, IDirectoryObjectEditor
	{
		/// <summary>
		/// Base editor: it wires the form view's Save to the presenter and returns to the object's
		/// view page after the save.
		/// </summary>
		DirectoryObjectContext targetObjectContext;
		DirectoryObjectEditorPresenter presenter;

		/// <summary>
		/// Returns a Directory Object Form View of current Editor.
		/// </summary>
		protected abstract DirectoryObjectFormView FormView
		{ get; }

		/// <summary>
		/// Returns a Header of current Editor.
		/// </summary>
		protected abstract DirectoryObjectHeaderBase Header
		{ get; }

		#region IDirectoryObjectEditor members

		/// <see cref="IDirectoryObjectEditor.GetObjectPropertyValues"/>
		IDictionary<string, object[]> IDirectoryObjectEditor.GetObjectPropertyValues()
		{
			// The explicit interface members forward to protected members so that derived editors
			// can override the values and masks.
			return GetObjectPropertyValues();
		}

		/// <see cref="IDirectoryObjectEditor.GetObjectPropertyMasks"/>
		IDictionary<string, int> IDirectoryObjectEditor.GetObjectPropertyMasks()
		{
			return GetObjectPropertyMasks();
		}

		/// <see cref="IDirectoryObjectEditor.TargetObjectContext"/>
		DirectoryObjectContext IDirectoryObjectEditor.TargetObjectContext
		{
			get { return TargetObjectContext; }
		}

		/// <see cref="IDirectoryObjectEditor.DisplayObject"/>
		void IDirectoryObjectEditor.DisplayObject(string objectPath)
		{
			DisplayObject(objectPath);
		}
		#endregion

		/// <inhertidoc />
		public DirectoryObjectContext TargetObjectContext
		{
			get { return this.targetObjectContext; }
			set { this.targetObjectContext = value; }
		}

		/// <summary>
		/// Returns a dictionary of attribute values of object to be saved.
		/// </summary>
		/// <returns>A dictionary of attribute values of object to be saved.</returns>
		protected virtual IDictionary<string, object[]> GetObjectPropertyValues()
		{
			return this.FormView.PropertyValues;
		}

		/// <summary>
		/// Returns a dictionary of attribute masks of object to be saved.
		/// </summary>
		/// <returns>A dictionary of attribute masks of object to be saved.</returns>
		protected virtual IDictionary<string, int> GetObjectPropertyMasks()
		{
			return this.FormView.PropertyMasks;
		}

		/// <summary>
		/// Returns current Presenter. Creates the new one if it is not yet created.
		/// </summary>
		/// <value>Current Presenter.</value>
		protected DirectoryObjectEditorPresenter Presenter
		{
			get
			{
				if (this.presenter == null)
					this.presenter = CreatePresenter();
				return this.presenter;
			}
		}

		/// <inheritdoc />
		public virtual void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
			if (propertiesToLoad == null)
				throw new ArgumentNullException("propertiesToLoad");

			// Header and form view each add the attributes they display; the collection removes
			// duplicates.
			this.Header.AddPropertiesToLoad(propertiesToLoad);
			this.FormView.AddPropertiesToLoad(propertiesToLoad);
		}

		/// <summary>
		/// Creates a Presenter of required type.
		/// </summary>
		/// <returns>Presenter instance.</returns>
		protected virtual DirectoryObjectEditorPresenter CreatePresenter()
		{
			return new DirectoryObjectEditorPresenter(this);
		}

		/// <summary>
		/// Redirects to a passed object's View page. For the case when Editor renames itself, passed object path differs from current object path.
		/// </summary>
		/// <param name="objectPath">Object path of object being edited.</param>
		protected void DisplayObject(string objectPath)
		{
			// The path may differ from the current object's path after a rename, so the caller
			// passes the path explicitly.
			ExceptionHelper.ThrowIfNullOrEmpty(objectPath, "objectPath");
			Response.Redirect(UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", objectPath));
		}

		/// <inheritdoc />
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// The form view is initialised and Save is subscribed in OnInit, before postback
			// events are raised; a later subscription would miss the Save click.
			DirectoryObjectFormViewInitializer.InitFormView(this.FormView, null);
			this.FormView.Save += this.FormView_Save;
		}

		/// <inheritdoc />
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The contexts are pushed in OnLoad, so TargetObjectContext must be assigned before
			// the control loads.
			this.Header.TargetObjectContext = this.TargetObjectContext;
			this.FormView.TargetObjectContext = this.TargetObjectContext;
			// Cancel returns to the view page of the object being edited.
			this.FormView.CancelUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", this.TargetObjectContext.Snapshot.AdsPath);
			// The presenter loads after the header and form view have their contexts.
			this.Presenter.Load();
		}

		/// <summary>
		/// Occurs on a user pressing Save button on a containing DirectoryObjectFormView.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">The instance containing the event data.</param>
		void FormView_Save(object sender, EventArgs e)
		{
			// Validators must have passed; otherwise nothing is saved and the page redisplays with
			// validation messages.
			if (this.Page.IsValid)
				this.Presenter.Save();
		}
	}
}
