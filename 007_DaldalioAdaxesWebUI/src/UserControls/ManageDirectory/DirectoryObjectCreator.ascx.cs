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
	/// Represents a base class for Directory Object Creator.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class DirectoryObjectCreator : UserControlBase, IDirectoryObjectCreator
	{
		/// <summary>
		/// Base creator: the parent's context and the object type are supplied by the host page,
		/// and the presenter creates the object on Save.
		/// </summary>
		DirectoryObjectContext newObjectContext;
		string newObjectType;
		DirectoryObjectContext parentObjectContext;
		DirectoryObjectCreatorPresenter presenter;

		/// <summary>
		/// When overriden in inherited class, returns Form View of current Creator.
		/// </summary>
		protected abstract DirectoryObjectFormView FormView
		{ get; }

		/// <summary>
		/// Methods that must be overriden in inherited classes to check whether object of passed type can be created by Directory Object Creator.
		/// </summary>
		/// <param name="objectType">Object type to check.</param>
		/// <returns>True if Directory Object Creator supports passed object type.</returns>
		protected abstract bool IsObjectTypeSupported(string objectType);

		#region IDirectoryObjectCreator members
		/// <see cref="IDirectoryObjectCreator.NewObjectContext"/>
		DirectoryObjectContext IDirectoryObjectCreator.NewObjectContext
		{
			get { return NewObjectContext; }
			set { this.NewObjectContext = value; }
		}

		/// <see cref="IDirectoryObjectCreator.GetNewObjectPropertyValues"/>
		IDictionary<string, object[]> IDirectoryObjectCreator.GetNewObjectPropertyValues()
		{
			return GetNewObjectPropertyValues();
		}

		/// <see cref="IDirectoryObjectCreator.GetNewObjectPropertyMasks"/>
		IDictionary<string, int> IDirectoryObjectCreator.GetNewObjectPropertyMasks()
		{
			return GetNewObjectPropertyMasks();
		}

		/// <see cref="IDirectoryObjectCreator.NewObjectType"/>
		string IDirectoryObjectCreator.NewObjectType
		{
			get { return NewObjectType; }
		}

		/// <see cref="IDirectoryObjectCreator.ParentObjectContext"/>
		DirectoryObjectContext IDirectoryObjectCreator.ParentObjectContext
		{
			get { return ParentObjectContext; }
		}

		/// <see cref="IDirectoryObjectCreator.DisplayObject"/>
		void IDirectoryObjectCreator.DisplayObject(string objectPath)
		{
			DisplayObject(objectPath);
		}
		#endregion

		/// <summary>
		/// Gets or sets the object type specific for directory object creator. Throws NotSupportedException if set value is not supported.
		/// </summary>
		public string NewObjectType
		{
			get { return this.newObjectType; }
			set
			{
				// The type is checked on assignment, so an unsupported type fails before any form
				// is built. Derived checks also throw on null or empty values.
				if (!this.IsObjectTypeSupported(value))
				{
					string messageText = Strings.ErrorObjectTypeNotSupportedTemplate;
					string message = ExceptionHelper.FormatMessage(messageText, value);
					throw new NotSupportedException(message);
				}
				this.newObjectType = value;
			}
		}

		/// <summary>
		/// Gets or sets the DirectoryObjectContext of parent of directory object being created.
		/// </summary>
		public DirectoryObjectContext ParentObjectContext
		{
			get { return this.parentObjectContext; }
			set { this.parentObjectContext = value; }
		}

		/// <summary>
		/// Returns a dictionary of attribute values of object to be created.
		/// </summary>
		/// <returns>A dictionary of attribute values of object to be created.</returns>
		protected virtual IDictionary<string, object[]> GetNewObjectPropertyValues()
		{
			return this.FormView.PropertyValues;
		}

		/// <summary>
		/// Returns a dictionary of attribute masks of object to be created.
		/// </summary>
		/// <returns>A dictionary of attribute masks of object to be created.</returns>
		protected virtual IDictionary<string, int> GetNewObjectPropertyMasks()
		{
			return this.FormView.PropertyMasks;
		}

		/// <summary>
		/// Returns a <see cref="DirectoryObjectContext"/> of new object created during current session of Creator.
		/// </summary>
		protected DirectoryObjectContext NewObjectContext
		{
			get { return this.newObjectContext; }
			set { this.newObjectContext = value; }
		}

		/// <summary>
		/// Returns current Presenter. Creates the new one if it is not yet created.
		/// </summary>
		/// <value>Current Presenter.</value>
		protected DirectoryObjectCreatorPresenter Presenter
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
		{ }

		/// <summary>
		/// Creates a Presenter of required type.
		/// </summary>
		/// <returns>Presenter instance.</returns>
		protected virtual DirectoryObjectCreatorPresenter CreatePresenter()
		{
			return new DirectoryObjectCreatorPresenter(this);
		}

		/// <summary>
		/// Performs a redirect on specified <paramref name="objectPath"/>.
		/// </summary>
		/// <param name="objectPath">Object path of object to be redirected.</param>
		protected void DisplayObject(string objectPath)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectPath, "objectPath");
			string url = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", objectPath);
			// The redirect ends the response, so nothing after it runs.
			Response.Redirect(url, true);
		}

		/// <inheritdoc />
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			DirectoryObjectFormViewInitializer.InitFormView(this.FormView, null);

			this.FormView.Save += this.FormView_Save;
		}

		/// <summary>
		/// Handles an event that occurs when a Save button is clicked.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void FormView_Save(object sender, EventArgs e)
		{
			if (this.Page.IsValid)
				this.Presenter.Save();
		}

		/// <inheritdoc />
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Presenter.Load runs first because it may supply NewObjectContext, which the form
			// view reads next.
			this.Presenter.Load();
			this.FormView.TargetObjectContext = this.NewObjectContext;
			// ParentObjectContext must be set before load; Cancel goes back to the parent
			// container.
			this.FormView.CancelUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", this.ParentObjectContext.Snapshot.AdsPath);
		}
	}
}
