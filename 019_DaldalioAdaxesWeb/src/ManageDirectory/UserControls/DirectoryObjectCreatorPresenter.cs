using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Controls presentation of an IDirectoryObjectCreator user control.
	/// </summary>
	/// <remarks>
	/// In addition to its responsibilities, the class also
	/// provides handling for the case when the new object
	/// creation occurs via a legacy property page.
	/// </remarks>
	public class DirectoryObjectCreatorPresenter : DirectoryObjectFormViewControlPresenter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectCreatorPresenter"/> class.
		/// </summary>
		/// <param name="view">An <see cref="IDirectoryObjectCreator"/> instance.</param>
		public DirectoryObjectCreatorPresenter(IDirectoryObjectCreator view)
			: base(view)
		{
		}

		/// <summary>
		/// Performs the operations required to set the view up.
		/// </summary>
		/// <exception cref="InvalidOperationException"><see cref="IDirectoryObjectCreator.NewObjectType"/> is <see langword="null"/> or empty.</exception>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
			Justification = "Catch COMException, display it as an operation result")]
		protected override void LoadView()
		{
			// The cast assumes the view passed to the constructor implements
			// IDirectoryObjectCreator.
			IDirectoryObjectCreator view = (IDirectoryObjectCreator)View;

			if (String.IsNullOrEmpty(view.NewObjectType))
			{
				throw new InvalidOperationException(Strings.ErrorNewObjectNoType);
			}

			string objectClassDisplayName = AdsiSchemaHelper.GetObjectClassDisplayName(NearestService.Schema, view.NewObjectType);
			view.Title = String.Format(CultureInfo.CurrentCulture, Strings.CreateNewTemplate, objectClassDisplayName);

			string namingPropertyNamesWithSemicolons;
			try
			{
				IAdmClass adsiType = AdsiSchemaHelper.GetObjectClassByName(NearestService.Schema, view.NewObjectType);
				// Abstract and auxiliary classes cannot be instantiated, so the form is not set up
				// for them.
				if (adsiType.Abstract || adsiType.Auxiliary)
				{
					string message = String.Format(CultureInfo.CurrentCulture, Strings.ObjectTypeNotStructuralTemplate, view.NewObjectType);
					View.Page.DisplayResult(new OperationResult(message, OperationResultType.Error));
					return;
				}
				namingPropertyNamesWithSemicolons = (string)adsiType.NamingProperties;
			}
			catch (COMException comExc)
			{
				View.Page.DisplayResult(OperationResult.CreateErrorOperationResult(comExc, null));
				return;
			}

			// A fresh GUID gives a unique temporary name. This placeholder object exists only to
			// back the form, and its name is replaced when CreateObject builds the real object.
			string guidString = Guid.NewGuid().ToString("", CultureInfo.CurrentCulture);

			Rdn rdn = new Rdn(namingPropertyNamesWithSemicolons, guidString);
			string newObjectName = rdn.ToString();

			// Create only builds an unsaved object in memory; nothing is written until
			// AdsiHelper.CreateObject runs.
			IAdmTop admTop = (IAdmTop)((IADsContainer)view.ParentObjectInfo.AdmObject).Create(view.NewObjectType, newObjectName);
			view.NewObjectInfo = new BoundDirectoryObjectInfo(admTop);
			view.NewObjectInfo.FetchProperties(AttributeNames.AdaxesCalculatedAttributes);
		}

		/// <summary>
		/// Saves changes to the target directory object.
		/// </summary>
		/// <param name="modifications">A collection of property modifications.</param>
		/// <returns>Operation result.</returns>
		protected override OperationResult Save(System.Collections.Generic.IDictionary<string, PropertyModification> modifications)
		{
			string newObjectPath;
			return this.CreateObject(modifications, out newObjectPath);
		}

		/// <summary>
		/// Notifies the user control with a <see cref="DirectoryObjectFormView"/> that
		/// the operation was performed.
		/// </summary>
		/// <param name="args">The notification data.</param>
		/// <exception cref="ArgumentNullException"><paramref name="args"/> is <see langword="null"/>.</exception>
		protected override void OnOperationPerformed(DirectoryObjectOperationPerformedEventArgs args)
		{
			if (args == null)
			{
				throw new ArgumentNullException("args");
			}

			base.OnOperationPerformed(args);

			// Redirection follows the notification, because Response.Redirect ends the current
			// response.
			this.RedirectAfterCreation(args.OperationResult);
		}

		/// <summary>
		/// Creates the new object, configures it with the specified modifications and
		/// returns the operation result.
		/// </summary>
		/// <param name="modifications">A collection of property modifications.</param>
		/// <param name="newObjectPath">The path to the new object if it has been successfully created.</param>
		/// <returns>Operation result.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="modifications"/> is <see langword="null"/>.</exception>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
			Justification = "Catch COMException, return it as an operation result")]
		protected virtual OperationResult CreateObject(System.Collections.Generic.IDictionary<string, PropertyModification> modifications, out string newObjectPath)
		{
			if (modifications == null)
			{
				throw new ArgumentNullException("modifications");
			}
			IDirectoryObjectCreator view = (IDirectoryObjectCreator)View;
			newObjectPath = null;

			string rdnAttrName;
			try
			{
				rdnAttrName = AdsiSchemaHelper.GetObjectClassRdnType(NearestService.Schema, view.NewObjectType);
			}
			catch (COMException comExc)
			{
				return OperationResult.CreateErrorOperationResult(comExc, null);
			}

			// get new object name
			PropertyModification modificationForNewObjectName = null;
			// The naming attribute is removed from the modifications because it becomes part of
			// the RDN instead of being written as a property.
			if (modifications.ContainsKey(rdnAttrName))
			{
				modificationForNewObjectName = modifications[rdnAttrName];
				modifications.Remove(rdnAttrName);
			}
			string newObjectName = null;
			if (modificationForNewObjectName != null)
			{
				object[] values = modificationForNewObjectName.Values;
				if (values.Length > 0)
				{
					// Only a string first value is accepted as the name; any other type is treated
					// as missing.
					if (values[0].GetType() == typeof(String))
					{
						newObjectName = (String)values[0];
					}
				}
			}

			if (String.IsNullOrEmpty(newObjectName))
			{
				// A missing name throws instead of returning an error result, so the caller must
				// handle the exception.
				throw new DirectoryComException(Strings.ErrorNoNewObjectName, unchecked((int)0x80005005));
			}

			Rdn rdn = new Rdn(rdnAttrName, newObjectName);
			string relativeNewObjectName = rdn.ToString();

			IADsContainer container = (IADsContainer)view.ParentObjectInfo.AdmObject;
			IAdmTop newAdmTop = (IAdmTop)container.Create(view.NewObjectType, relativeNewObjectName);
			view.NewObjectInfo = new BoundDirectoryObjectInfo(newAdmTop);
			return AdsiHelper.CreateObject(view.NewObjectInfo.AdmObject, modifications.Values, out newObjectPath);
		}

		/// <summary>
		/// Configures page redirection after handling the operation result.
		/// </summary>
		/// <param name="operationResult">An <see cref="OperationResult"/> instance.</param>
		/// <exception cref="ArgumentNullException"><paramref name="operationResult"/> is <see langword="null"/>.</exception>
		protected virtual void RedirectAfterCreation(OperationResult operationResult)
		{
			if (operationResult == null)
			{
				throw new ArgumentNullException("operationResult");
			}

			IDirectoryObjectCreator view = (IDirectoryObjectCreator)View;
			// After an error the user stays on the form so the entered values can be corrected.
			if (operationResult.ResultType == OperationResultType.Error)
			{
				return;
			}

			string url;
			// A pending result means the object may not exist yet, so the browser goes to the
			// parent container.
			if (operationResult.ResultType == OperationResultType.Pending)
			{
				url = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", view.ParentObjectInfo.Path.ToString());
			}
			else
			{
				url = BuildUrlForRedirectionAfterSuccessCreation(view.NewObjectInfo.AdmObject.ADsPath);
			}
			this.View.Context.Response.Redirect(url);
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		protected static string BuildUrlForRedirectionAfterSuccessCreation(string newObjectPath)
		{
			string url = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", newObjectPath);
			return url;
		}
	}
}
