using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	/// <summary>
	/// Represents the presenter part of the configurable home page action control that is responsible for creating a directory object.
	/// </summary>
	public class CreateObjectHomeActionControlPresenter : HomeActionControlPresenter<CreateObjectHomeActionControlPresenter._ICreateObjectHomeActionControl>
	{
		/// <summary>
		/// Defines the interface that must be implemented by the view that this presenter serves.
		/// </summary>
		public interface _ICreateObjectHomeActionControl : IHomeActionControl
		{
			/// <summary>
			/// The panel that groups the controls for step 1 (container selection).
			/// </summary>
			IPanel SelectContainerPanel{get;}
			/// <summary>
			/// The control that will show at step 1. User will on this control to select the container where the new object will be created.
			/// </summary>
			ISelectDirectoryContainerControl SelectContainerControl{get;}
			/// <summary>
			/// The panel that groups the controls for step 2 (object creation).
			/// </summary>
			IPanel ObjectCreatorPanel{get;}
			/// <summary>
			/// The control that will show at step 2. This control provides the interface for creating a directory object.
			/// </summary>
			IDirectoryObjectCreator ObjectCreator{get;set;} 
		}

		/// <summary>
		/// Set in InitControls from the query string or the configured default container; stays
		/// null until a container is chosen, which PreRenderView reads as step 1.
		/// </summary>
		private AdsPath parentContainerPath;

		/// <summary>
		/// Initializes a new instance of the <see cref="CreateObjectHomeActionControlPresenter"/> class.
		/// </summary>
		/// <param name="view">The view instance to be served by this presenter.</param>
		public CreateObjectHomeActionControlPresenter(_ICreateObjectHomeActionControl view) : base(view)
		{
		}

		#region override methods
		/// <summary>
		/// Performs the initialization of this presenter or its view.
		/// </summary>
		/// <seealso cref="AuthenticatedUserPresenter{TView}.InitView"/>
		protected override void InitView()
		{
			// The base initialization runs before the panels are set up, so the view and its
			// action are ready when InitControls reads them.
			base.InitView();

			InitControls();

			// Handlers are attached on every request, including postbacks, because control events
			// fire only if the handler is attached before they are raised.
			View.SelectContainerControl.ContainerSelected+=SelectContainerControl_ContainerSelected;
			View.SelectContainerControl.Cancelled+=SelectContainerControl_Cancelled;
		}

		/// <summary>
		/// Performs the pre-rendering of the view.
		/// Defines if "step x of 2" panel should be shown.
		/// </summary>
		protected override void PreRenderView()
		{
			CreateObjectHomeAction action=(CreateObjectHomeAction)View.Action;
			// The "step x of 2" indicator is set only when the user picks the container and a
			// creator form follows; a predefined container or an empty form leaves a single step.
			if(!action.ParentContainerSelectionInfo.IsContainerPredefined && !action.IsCreatorFormEmpty)
			{
				//if container has not been selected yet, then it is the first step
				if(parentContainerPath == null)
				{
					StepNumber=1;
				}
				else
				{
					StepNumber = 2;
				}
			}

			base.PreRenderView();
		}
		#endregion

		#region helper methods
		/// <summary>
		/// The "path" query parameter takes precedence over the configured default container, so
		/// the step 2 redirect always opens the creator for the container the user picked.
		/// </summary>
		private void InitControls()
		{
			CreateObjectHomeAction action=(CreateObjectHomeAction)View.Action;
			//check for explicit parent object path
			parentContainerPath=QueryStringUtils.GetAdsPathParameter(View.Context);

			//if there is no explicit path in the query string, but there is the predefined default one defined in the configuration, then use that one
			if(parentContainerPath == null && action.ParentContainerSelectionInfo.IsContainerPredefined)
			{
				ContainerSelectionDefaultContainerInfo defaultInfo = (ContainerSelectionDefaultContainerInfo)action.ParentContainerSelectionInfo.DefaultContainerInfo;
				parentContainerPath=defaultInfo.DefaultContainerPath;
			}

			//If the object can be created in several containers then let user to choose a container.
			if(parentContainerPath == null)
			{
				View.SelectContainerPanel.Visible=true;
				View.ObjectCreatorPanel.Visible=false;
				
				// Shows step 1 only. The creator control is never loaded on this request, so
				// View.ObjectCreator keeps its earlier value.
				InitSelectContainerControls(action);
			}
			else 
			{
				//if the object can only be created in one container then show only a directory object form view
				View.SelectContainerPanel.Visible=false;
				View.ObjectCreatorPanel.Visible=true;
					
				InitDirectoryObjectCreator(action);
			}
		}


		private void InitSelectContainerControls(CreateObjectHomeAction action)
		{
			// Passing !IsPostBack lets the selector apply its initial selection only on the first
			// load and keep the user's choice across postbacks.
			action.ParentContainerSelectionInfo.InitSelectContainerControl(View.SelectContainerControl, !View.Page.IsPostBack);
			// With an empty creator form, choosing the container is the last user step, so the
			// confirmation moves to the selector.
			if(action.IsCreatorFormEmpty && !String.IsNullOrEmpty(action.Confirmation))
			{
				View.SelectContainerControl.SelectContainerConfirmation= action.Confirmation;
			}
		}

		/// <summary>
		/// Binds to the parent container and loads the creator control named in the configuration.
		/// If binding fails, the error is shown and the user is redirected home before anything
		/// else is configured.
		/// </summary>
		private void InitDirectoryObjectCreator(CreateObjectHomeAction action)
		{
			//bind to the parent container
			IAdmTop parent;
			OperationResult result;
			try
			{
				parent= BindToDirectoryObject(parentContainerPath);
			}
			catch (COMException comEx)
			{
				//show the operation result
				result = OperationResult.CreateErrorOperationResult(comEx, null);
				// Shows the error before the redirect so the result can reach the home page it
				// redirects to.
				View.Page.DisplayResult(result);

				//redirect back to the Home page
				View.Context.Response.Redirect("~/Default.aspx");
				// Response.Redirect ends the response by default; the return still keeps a failed
				// bind from reaching the code that uses the unbound parent.
				return;
			}

			//load the object creator control
			IDirectoryObjectCreator objectCreator = (IDirectoryObjectCreator)View.Page.LoadControl(action.CreatorConfigurationElement.ControlPath);
			View.ObjectCreator = objectCreator;
			//configure it
			objectCreator.Configure(action.CreatorConfigurationElement, null);
			//we show just the object creator control on the home page
			objectCreator.SetDisplayMode(DirectoryObjectFormViewControlDisplayMode.FormViewOnly);
			//by default, take the user back to Default.aspx after cancelling the creation action
			objectCreator.CancelUrl="~/Default.aspx";
			// Every pair in DefaultValues is added to InitialModifications; a key that is already
			// present behaves as that collection's Add defines.
			objectCreator.NewObjectType=action.ObjectType;
			if(!String.IsNullOrEmpty(action.Confirmation))
			{
				objectCreator.Confirmation = action.Confirmation;
			}
			//apply the default values
			foreach(System.Collections.Generic.KeyValuePair<String, Object> pair in action.DefaultValues)
			{
				objectCreator.InitialModifications.Add(pair.Key, pair.Value);
			}
			//set the parent object info
			objectCreator.ParentObjectInfo=new BoundDirectoryObjectInfo(parent);
			//handle the creation
			objectCreator.OperationPerformed+=ObjectCreator_OperationPerformed;
		}

		/// <summary>
		/// Redirects to the step 2 of this home page action.
		/// </summary>
		/// <param name="containerPath"></param>
		private void RedirectToStep2(String containerPath)
		{
			// A path that fails to parse and one of the wrong kind end in the same "location is
			// invalid" message.
			AdsPath adsiPath;
			try
			{
				adsiPath = new AdsPath(containerPath);
			}
			catch (ArgumentException)
			{
				adsiPath = null;
			}
			//if the path is not valid then we show an error and don't try to redirect
			if (adsiPath == null || adsiPath.PathType != AdsPathType.DN)
			{
				OperationResult result = new OperationResult(Strings.ErrorCreateObjLocationIsInvalid, OperationResultType.Error);
				View.Page.DisplayResult(result);
				return;
			}

			//redirect to this action's page and pass object creation container path in the querystring
			NameValueCollection queryStringParams = new NameValueCollection();
			// The Id is formatted with the invariant culture so the number in the query string
			// does not depend on the server's culture.
			queryStringParams.Add("id", View.Action.Id.ToString(String.Empty, CultureInfo.InvariantCulture));
			queryStringParams.Add("path", adsiPath.ToString());

			String redirectUrl = UrlBuilder.BuildUrl("~/HomeAction.aspx", queryStringParams);

			// The round trip puts the container into the query string, where InitControls reads it
			// and shows step 2.
			View.Context.Response.Redirect(redirectUrl);
		}
		#endregion

		#region event handling
		private void SelectContainerControl_ContainerSelected(object sender, EventArgs args)
		{
			//if user has not selected the parent object, display an error
			if(String.IsNullOrEmpty(View.SelectContainerControl.SelectedContainerPath))
			{
				OperationResult result = new OperationResult(Strings.ErrorCreateObjLocationNotSpecified, OperationResultType.Error);
				View.Page.DisplayResult(result);
			}
			else
			{
				RedirectToStep2(View.SelectContainerControl.SelectedContainerPath);
			}
		}

		/// <summary>
		/// An error with a creator form shown stays on the page, where the control displays it. A
		/// success redirects home only when ReturnToHomePageAfterCreateObjectAction is set.
		/// </summary>
		private void ObjectCreator_OperationPerformed(Object sender, DirectoryObjectOperationPerformedEventArgs e)
		{
			CreateObjectHomeAction action=(CreateObjectHomeAction)View.Action;
			//If there was an error and we were not be able to show in the control, then we have nowhere else to show it. 
			//Return to Home page and show the message there.
			if(e.OperationResult.ResultType == OperationResultType.Error)
			{
				// An empty creator form means no control on the page can show the error, so the
				// user is redirected.
				if(action.IsCreatorFormEmpty)
				{
					String cancelUrl;
					//if the parent container has been explicitly specified by the administrator and he didn't want to redirect
					//us to step 2 page (because no control could be shown), we have to return to the main page
					if(action.ParentContainerSelectionInfo.IsContainerPredefined)
					{
						cancelUrl="~/Default.aspx";
					}
					//if step 2 contained a control, we take the user back to step 2
					else
					{
						// Without a "path" parameter, HomeAction.aspx starts again at container
						// selection.
						cancelUrl=UrlBuilder.BuildUrl("~/HomeAction.aspx", "id", action.Id.ToString("", CultureInfo.CurrentCulture));
					}
					View.Context.Response.Redirect(cancelUrl);
				}
			}
			else if(Web.Configuration.WebInterfaceSection.ReadOnlyInstance.HomeComponent.ActionPanel.ReturnToHomePageAfterCreateObjectAction)
			{
				//if the operation was successful then return to Home page
				View.Context.Response.Redirect("~/Default.aspx");
			}
		}

		private void SelectContainerControl_Cancelled(object sender, EventArgs e)
		{
			Cancel();
		}
		#endregion
	}
}
