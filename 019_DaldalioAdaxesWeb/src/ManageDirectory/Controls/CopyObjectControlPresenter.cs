/*
 * Drives a two-step copy of a directory object. On first load the view shows a container picker,
 * and choosing a container, or having a predefined one, redirects to the same page with
 * containerPath in the query string. On that request View_Init picks up the path and InitControls
 * loads an object creator control prefilled with the source object's copied properties. When the
 * creator reports a completed creation, the handler can add the new object to the source's groups
 * and copy a group's members, then shows all results. targetContainerPath, set in View_Init before
 * View_Load runs, decides which step is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	using Resources = Daldalio.Adaxes.Web.Resources.Strings;

	/// <summary>
	/// Provides methods that are used to present
	/// <see cref="CopyObjectControlPresenter"/> object.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <see cref="CopyObjectControlPresenter"/> is a <em>passive view</em>
	/// presenter class, which allows you to use any object that
	/// implements the <see cref="_ICopyObjectControl"/> interface as a view, without
	/// requiring the view to inherit from ASP.NET server Control class.
	/// </para>
	/// <para>
	/// An instance of the <see cref="CopyObjectControlPresenter"/> class accesses
	/// view and model objects directly, with no need to pass large number
	/// of individual arguments. The view object must implement the
	/// <see cref="_ICopyObjectControl"/> interface, while the model is represented
	/// by an instance of the <see cref="T:Daldalio.Adaxes.Web.DirectoryObjectInfo"/>
	/// class.
	/// </para>
	/// </remarks>
	public class CopyObjectControlPresenter : AuthenticatedUserPresenter<CopyObjectControlPresenter._ICopyObjectControl>
	{
		#region Constructors

		/// <summary>
		/// Initializes the class instance.
		/// </summary>
		/// <param name="view">
		/// An object that provides view functionality for this presenter.
		/// </param>
		public CopyObjectControlPresenter(_ICopyObjectControl view) : base(view)
		{
			// Init reads the container path and wires the picker events; Load builds whichever
			// step applies.
			View.Init += View_Init;
			View.Load += View_Load;
		}

		#endregion

		#region Data

		/// <summary>
		/// Object types for which the copy-group-membership option stays visible; for any other
		/// source type it is hidden and unchecked.
		/// </summary>
		readonly static HashSet<string> copyMembershipEnabledGroupTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		                                                               	{
		                                                               		"user",
																			"inetOrgPerson",
																			"contact",
																			"computer",
																			"group"
		                                                               	};

		/// <summary>
		/// Only groups can have their members copied.
		/// </summary>
		readonly static HashSet<string> copyMembersEnabledGroupTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		                                                               	{
		                                                               		"group"
		                                                               	};

		/// <summary>
		/// Required schema attributes left out of the generated creation form.
		/// </summary>
		readonly static HashSet<string> ignoreRequiredPropertyNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			                                                          {
				                                                          "objectClass",
				                                                          "instanceType",
				                                                          "ntSecurityDescriptor",
				                                                          "objectCategory"
			                                                          };
		
		/// <summary>
		/// Target container from the containerPath query parameter; null means the container has
		/// not been chosen yet.
		/// </summary>
		AdsPath targetContainerPath;

		#endregion

		#region Methods

		void InitControls()
		{
			// Fails with InvalidOperationException when the view has no source object, which every
			// step below reads.
			EnsureSourceObjectIsSpecified();

			//hide invalid membership operation options
			if(!copyMembershipEnabledGroupTypes.Contains(View.SourceObjectInfo.ObjectType))
			{
				View.CopyGroupMembershipCheckBox.Visible = false;
				// Unchecking as well as hiding keeps a hidden option from triggering a copy in the
				// operation handler.
				View.CopyGroupMembershipCheckBox.Checked = false;
			}

			if(!copyMembersEnabledGroupTypes.Contains(View.SourceObjectInfo.ObjectType))
			{
				View.CopyGroupMembersCheckBox.Visible = false;
				View.CopyGroupMembersCheckBox.Checked = false;
			}

			if (targetContainerPath == null)
			{
				View.SelectContainerControl.Visible = true;
				View.ObjectCreatorPanel.Visible = false;

				ContainerSelectionInfo containerInfo = View.TargetContainerSelectionInfo;
				// Without a configured default container, the source object's parent becomes the
				// default selection, so copying an object from an OU preselects that OU. The other
				// settings of an existing selection info are kept.
				if (containerInfo == null || containerInfo.DefaultContainerInfo == null)
				{
					AdsPath sourceParentPath = AdsiHelper.GetParentPath(View.SourceObjectInfo.Path);
					ContainerSelectionDefaultContainerInfo defaultSelectionContainer = null;
					if (sourceParentPath != null)
					{
						defaultSelectionContainer = new ContainerSelectionDefaultContainerInfo(sourceParentPath, false);
					}

					if (containerInfo == null)
					{
						containerInfo = new ContainerSelectionInfo(null, defaultSelectionContainer, false, null, false);
					}
					else
					{
						containerInfo = new ContainerSelectionInfo(
							containerInfo.RootContainerInfo, defaultSelectionContainer,
							containerInfo.SelectOrganizationalUnitsOnly, containerInfo.LdapFilter,
							containerInfo.AutoStartSearch);
					}
				}

				// With a predefined container there is nothing to choose, so the browser is sent
				// straight to the creator step with that container's path.
				if (containerInfo.IsContainerPredefined)
				{
					// go to the creator page directly

					// the case when adspath is null is handled before
					// now we can use this
					RedirectToCreator(containerInfo.DefaultContainerInfo.DefaultContainerPath.ToString());
				}

				containerInfo.InitSelectContainerControl(View.SelectContainerControl, !View.Page.IsPostBack);

				// When a creation form with sections follows, the picker button reads Next. When a
				// custom form has no sections, picking the container is the final step, so the
				// confirmation text goes to the picker and the button reads OK.
				if(View.CustomFormViewElement == null || View.CustomFormViewElement.Sections.Count != 0)
					View.SelectContainerControl.SelectObjectButtonText = Resources.NextBtnText;
				else
				{
					if(!String.IsNullOrEmpty(View.Confirmation))
						View.SelectContainerControl.SelectContainerConfirmation = View.Confirmation;

					View.SelectContainerControl.SelectObjectButtonText = Resources.Ok;
				}
			}
			else
			{
				View.SelectContainerControl.Visible = false;
				View.ObjectCreatorPanel.Visible = true;

				// load creator
				DirectoryObjectFormViewControlElement creatorElement = GetCreatorConfigElement(View.SourceObjectInfo.ObjectType);
				// The creator control is loaded from the configured path and set to show only the
				// form. It is given the bound target container as parent and the source's object
				// type.
				IDirectoryObjectCreator objectCreator = (IDirectoryObjectCreator) View.Page.LoadControl(creatorElement.ControlPath);
				View.ObjectCreator = objectCreator;
				objectCreator.Configure(creatorElement, null);
				objectCreator.SetDisplayMode(DirectoryObjectFormViewControlDisplayMode.FormViewOnly);
				IAdmTop containerObject = BindToDirectoryObject(targetContainerPath);
				objectCreator.ParentObjectInfo = new BoundDirectoryObjectInfo(containerObject);
				objectCreator.NewObjectType = View.SourceObjectInfo.ObjectType;

				//init properties
				IAdmTop newObject = (IAdmTop) ((IADsContainer) containerObject).CopyHere(View.SourceObjectInfo.Path.ToString(), null);
				AddInitialModifications(objectCreator, newObject);

				if (!String.IsNullOrEmpty(View.Confirmation))
				{
					// The confirmation goes to the creator only when its form has at least one
					// section.
					if(creatorElement.FormView.Sections.Count > 0)
						objectCreator.Confirmation = View.Confirmation;
				}

				// These handlers are attached on every load in this branch, since the creator
				// control is loaded anew on each request.
				objectCreator.OperationPerformed += ObjectCreator_OperationPerformed;
				objectCreator.Cancelled += ObjectCreator_Cancelled;
			}
		}

		/// <summary>
		/// Builds the creator settings for an object type. If the type's configuration has an
		/// object creator element, its control path (or the plain creator when that path is empty)
		/// and its form view are used. Otherwise the plain creator is used with a form built from
		/// the schema. A custom form view from the view replaces the form in both cases.
		/// </summary>
		DirectoryObjectFormViewControlElement GetCreatorConfigElement(string objectType)
		{
			DirectoryObjectFormViewControlElement element = new DirectoryObjectFormViewControlElement();

			DirectoryObjectTypeElementCollection objecttypes = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings.ObjectTypes;
			DirectoryObjectTypeElement typeElement = objecttypes.GetObjectTypeElement(objectType, true);

			if(typeElement.ObjectCreator.ElementInformation.IsPresent)
			{
				if(String.IsNullOrEmpty(typeElement.ObjectCreator.ControlPath))
					element.ControlPath = "~/ManageDirectory/UserControls/PlainDirectoryObjectCreator.ascx";
				else
					element.ControlPath = typeElement.ObjectCreator.ControlPath;

				if(View.CustomFormViewElement != null)
					element.FormView = View.CustomFormViewElement;
				else
					element.FormView = typeElement.ObjectCreator.FormView;
			}
			else
			{
				element.ControlPath = "~/ManageDirectory/UserControls/PlainDirectoryObjectCreator.ascx";

				//get the info from schema
				if(View.CustomFormViewElement != null)
					element.FormView = View.CustomFormViewElement;
				else
				{
					DirectoryObjectFieldsSectionElement section = new DirectoryObjectFieldsSectionElement();
					section.Title.String = Resources.General;
					element.FormView.Sections.Add(section);

					// The generated General section lists the RDN attribute first, then each
					// required attribute sorted by name, except the RDN and the ignored names. For
					// example, with RDN cn and required cn, objectClass and name, it lists cn then
					// name.
					string rdnType = AdsiSchemaHelper.GetObjectClassRdnType(NearestService.Schema, objectType);
					section.SectionFields.Add(new DirectoryObjectFieldElement(rdnType));

					//add all mandatory properties
					INtdsServiceSchema schema = (INtdsServiceSchema) NearestService.Schema;
					ReadOnlyCollection<NtdsObjectClass> classes = schema.GetObjectClassesByName(objectType);
					// An object type with no matching schema class gets only the RDN field.
					if(classes.Count > 0)
					{
						NtdsSchemaQuery schemaQuery = new NtdsSchemaQuery(schema);
						NtdsAttributeType[] attributes = schemaQuery.GetAttributes(classes[0].ObjectIdentifier,
							SchemaAttributesQueryOptions.GetRequiredAttributes | SchemaAttributesQueryOptions.SortByName);

						foreach (NtdsAttributeType attribute in attributes)
						{
							if(!StringComparer.OrdinalIgnoreCase.Equals(rdnType, attribute.Name) && !ignoreRequiredPropertyNames.Contains(attribute.Name))
								section.SectionFields.Add(new DirectoryObjectFieldElement(attribute.Name));
						}
					}

					DirectoryObjectAdditionalPropertiesSectionElement additionalSection = new DirectoryObjectAdditionalPropertiesSectionElement();
					additionalSection.Title.String = Resources.AdditionalProperties;
					// An additional-properties section follows, hidden by default.
					additionalSection.HiddenByDefault = true;
					element.FormView.Sections.Add(additionalSection);
				}
			}
			return element;
		}

		/// <summary>
		/// Turns the copied object into creator initial values. Every property in its cache is
		/// added as raw values, the RDN attribute falls back to the source's name, and the password
		/// settings are copied. The view's default values are assigned by key last.
		/// </summary>
		void AddInitialModifications(IDirectoryObjectCreator objectCreator, IAdmTop newObject)
		{
			IADsPropertyList newProps = (IADsPropertyList) newObject;
			int count = newProps.PropertyCount;

			for(int i = 0; i < count; i++)
			{
				IADsPropertyEntry prop = (IADsPropertyEntry) newProps.Item(i);
				object[] rawValues = AdsPropertyEntry.ExtractRawValues<object>(prop);
				objectCreator.InitialModifications.Add(prop.Name, rawValues);
			}

			string rdType = AdsiSchemaHelper.GetObjectClassRdnType(NearestService.Schema,
					View.SourceObjectInfo.ObjectType);
			if (!objectCreator.InitialModifications.ContainsKey(rdType))
			{
				objectCreator.InitialModifications.Add(rdType, View.SourceObjectInfo.Name);
			}

			//copy password settings
			View.SourceObjectInfo.FetchProperties(new[] { "pwdLastSet", "adm-CanNotChangePassword" });
			if(View.SourceObjectInfo.Contains("pwdLastSet"))
			{
				IADsLargeInteger passwordSetTime = View.SourceObjectInfo.GetPropertyValue<IADsLargeInteger>("pwdLastSet");
				// A pwdLastSet that is unspecified is copied as is; any other value is replaced
				// with a (-1, -1) large integer.
				if(!AdsLargeInteger.IsUnspecified(passwordSetTime))
					passwordSetTime = new AdsLargeInteger(-1, -1);
				objectCreator.InitialModifications.Add("pwdLastSet", passwordSetTime);
			}

			if(View.SourceObjectInfo.Contains("adm-CanNotChangePassword"))
			{
				bool passwordCannotChange = View.SourceObjectInfo.GetPropertyValue<bool>("adm-CanNotChangePassword");
				objectCreator.InitialModifications.Add("adm-CanNotChangePassword", passwordCannotChange);
			}

			//get initial modifications from view
			foreach (var defaultnameValue in View.DefaultValues)
			{
				objectCreator.InitialModifications[defaultnameValue.Key] = defaultnameValue.Value;
			}
		}

		void EnsureSourceObjectIsSpecified()
		{
			if(View.SourceObjectInfo == null)
				throw new InvalidOperationException();
		}

		/// <summary>
		/// Adds the new object to each group the source directly belongs to, read from
		/// adm-DirectMemberOfGuid. Returns null when the source has no such values and one result
		/// per group otherwise. Returns a single error result if reading the list fails with
		/// another COM error.
		/// </summary>
		OperationResult[] CopyGroups(BoundDirectoryObjectInfo newObjectInfo)
		{
			try
			{
				object[] memberOfObjectGuids;
				try
				{
					memberOfObjectGuids = (object[]) ((IADs) View.SourceObjectInfo.AdmObject).GetEx("adm-DirectMemberOfGuid");
				}
				catch(COMException e)
				{
					if(e.ErrorCode == AdsiError.E_ADS_PROPERTY_NOT_FOUND)
						return null;

					throw;
				}

				// nothing to do
				if(memberOfObjectGuids == null || memberOfObjectGuids.Length == 0)
					return null;

				List<OperationResult> results = new List<OperationResult>(memberOfObjectGuids.Length);

				for(int i = 0; i < memberOfObjectGuids.Length; i++)
				{
					// Each value is the group's GUID as bytes; the group is bound through an
					// Adaxes path built from that GUID.
					Guid guid = new Guid((byte[]) memberOfObjectGuids[i]);
					
					AdsPath groupPath = new AdsPath("Adaxes", null, guid);

					string name = null;
					OperationResult result;
					try
					{
						IAdmTop group = BindToDirectoryObject(groupPath);
						
						// do not add group membership for primary groups
						if (IsPrimaryGroupMembership(View.SourceObjectInfo.AdmObject, group))
						{
							continue;
						}
						
						name = AdsiHelper.GetObjectFullName(new AdsPath(((IADs) group).ADsPath));
						string opName = String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.AddToTemplate, name);

						// The new object's path is refreshed before it is passed as the member to
						// add.
						newObjectInfo.UpdateAdsPath();
						result = AdsiHelper.AddGroupMember((IADsGroup) group, newObjectInfo.Path.ToString(), opName);
					}
					catch(COMException e)
					{
						// When binding fails before the name is known, the operation is labeled
						// with the GUID text.
						if(name == null)
							name = guid.ToString(String.Empty, System.Globalization.CultureInfo.CurrentCulture);
						
						string opName = String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.AddToTemplate, name);
						result = OperationResult.CreateErrorOperationResult(opName, e, null);
					}
					
					results.Add(result);
				}

				return results.ToArray();
			}
			catch(COMException e)
			{
				return new[]
				       	{OperationResult.CreateErrorOperationResult(Resources.CopyGroupMembershipOpName, e, null)};
			}
		}

		/// <summary>
		/// Returns true when the group's primaryGroupToken equals the member's primaryGroupID; a
		/// COM error reading either value counts as not primary.
		/// </summary>
		static bool IsPrimaryGroupMembership(IAdmTop member, IAdmTop group)
		{
			int primaryGroupToken;
			
			try
			{
				primaryGroupToken =  (int) ((IADs) group).Get("primaryGroupToken");
			}
			catch (COMException)
			{
				return false;
			}
			
			int primaryGroupID;
			
			try
			{
				primaryGroupID = (int) ((IADs) member).Get("primaryGroupID");
			}
			catch (COMException)
			{
				return false;
			}
			
			return primaryGroupToken == primaryGroupID;
		}

		/// <summary>
		/// Copies the source group's member values onto the new object as one modification. Returns
		/// null when the source has no member attribute, and an error result for any other COM
		/// failure.
		/// </summary>
		OperationResult CopyMembers(BoundDirectoryObjectInfo newObjectInfo)
		{
			string opName = Resources.CopyGroupMembersOpName;
			try
			{
				object[] members;
				try
				{
					members = (object[]) ((IADs) View.SourceObjectInfo.AdmObject).GetEx("member");
				}
				catch (COMException e)
				{
					if (e.ErrorCode != AdsiError.E_ADS_PROPERTY_NOT_FOUND)
						throw;

					return null;
				}

				PropertyModification mod = new PropertyModification("member", members);

				string onUpdateError;
				return AdsiHelper.ModifyObject(newObjectInfo.AdmObject, new[] { mod }, false, opName, out onUpdateError);
			}
			catch(COMException e)
			{
				return OperationResult.CreateErrorOperationResult(opName, e, null);
			}
		}

		/// <summary>
		/// Redirects to the current page, keeping its query string but with containerPath set, so
		/// the next request's View_Init enters the creator step.
		/// </summary>
		void RedirectToCreator(string selectedContainer)
		{
			NameValueCollection qscollection = new NameValueCollection(View.Context.Request.QueryString);
			qscollection["containerPath"] = selectedContainer;
			string selectPageUrl = UrlBuilder.BuildUrl(View.Context.Request.AppRelativeCurrentExecutionFilePath,
				qscollection);

			View.Context.Response.Redirect(selectPageUrl);
		}

		#endregion

		#region Event handlers

		void View_Init(object sender, EventArgs eventArgs)
		{
			targetContainerPath = QueryStringUtils.GetAdsPathParameter(View.Context, "containerPath");

			View.SelectContainerControl.ContainerSelected += SelectContainerControl_ContainerSelected;
			View.SelectContainerControl.Cancelled += SelectContainerControl_Cancelled;
		}

		void View_Load(object sender, EventArgs eventArgs)
		{
			// A hidden view does no setup at all.
			if(View.Visible)
				InitControls();
		}

		void SelectContainerControl_ContainerSelected(object sender, EventArgs eventArgs)
		{
			RedirectToCreator(View.SelectContainerControl.SelectedContainerPath);
		}

		void SelectContainerControl_Cancelled(object sender, EventArgs eventArgs)
		{
			View.OnCancelled(EventArgs.Empty);
		}

		/// <summary>
		/// Handles the creator's result. A pending creation with a copy option checked only gets a
		/// warning per checked option, and that result is shown. An error, or a pending result
		/// without such options, is forwarded untouched. A success is renamed and followed by the
		/// checked copy steps, and all results are displayed.
		/// </summary>
		void ObjectCreator_OperationPerformed(object sender, DirectoryObjectOperationPerformedEventArgs args)
		{
			List<OperationResult> innerResults = new List<OperationResult>();

			// create was pending
			if (args.OperationResult.ResultType == OperationResultType.Pending)
			{
				Message groupMembershipMessage = null;
				Message groupMembersMessage = null;
				
				if (View.CopyGroupMembershipCheckBox.Checked)
				{
					groupMembershipMessage = new Message(MessageType.Warning, Resources.CopyGroupMembershipWarning);
				}

				if (View.CopyGroupMembersCheckBox.Checked)
				{
					groupMembersMessage = new Message(MessageType.Warning, Resources.CopyGroupMembersWarning);
				}

				if (groupMembershipMessage != null || groupMembersMessage != null)
				{
					// The creator's result is relabelled with the new object's name and given the
					// suspended-with-warnings text.
					OperationResult superResult = args.OperationResult;

					superResult.OperationName =
						String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.CreateOpName,
						              AdsiHelper.GetObjectFullName(args.TargetObjectInfo.Path));
					innerResults.Add(superResult);

					if (groupMembershipMessage != null)
					{
						superResult.InnerMessages.Add(groupMembershipMessage);
					}

					if (groupMembersMessage != null)
					{
						superResult.InnerMessages.Add(groupMembersMessage);
					}

					superResult.ResultMessage = Resources.OperationSuspendedWithWarnings;

					DisplayResults(innerResults);
					View.OnOperationPerformed(args);
					return;
				}
			}

			if(args.OperationResult.ResultType == OperationResultType.Error || args.OperationResult.ResultType == OperationResultType.Pending)
			{
				//could not create
				View.OnOperationPerformed(args);
				return;
			}

			OperationResult topResult = args.OperationResult;

			// The path is refreshed before naming the result and before the copy steps use it.
			args.TargetObjectInfo.UpdateAdsPath();

			topResult.OperationName = String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.CreateOpName, AdsiHelper.GetObjectFullName(args.TargetObjectInfo.Path));
			innerResults.Add(topResult);

			if(View.CopyGroupMembershipCheckBox.Checked)
			{
				// CopyGroups and CopyMembers return null when there is nothing to copy, which adds
				// no result.
				OperationResult[] addGroupResults = CopyGroups(args.TargetObjectInfo);
				if (addGroupResults != null)
				{
					innerResults.AddRange(addGroupResults);
				}
			}

			if(View.CopyGroupMembersCheckBox.Checked)
			{
				OperationResult addMembersResult = CopyMembers(args.TargetObjectInfo);
				if (addMembersResult != null)
				{
					innerResults.Add(addMembersResult);
				}
			}

			DisplayResults(innerResults);
			View.OnOperationPerformed(args);
		}

		void ObjectCreator_Cancelled(object sender, EventArgs eventArgs)
		{
			View.OnCancelled(EventArgs.Empty);
		}

		#endregion

		#region Interfaces

		/// <summary>
		/// An interface that must be implemented by an object
		/// that is used as a view for a <see cref="CopyObjectControlPresenter"/>
		/// presenter.
		/// </summary>
		/// <seealso cref="CopyObjectControlPresenter"/>
		public interface _ICopyObjectControl : ICopyObjectControl
		{
			/// <summary>
			/// Container picker used in the first step.
			/// </summary>
			ISelectDirectoryContainerControl SelectContainerControl
			{
				get;
			}

			/// <summary>
			/// Panel holding the creator control in the second step.
			/// </summary>
			IPanel ObjectCreatorPanel
			{
				get;
			}

			/// <summary>
			/// Set by InitControls to the creator control it loads.
			/// </summary>
			IDirectoryObjectCreator ObjectCreator
			{
				get;
				set;
			}

			ICheckBox CopyGroupMembershipCheckBox
			{
				get;
			}

			ICheckBox CopyGroupMembersCheckBox
			{
				get;
			}

			/// <summary>
			/// Called when the picker or the creator is cancelled.
			/// </summary>
			void OnCancelled(EventArgs args);

			/// <summary>
			/// Called with the creator's event data after any copy steps.
			/// </summary>
			void OnOperationPerformed(DirectoryObjectOperationPerformedEventArgs args);
		}

		#endregion
	}
}
