/*
 * Edits a group's groupType property through an embedded group-type editor control. DataBind
 * requires the fetched groupType info and stores it. DataBindChildren then uses that info, the
 * target object and its domain's functional level to decide whether the editor is enabled and, on
 * first load, what it shows. GetModifications turns the editor's selection into a single groupType
 * modification, or returns nothing when the editor is disabled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Utils;
using ADM = Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using PropertyInfo = Daldalio.Adaxes.Web.ManageDirectory.PropertyInfo;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// 'GroupType' property editor 
	/// </summary>
	public class GroupTypePropertyEditor : PropertyEditor
	{
		#region Fields

		/// <summary>
		/// primaryGroupToken is listed because DataBindChildren reads it for existing groups to
		/// detect well-known groups.
		/// </summary>
		static readonly string[] affectedPropertyNames = new[] { "groupType", "primaryGroupToken" };

		const string cssClass = "groupTypeEditor";
		const string editorCssClass = "groupTypeEditor-editor";

		PropertyInfo groupTypePropertyInfo;
		GroupTypeEditor groupTypeEditor;

		#endregion


		#region Protected Properties

		protected override IList<string> AffectedPropertyNames
		{
			get { return GroupTypePropertyEditor.affectedPropertyNames; }
		}

		protected override bool ContainsEditableControls
		{
			get
			{
				// make sure all the children are created
				EnsureChildControls();

				return this.groupTypeEditor.Enabled;
			}
		}

		#endregion


		#region Protected Methods

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);

			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

		protected override void DataBind(IDictionary<string, PropertyInfo> data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// The groupType info must be present. It is kept in a field that DataBindChildren
			// reads later.
			if (data.TryGetValue("groupType", out this.groupTypePropertyInfo) == false)
			{
				string error = ExceptionHelper.FormatMessage(Strings.ErrorInfoPropertyNotFetchedTemplate, "groupType");
				throw new InvalidOperationException(error);
			}

			// Let the default processing happen.
			DataBind();
		}

		protected override PropertyModification[] GetModifications()
		{
			// Returning null means no change is written for this property.
			if (this.groupTypeEditor.Enabled == false)
			{
				return null;
			} 

			int value = (int)this.groupTypeEditor.Value;

			// Section: Group type property
			PropertyModification groupTypeModification = new PropertyModification("groupType", value, unchecked((int)0x8000000E));

			// Return group of property modifications
			return new PropertyModification[] { 
				groupTypeModification 
			};
		}

		protected override void DataBindChildren()
		{
			base.DataBindChildren();

			// A target that is not yet bound to a directory object is treated as a group being
			// created.
			this.groupTypeEditor.IsGroupBeingCreated = this.ParentFormView.TargetObject.IsObjectBound == false;

            // Get Domain functional level
            // Exclude primary groups changing in mixed functional mode
            string objectDomain = AdsiHelper.GetObjectDomain(((DirectoryObjectInfo)ParentFormView.TargetObject).Path);
            if (!string.IsNullOrEmpty(objectDomain))
            {
                IHttpContext context = HttpContextImpl.GetCurrent(Context);
                ManagedDomainCache domainCache = new ManagedDomainCache(context);

                // If the cache rejects the domain as invalid, the mixed-mode flag keeps its
                // current value and the bind does not fail.
                try
                {
                    ManagedDomain domain = domainCache.GetDomain(objectDomain);
                    groupTypeEditor.IsGroupDomainInMixedMode =
                        domain.Mode == ADM.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED;
                }
                catch (Daldalio.Adaxes.Adsi.Exceptions.InvalidDomainException)
                { 
                    #region Skip
                    #endregion
                }

            }

            if (this.ParentFormView.TargetObject.IsObjectBound)
			{
				int primaryGroupToken = ((DirectoryObjectInfo)this.ParentFormView.TargetObject).GetPropertyValue<int>("primaryGroupToken");

				// skip the predefined security group
				bool isWellKnown = AdsiHelper.IsWellKnownRid(primaryGroupToken);
				// Any one of these conditions disables the editor, and the editor's setter
				// disables both the scope list and the type list.
				if (isWellKnown || groupTypeEditor.IsGroupDomainInMixedMode || groupTypePropertyInfo.Editable == false)
				{
					this.groupTypeEditor.Enabled = false;
				}
			}

			// Initial values are applied only on first load. On postback the lists keep the user's
			// posted selection.
			if (this.Page.IsPostBack == false)
			{
				if (this.groupTypePropertyInfo.Values.Count > 0)
				{
					try
					{
						this.groupTypeEditor.Value = (ADS_GROUP_TYPE_ENUM)this.groupTypePropertyInfo.Values[0];
					}
					catch (InvalidCastException)
					{ 
						#region Skip
						#endregion
					}
				}

				// This runs after the fetched value is applied, so a pattern default, when
				// present, overrides it. A value of the wrong type is ignored and the earlier
				// selection stays.
				if (this.groupTypePropertyInfo.PropertyPatternItemInfo != null)
				{
					PropertyPatternDefaultValueInfo defaultValueInfo = groupTypePropertyInfo.PropertyPatternItemInfo.DefaultValueInfo;

					if (defaultValueInfo != null)
					{
						try
						{
							this.groupTypeEditor.Value = (ADS_GROUP_TYPE_ENUM)(int)defaultValueInfo.DefaultValue;
						}
						catch (InvalidCastException) 
						{ 
							#region Skip
							#endregion 
						}
					}
				}
			}
		}

		protected override void PopulatePropertyValuesCell()
		{
			Panel editorPanel = new Panel();

			// Creates the editor that ContainsEditableControls, DataBindChildren and
			// GetModifications use. The ID GT scopes the IDs of its child lists.
			this.PropertyValuesCell.Controls.Add(editorPanel);

			editorPanel.CssClass = editorCssClass;

			this.groupTypeEditor = new GroupTypeEditor();
			editorPanel.Controls.Add(this.groupTypeEditor);
			this.groupTypeEditor.ID = "GT";
		}

		#endregion

	}
}
