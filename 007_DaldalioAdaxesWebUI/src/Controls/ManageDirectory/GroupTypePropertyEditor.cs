/*
 * Edits a group's groupType attribute inside a property form through a GroupTypeEditor child
 * control. The form asks for groupType through AddRequredPropertyNames, then calls DataBind with
 * the fetched property info, which stores it and leads to DataBindChildren. That step decides
 * whether the editor stays enabled and, on the first request only, seeds its value from the
 * existing object or from the property pattern default. On save, AddMasks and AddValues add a mask
 * and the editor's value under groupType, but only while the editor is enabled. groupTypeEditor is
 * assigned only in PopulatePropertyValuesCell, so every member that reads it depends on that
 * having run.
 */
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Utils;
using AdsiConstants = Daldalio.Adaxes.Adsi.Constants;
using AdsiInterop = Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi;
using System.Web.UI.WebControls;
using System.Web.UI;
using Daldalio.Adaxes.Directory.ServerInfo;
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	public class GroupTypePropertyEditor : PropertyEditor
	{
		/// <summary>
		/// Fetched info for groupType, set by DataBind(IDictionary) and read in DataBindChildren
		/// for editability, the current values and the pattern default.
		/// </summary>
		private PropertyEditorInfo groupTypeInfo;
		private GroupTypeEditor groupTypeEditor;

		private const string editorCssClass = "editor";

		public override bool ContainsEditableControls
		{
			get
			{
				// Child controls are built lazily, so this makes sure groupTypeEditor exists
				// before its Enabled flag is read.
				EnsureChildControls();
				return groupTypeEditor.Enabled;
			}
		}

		public override void AddRequredPropertyNames(IDictionary<string, bool> propertyNames)
		{
			if (propertyNames == null)
			{
				throw new ArgumentNullException("propertyNames");
			}

			// Registers groupType for fetching; DataBind later throws if the fetched data lacks
			// this key.
			propertyNames["groupType"] = false;
		}

		public override void AddMasks(IDictionary<string, int> map)
		{
			if (map == null)
			{
				throw new ArgumentNullException("map");
			}

			if (!groupTypeEditor.Enabled)
			{
				return;
			}

			// The literal has its top bit set, so as a uint it exceeds int.MaxValue and needs an
			// unchecked cast to wrap into a negative int.
			map["groupType"] = unchecked((int)0x8000000e);
		}

		public override void AddValues(IDictionary<string, object[]> map)
		{
			if (map == null)
			{
				throw new ArgumentNullException("map");
			}

			if (!groupTypeEditor.Enabled)
			{
				return;
			}

			// The map holds an array of values per property; groupType contributes exactly one,
			// the enum's integer value.
			map["groupType"] = new object[]{(int)groupTypeEditor.Value};
		}

		public override void DataBind(IDictionary<string, PropertyEditorInfo> data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// Fails at once instead of binding without data, because DataBindChildren dereferences
			// groupTypeInfo.
			if (!data.TryGetValue("groupType", out groupTypeInfo))
			{
				string message =
					ExceptionHelper.FormatMessage(Resources.Strings.ErrorInfoPropertyNotFetchedTemplate,
					"groupType");
				throw new InvalidOperationException(message);
			}

			// The parameterless DataBind runs the control's own binding, which reaches
			// DataBindChildren below.
			DataBind();
		}

		protected override void DataBindChildren()
		{
			base.DataBindChildren();

			// An unbound snapshot means the object does not exist yet, so the editor treats it as
			// a group being created.
			groupTypeEditor.IsGroupBeingCreated = !ParentFormView.TargetObjectContext.Snapshot.IsObjectBound;

			// An empty domain path skips the lookup and leaves the mixed-mode flag at whatever the
			// editor already holds.
			string groupDomainAdsPath = AdsiHelper.GetObjectDomain(
				ParentFormView.TargetObjectContext.Snapshot.AdsPath);
			if (!string.IsNullOrEmpty(groupDomainAdsPath))
			{
				ManagedDomainCache domainCache = new ManagedDomainCache(
					ExecutionContext.Create(Context).NearestService);
				try
				{
					ManagedDomain groupDomain = domainCache.GetDomain(groupDomainAdsPath);
					// A domain whose functional level is reported as unknown is treated as mixed
					// mode.
					groupTypeEditor.IsGroupDomainInMixedMode = (groupDomain.Mode == DomainFunctionality.ADS_DS_FUNCTIONAL_LEVEL_UNKNOWN);
				}
				catch (InvalidDomainException)
				{
					// Our use GetDomain would throw exception that domain is invalid. Skip it, we are not interested.
				}
			}
			
			// If property sheet is bound existing object:
			if (ParentFormView.TargetObjectContext.Snapshot.IsObjectBound)
			{
				// The primaryGroupToken value decides, through IsWellKnownRid, whether the group
				// counts as well-known.
				int primaryGroupToken = AdsiHelper.GetSinglePropertyValue<int>(
					(AdsiInterop.IADs)ParentFormView.TargetObjectContext.DirectoryObject,
					"primaryGroupToken");
				bool isWellKnownGroup = AdsiHelper.IsWellKnownRid(primaryGroupToken);

				// For well-known groups, group domain in mixed mode or if it is not editable:
				if (isWellKnownGroup || groupTypeEditor.IsGroupDomainInMixedMode || !groupTypeInfo.Editable)
				{
					// disable group type editor.
					groupTypeEditor.Enabled = false;
				}
			}

			// Values are seeded only on first load; on postback the editor keeps what the user
			// submitted.
			if (!Page.IsPostBack)
			{
				// If property sheet is bound to existing object and we have group type:
				if (ParentFormView.TargetObjectContext.Snapshot.IsObjectBound)
				{
					if (groupTypeInfo.Values.Count > 0)
					{
						try
						{
							// A stored value that is not of the expected type is ignored, leaving
							// the editor's current selection.
							groupTypeEditor.Value = (AdsiInterop.ADS_GROUP_TYPE_ENUM)groupTypeInfo.Values[0];
						}
						catch (InvalidCastException)
						{
						}
					}
				}
				else
				{
					// For a new group, the property pattern's default, if any, preselects the
					// type.
					if (groupTypeInfo.PropertyPatternInfo != null && groupTypeInfo.PropertyPatternInfo.DefaultValue != null)
					{
						try
						{
							groupTypeEditor.Value = (AdsiInterop.ADS_GROUP_TYPE_ENUM)groupTypeInfo.PropertyPatternInfo.DefaultValue;
						}
						catch (InvalidCastException)
						{
						}
					}
				}
			}
		}

		protected override void PopulatePropertyValuesCell()
		{
			Panel panel = new Panel();
			PropertyValuesCell.Controls.Add(panel);

			panel.CssClass = editorCssClass;

			groupTypeEditor = new GroupTypeEditor();
			panel.Controls.Add(groupTypeEditor);
			// A fixed ID keeps the child's posted value mapped to the same control across
			// postbacks.
			groupTypeEditor.ID = "GT";
		}
	}
}
