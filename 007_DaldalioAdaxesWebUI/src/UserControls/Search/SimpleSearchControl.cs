/*
 * Renders a simple directory search form and runs its search into a result grid. The form holds
 * rows of criteria (property, condition, values), object-type checkboxes and a search-base
 * drop-down. On first load the rows come from the query string; on postback LoadClientState
 * rebuilds them from posted row indexes, and each row rebuilds its own editors from the form in
 * its OnInit. A search click turns the rows and selected types into an LDAP filter and hands it to
 * the grid, and control state keeps that filter across postbacks. The property choices come from a
 * static schema-derived cache that is rebuilt when the schema's modification time changes, and
 * Page.Items shares per-request lists among all rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Search;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;
using SC = System.Collections;
using SearchScope=Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM;

namespace Daldalio.Adaxes.Web.UI.UserControls.Search
{
	/// <summary>
	/// Ties the control to a client-side script component; BuildScriptDescriptor supplies that
	/// component's initial properties.
	/// </summary>
	[
	ClientScriptComponentType("Daldalio.Adaxes.SimpleSearchControl"),
	ClientScriptReference(ScriptFilePath="~/ClientSide/UserControls/Search/SimpleSearchControl.js")
	]
	public class SimpleSearchControl: ScriptUserControlBase
	{
		#region Controls

		protected HyperLink HideOptionsLink;
		protected HyperLink ShowOptionsLink;
		protected HtmlTable SearchInTable;
		/// <summary>
		/// The two sample images are not shown as such here; their URL and size are passed to the
		/// client script, which draws the add and remove icons.
		/// </summary>
		protected Image AddValueSampleImg;
		protected Image RemoveValueSampleImg;
		/// <summary>
		/// Selected search base; its path sets the grid's base object and the domain passed to
		/// value editors.
		/// </summary>
		protected DirectoryDropDownList DDDList;
		protected HtmlGenericControl SearchFormContentPanel;
		/// <summary>
		/// Container for the CriteriaPanel rows; a row hides its remove link when this container
		/// has exactly one child.
		/// </summary>
		protected Panel CriteriasPanel;
		protected HyperLink AddCriteriaLink;
		protected HtmlGenericControl SearchFormFooterPanel;
		protected Button SearchButton;
		/// <summary>
		/// The selected object types drive the property list, the value search context and the
		/// objectCategory terms of the filter.
		/// </summary>
		protected ObjectTypeCheckBoxesPanel CBPanel;
		protected RequiredValidator CBPanelRValidator;
		protected ValidatorCalloutExtender CBPanelRValidatorEx;
		protected HtmlGenericControl SeparatorPanel;
		protected UpdatePanel GridUpdatePanel;
		protected Panel SearchGridPanel;
		protected DirectoryObjectGrid Grid;

		#endregion
	
		#region Fields

		/// <summary>
		/// Shared by every request and control instance; its cache is replaced whenever the
		/// schema's modification time changes.
		/// </summary>
		private static readonly PropertyNameListBuilder propertyNameListBuilder =
			new PropertyNameListBuilder();

		/// <summary>
		/// Reads and writes the JSON used for the row index lists and the searchCriterias query
		/// parameter.
		/// </summary>
		private static readonly JavaScriptSerializer jsSerializer =
			new JavaScriptSerializer();

		#endregion
		
		#region CriteriaPanel Class

		/// <summary>
		/// One criteria row. As a naming container it prefixes child IDs such as PNames, Conditions
		/// and VEditor0 with the row ID (CPanel0, CPanel1…), so OnInit can find its own posted
		/// fields by UniqueID.
		/// </summary>
		private class CriteriaPanel: Panel, INamingContainer
		{
			private const string clearCssClass = "clear";
			private const string propertyNamePanelCssClass = "propertyNames";
			private const string conditionPanelCssClass = "conditions";
			private const string valuesPanelCssClass = "values";
			private const string valueEditorCssClass = "vEditor";
			private const string requiredValidatorCssClass = "rVal";
			private const string addLinkCssClass = "add";
			private const string removeLinkCssClass = "remove";
			private const string removeCriteriaPanelCssClass = "removeCriteria";

			/// <summary>
			/// Editors in creation order; Value reads them in this order, so value order follows
			/// the editor order.
			/// </summary>
			private readonly List<WebControl> valueEditors = new List<WebControl> ();
			private readonly List<RequiredValidator> validators = new List<RequiredValidator> ();

			/// <summary>
			/// Hidden field whose posted value is a JSON list of editor indexes, read in OnInit to
			/// recreate the editors.
			/// </summary>
			private HiddenField clientStateField;
			private DropDownList propertyNameList;
			private Panel conditionPanel;
			private DropDownList conditionList;
			private Panel valueEditorsPanel;
			private Panel removeCriteriaPanel;

			private readonly SimpleSearchControl parentControl;

			/// <summary>
			/// The parent supplies the selected object types (for the property list) and the value
			/// search context (for the editors).
			/// </summary>
			public CriteriaPanel (SimpleSearchControl parentControl)
			{
				this.parentControl = parentControl;
			}

			public SearchCriteriaInfo Value
			{
				get
				{
					// Builds the children first so the reads below don't see null controls.
					EnsureChildControls ();
					
					string propertyName = PropertyName;
					SearchCondition condition = Condition;

					var values = new List<object> (valueEditors.Count);
					for (int i = 0; i < valueEditors.Count; i++)
					{
						WebControl valueEditor = valueEditors [i];
						object value = ValueProcessor.SearchAdapter.GetValue (valueEditor);
						// An editor with no value contributes nothing, so a row with all editors
						// empty gives a criteria with an empty value list.
						if (value != null)
						{
							values.Add (value);
						}
					}

					return new SearchCriteriaInfo (propertyName, condition, values);
				}
				set
				{
					if (value == null)
						throw new ArgumentNullException ("value");

					EnsureChildControls ();

					// Setting the property rebuilds the condition list and leaves one empty
					// editor, so editors are cleared again before the given values are loaded;
					// with no values the row ends with no editor.
					PropertyName = value.PropertyName;
					ClearValueEditors ();
					for (int i = 0; i < value.Values.Count; i++)
					{
						CreateValueEditorPanel (value.Values [i], i, i == 0);
					}
					// The condition goes last because the property setter above has just replaced
					// the condition items it must select from.
					Condition = value.Condition;
				}
			}

			public object SerializedValue
			{
				get
				{
					SearchCriteriaInfo info = Value;

					// Layout is [property name, condition, list of values as strings]; the setter
					// and InitFromQueryString read the same positions.
					object [] res = new object [3];
					res [0] = info.PropertyName;
					res [1] = info.Condition;
					var values = new List<string> (info.Values.Count);
					res [2] = values;
					foreach (object o in info.Values)
					{
						// Values are turned into strings by the current property's converter so
						// they can go into the JSON query string.
						var converted = (string)
							ValueProcessor.SearchAdapter.ValueConverter.ConvertTo (
							o,
							typeof (string));

						values.Add (converted);
					}
					return res;
				}
				set
				{
					if (value == null)
						throw new ArgumentNullException ("value");

					EnsureChildControls ();
					
					try
					{
						// Expects the deserialized JSON array; the values list is read as an
						// ArrayList as well.
						var state = (ArrayList) value;
						PropertyName = (string) state [0];
						ClearValueEditors ();
						var values = (ArrayList) state [2];
						for (int i = 0; i < values.Count; i++)
						{
							// Converts each string back with the converter of the property just
							// selected, then recreates the editor at the same index; the first
							// gets the add link.
							object currentValue = ValueProcessor.SearchAdapter.ValueConverter.ConvertFrom(values [i]);
							CreateValueEditorPanel (currentValue, i, i == 0);
						}
						Condition = (SearchCondition) state [1];
					}
					catch (Exception ex)
					{
						// Wraps any cast, conversion or selection failure as ArgumentException,
						// which InitFromQueryString catches to fall back to one default row.
						throw new ArgumentException (ex.Message, "value", ex);
					}
				}
			}

			private string PropertyName
			{
				get
				{
					EnsureChildControls ();
					return propertyNameList.SelectedValue;
				}
				// Changing the property resets the row: condition items are rebuilt for the new
				// property's adapter and all editors are replaced by one empty editor.
				set
				{
					EnsureChildControls ();
					propertyNameList.SelectedValue = value;
					conditionList.Items.Clear ();
					BuildConditionListItems ();
					ClearValueEditors ();
					CreateValueEditorPanel (null, 0, true);
				}
			}

			private SearchCondition Condition
			{
				get
				{
					EnsureChildControls ();
					// An empty or non-numeric selection falls back to the adapter's first allowed
					// condition, or to Equals when the adapter lists none.
					string val = conditionList.SelectedValue;
					int value;
					if (Int32.TryParse (val, NumberStyles.Integer,	CultureInfo.InvariantCulture, out value))
					{
						return (SearchCondition) value;
					}
					else if (ValueProcessor.SearchAdapter.AllowedConditions.Count == 0)
					{
						return SearchCondition.Equals;
					}
					else
					{
						return ValueProcessor.SearchAdapter.AllowedConditions [0];
					}
				}
				set
				{
					EnsureChildControls ();
					// A condition the current property's adapter doesn't allow is rejected, so
					// Condition must be set after PropertyName.
					if (!ValueProcessor.SearchAdapter.AllowedConditions.Contains (value))
					{
						throw new ArgumentOutOfRangeException ("value");
					}
					conditionList.SelectedValue = ((int) value).ToString (CultureInfo.InvariantCulture);
					// Shows or hides the editors to match the new condition.
					AdjustValueEditorVisibility ();
				}
			}

			private Dictionary<int, string> Conditions
			{
				get
				{
					// Built once per request in Page.Items and shared by every row; each row then
					// filters it by its property's allowed conditions.
					if (!Page.Items.Contains ("Adaxes.CriteriaPanel.Conditions"))
					{
						var val = new Dictionary<int, string> ();
						val.Add ((int) SearchCondition.Equals,				Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.EqualsOperation);
						val.Add ((int) SearchCondition.StartsWith,			Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.StartsWithOperation);
						val.Add ((int) SearchCondition.EndsWith,			Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.EndsWithOperation);
						val.Add ((int) SearchCondition.Contains,			Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.ContainsOperation);
						val.Add ((int) SearchCondition.IsEmpty,				Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.IsEmptyOperation);
						val.Add ((int) SearchCondition.NotEqual,			Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.NotEqualOperation);
						val.Add ((int) SearchCondition.DoesNotStartWith,	Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.NotStartWithOperation);
						val.Add ((int) SearchCondition.DoesNotEndWith,		Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.NotEndWithOperation);
						val.Add ((int) SearchCondition.DoesNotContain,		Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.NotContainOperation);
						val.Add ((int) SearchCondition.IsNotEmpty,			Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.NotEmptyOperation);
						// This entry has an empty label and appears only when an adapter lists it
						// as allowed.
						val.Add ((int) SearchCondition.SpaceForNotEqualOperator, string.Empty);
						Page.Items ["Adaxes.CriteriaPanel.Conditions"] = val;
					}

					return (Dictionary<int, string>) Page.Items ["Adaxes.CriteriaPanel.Conditions"];
				}
			}
			
			private List<System.Collections.Generic.KeyValuePair<string, string>> PropertyNames
			{
				get
				{
					// Built once per request from the types selected when it is first read, then
					// shared by all rows; later checkbox changes in the same request don't alter
					// it.
					if (!Page.Items.Contains ("Adaxes.CriteriaPanel.PropertyNames"))
					{
						List<KeyValuePair<string, string>> val =
							SimpleSearchControl.propertyNameListBuilder.BuildPropertiesForTypes (
							parentControl.CBPanel.GetSelectedObjectTypesGrouped ());

						// Orders the drop-down by display name in the current culture; the keys
						// are not compared.
						val.Sort(PropertyNamePairComparer.Instance);
						
						Page.Items ["Adaxes.CriteriaPanel.PropertyNames"] = val;
					}

					return (List<KeyValuePair<string, string>>) Page.Items ["Adaxes.CriteriaPanel.PropertyNames"];
				}
			}

			private ValueProcessor ValueProcessor
			{
				get
				{
					// Looked up again on each access from the selected property, so every use of
					// SearchAdapter follows the property chosen at that moment.
					return ValueProcessorFactory.GetCurrent (Page, true).GetValueProcessor(PropertyName);
				}
			}

			#region ASP.NET Lifecycle Methods

			protected override void CreateChildControls ()
			{
				// Child order: hidden state field, property list, condition list, value editors,
				// remove link.
				CssClass = clearCssClass;

				clientStateField = new HiddenField ();
				clientStateField.ID = "CState";
				Controls.Add (clientStateField);

				var propertyNamePanel = new Panel ();
				propertyNamePanel.CssClass = propertyNamePanelCssClass;
				Controls.Add (propertyNamePanel);
				propertyNameList = new DropDownList ();
				propertyNameList.ID = "PNames";
				propertyNameList.DataSource = PropertyNames;
				propertyNameList.DataValueField = "Key";
				propertyNameList.DataTextField = "Value";
				propertyNameList.DataBind ();
				// New rows default to ambiguous name resolution, which the builder always
				// includes.
				propertyNameList.SelectedValue = "anr";
				propertyNamePanel.Controls.Add (propertyNameList);

				conditionPanel = new Panel ();
				conditionPanel.CssClass = conditionPanelCssClass;
				Controls.Add (conditionPanel);

				conditionList = new DropDownList ();
				conditionList.ID = "Conditions";
				// Items are built for "anr" because it was selected just above, and StartsWith is
				// then selected from them.
				BuildConditionListItems ();
				conditionList.SelectedValue = ((int) SearchCondition.StartsWith).ToString (CultureInfo.InvariantCulture);
				conditionList.Width = new Unit(150, UnitType.Pixel);
				conditionList.SelectedIndexChanged += ConditionList_SelectedIndexChanged;

				conditionPanel.Controls.Add (conditionList);

				valueEditorsPanel = new Panel ();
				valueEditorsPanel.CssClass = valuesPanelCssClass;
				Controls.Add (valueEditorsPanel);
				// A new row starts with one empty editor carrying the add link.
				CreateValueEditorPanel(null, 0, true);

				removeCriteriaPanel = new Panel ();
				removeCriteriaPanel.CssClass = removeCriteriaPanelCssClass;
				Controls.Add (removeCriteriaPanel);
				var removeLink = new HyperLink ();
				// The links use a no-op javascript URL so clicking them doesn't navigate.
				removeLink.NavigateUrl = "javascript:{}";
				removeLink.Text = Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings.RemoveCriteria;
				removeCriteriaPanel.Controls.Add (removeLink);
			}
			
			protected override void OnInit (EventArgs e)
			{
				base.OnInit (e);
				
				// Children must exist before the posted values are applied.
				EnsureChildControls ();

				if (Page.IsPostBack)
				{
					// Runs in Init so the editors are recreated with the posted IDs before ASP.NET
					// loads their posted values. The property is applied first because it rebuilds
					// the condition list and resets the editors that the client state then
					// replaces.
					PropertyName = Context.Request.Form [propertyNameList.UniqueID];
					LoadClientState (Context.Request.Form [clientStateField.UniqueID]);
				}
			}

			protected override void OnPreRender (EventArgs e)
			{
				base.OnPreRender (e);

				// A lone row can't be removed.
				if (parentControl.CriteriasPanel.Controls.Count == 1)
				{
					removeCriteriaPanel.Style [HtmlTextWriterStyle.Display] = @"none";
				}

				// With one allowed condition there is nothing to choose; the list is taken out of
				// the layout and hidden but still rendered, so its value still posts back.
				if (conditionList.Items.Count == 1)
				{
					conditionPanel.Style [HtmlTextWriterStyle.Position] = "absolute";
					conditionPanel.Style [HtmlTextWriterStyle.Visibility] = "hidden";
				}

				// Records the property name as rendered, as an attribute on the client-side list
				// element.
				ScriptManager.RegisterExpandoAttribute (propertyNameList, propertyNameList.ClientID,
					"initpropertyname", PropertyName, false);
			}

			#endregion

			#region Instace Initialization Methods

			private void BuildConditionListItems ()
			{
				// Copied and sorted so each entry of Conditions can be checked with a binary
				// search.
				var allowedConditions = new SearchCondition [ValueProcessor.SearchAdapter.AllowedConditions.Count];
				ValueProcessor.SearchAdapter.AllowedConditions.CopyTo (allowedConditions, 0);
				Array.Sort (allowedConditions);

				var items = new Dictionary<int, string> ();
				foreach (KeyValuePair<int, string> kvp in Conditions)
				{
					// Keeps the entries in the order Conditions yields them, keeping only the
					// allowed ones; with allowed {Contains, Equals} the list shows Equals, then
					// Contains.
					if (Array.BinarySearch (allowedConditions, (SearchCondition) kvp.Key) >= 0)
					{
						items.Add (kvp.Key, kvp.Value);
					}
				}

				// Clears the old selection so a value from the previous property isn't applied to
				// the new items on binding.
				conditionList.SelectedValue = null;
				conditionList.DataSource = items;
				conditionList.DataValueField = "Key";
				conditionList.DataTextField = "Value";
				conditionList.DataBind ();
			}

			private void ClearValueEditors ()
			{
				// The rendered controls and both tracking lists are cleared together so they stay
				// in step.
				valueEditorsPanel.Controls.Clear ();
				valueEditors.Clear ();
				validators.Clear ();
			}

			private void CreateValueEditorPanel (object value, int valueEditorIndex, bool firstValue)
			{
				// Each editor gets its own wrapper panel holding the editor and its add or remove
				// link.
				var valueEditorPanel = new Panel ();
				valueEditorPanel.CssClass = clearCssClass;
				valueEditorsPanel.Controls.Add (valueEditorPanel);

				// create value editor
				WebControl valueEditor =
					ValueProcessor.SearchAdapter.CreateEditor(parentControl.ValueSearchContext);

				// Adds the row's editor class without dropping a class the adapter already set.
				if (string.IsNullOrEmpty(valueEditor.CssClass))
				{
					valueEditor.CssClass = valueEditorCssClass;
				}
				else
				{
					valueEditor.CssClass += " " + valueEditorCssClass;
				}
				// The index comes from client state rather than position, so IDs survive removal
				// in the middle: indexes [0, 2] give VEditor0 and VEditor2, matching the posted
				// fields.
				valueEditor.ID = "VEditor" + 
					valueEditorIndex.ToString (CultureInfo.InvariantCulture);
				valueEditorPanel.Controls.Add (valueEditor);
				valueEditors.Add (valueEditor);
				
				if (value != null)
				{
					ValueProcessor.SearchAdapter.SetValue (valueEditor, value);
				}

				// create add/remove link
				var linkPanel = new HyperLink ();
				linkPanel.NavigateUrl = "javascript:{}";
				valueEditorPanel.Controls.Add (linkPanel);

				var linkImage = new Image ();

				// Only the first editor carries the add ("or") link; the others carry a remove
				// link.
				if (firstValue)
				{
					linkImage.SkinID = "Common.Add";
					linkImage.AlternateText = linkImage.ToolTip = global::Resources.Strings.Or;
					linkPanel.CssClass = addLinkCssClass;
				}
				else
				{
					linkImage.SkinID = "Common.Delete.Black";
					linkImage.AlternateText = linkImage.ToolTip = global::Resources.Strings.Remove;
					linkPanel.CssClass = removeLinkCssClass;
				}

				linkPanel.Controls.Add (linkImage);
			}

			private void LoadClientState (string source)
			{
				// With no posted state the single editor created by the property setter stays.
				if (String.IsNullOrEmpty (source))
					return;

				try
				{
					var valueEditorIndexes =
						jsSerializer.Deserialize<List<int>>(source);

					// Replaces the editors with one per posted index, in posted order.
					ClearValueEditors ();
					for (int i = 0; i < valueEditorIndexes.Count; i++)
					{
						int valueEditorIndex = valueEditorIndexes [i];
						CreateValueEditorPanel (null, valueEditorIndex, i == 0);
					}
				}
				catch (ArgumentException)
				{
				}
			}
			
			private void AdjustValueEditorVisibility()
			{
				// IsEmpty and IsNotEmpty need no value, so the editors are hidden and their
				// validators switched off.
				bool visibility = Condition != SearchCondition.IsEmpty &&
                    Condition != SearchCondition.IsNotEmpty;

				foreach (RequiredValidator validator in validators)
				{
					validator.Enabled = visibility;
				}

				valueEditorsPanel.Style [HtmlTextWriterStyle.Display] =
				 visibility ? string.Empty : "none";
			}

			#endregion

			#region Event Handling

			/// <summary>
			/// Raised during postback event handling when the posted condition differs from the one
			/// loaded, and re-syncs editor visibility.
			/// </summary>
			private void ConditionList_SelectedIndexChanged(object sender, EventArgs e)
			{
				AdjustValueEditorVisibility();
			}
			
			#endregion
		}
		
		#endregion

		/// <summary>
		/// Singleton comparer ordering property pairs by display name in the current culture.
		/// </summary>
		private class PropertyNamePairComparer: Comparer<KeyValuePair<string, string>>
		{
			private static PropertyNamePairComparer instance =
				new PropertyNamePairComparer ();

			private PropertyNamePairComparer ()
			{}

			public static PropertyNamePairComparer Instance
			{
				get
				{
					return instance;
				}
			}
			public override int Compare (
				KeyValuePair<string, string> x,
				KeyValuePair<string, string> y)
			{
				return StringComparer.CurrentCulture.Compare (x.Value, y.Value);
			}
		}
		
		#region PropertyNameListBuilder Class

		/// <summary>
		/// Builds property lists from the schema-derived cache, for the server drop-downs and for
		/// the client script.
		/// </summary>
		private class PropertyNameListBuilder
		{
			private PropertyNameListBuilderCache cache;

			private PropertyNameListBuilderCache Cache
			{
				get
				{
					// Checked again inside the lock so concurrent requests replace a stale cache
					// only once. Each check of IsUpToDate reads the schema's modification time.
					if (cache == null || !cache.IsUpToDate)
					{
						lock(this)
						{
							if (cache == null || !cache.IsUpToDate)
							{
								cache = new PropertyNameListBuilderCache ();
							}
						}
					}

					return cache;
				}
			}

			/// <summary>
			/// Each group is a set of object types. A property is kept only if every group has at
			/// least one type that can contain it: with groups [[user], [group, contact]] it needs
			/// user and one of group or contact.
			/// </summary>
			public List<KeyValuePair<string, string>> BuildPropertiesForTypes (
				IList<string [/* object type */]> objectTypesGrouped)
			{
				// Read once so the whole list comes from a single snapshot, even if the shared
				// cache is replaced meanwhile.
				PropertyNameListBuilderCache cache = Cache;
			
				var lst = new List<KeyValuePair<string, string>> ();
				foreach (KeyValuePair<string, bool [/* object type flag */]>
					propKvp in cache.Properties)
				{
					// Ambiguous name resolution is always offered, with the generic "Name" label.
					if (StringComparer.OrdinalIgnoreCase.Equals (propKvp.Key, "anr"))
					{
						// "Name (ambiguous name resolution)" specialization
						lst.Add (new KeyValuePair<string, string> (
							propKvp.Key, global::Resources.Strings.Name));
						continue;
					}

					bool propSupported = true;
					bool diffNamesFound = false;
					string currentName = null;

					foreach (string [/* unioned object types */] objectTypes
						in objectTypesGrouped)
					{
						bool objectSupported = false;
						foreach (string objectType in objectTypes)
						{
							if (cache.CanObjectTypeContainProperty (objectType,
								propKvp.Key))
							{
								objectSupported = true;
								string name =
									AdsiSchemaHelper.GetPropertyDisplayName (propKvp.Key,
									objectType);

								if (currentName == null)
								{
									currentName = name;
								}
								else if (!StringComparer.Ordinal.Equals (currentName, name))
								{
									diffNamesFound = true;
								}
							}
						}
						// One group with no supporting type rules the property out, so the
						// remaining groups are skipped.
						if (!objectSupported)
						{
							propSupported = false;
							break;
						}
					}

					if (propSupported)
					{
						// When the supporting types give different display names, the
						// type-independent name (null type) is used instead; when all agree, the
						// shared name stays.
						if (diffNamesFound)
						{
							// name depends on concrete object type
							currentName =
								AdsiSchemaHelper.GetPropertyDisplayName (propKvp.Key, null);
						}

						lst.Add (new KeyValuePair<string, string> (propKvp.Key, currentName));
					}
				}

				return lst;
			}

			/// <summary>
			/// Wraps the current cache snapshot into the field-only object sent to the client
			/// script.
			/// </summary>
			public PropertyNameListBuilderClientDescriptor BuildPropertiesForClientSide ()
			{
				PropertyNameListBuilderCache cache = Cache;

				return new PropertyNameListBuilderClientDescriptor (cache);
			}
		}

		#endregion
		
		#region PropertyNameListBuilderCache Class

		/// <summary>
		/// A schema snapshot: the searchable object types sorted case-insensitively, and for each
		/// configured search property a flag array parallel to that sorted type array.
		/// </summary>
		private class PropertyNameListBuilderCache
		{
			private readonly string [] objectTypes;
			private readonly Dictionary<string, bool [/* object class flags */]> properties;
			private readonly DateTime schemaLastModificationTime;
			private readonly Dictionary<string, string[]> objectType2ExcludedProperties;

			public PropertyNameListBuilderCache ()
			{
				// Construction order matters: exclusions must exist before the per-type tables are
				// built, and objectTypes must be filled and sorted before the flag arrays are
				// sized and indexed by it.
				IAdmServiceSchema schema = GetNearestServiceSchema ();

				objectType2ExcludedProperties = CreateObjectType2ExcludedPropertiesMap();
				Dictionary<string, IADsCollection> objectType2Properties =
					CreateObjectType2PropertiesMap (schema);

				objectTypes = new string [objectType2Properties.Count];
				objectType2Properties.Keys.CopyTo (objectTypes, 0);
				Array.Sort (objectTypes, StringComparer.OrdinalIgnoreCase);

				properties =
					CreateProperty2FlagsMap (schema, objectType2Properties);

				// Stored so IsUpToDate can tell when the schema has changed since this snapshot.
				schemaLastModificationTime = schema.LastModificationTime;
			}

			public IList<string> ObjectTypes
			{
				get { return objectTypes; }
			}

			public Dictionary<string, bool []> Properties
			{
				get { return properties; }
			}

			public bool IsUpToDate
			{
				get
				{
					// Fetches the schema on each call and compares only modification times.
					IAdmServiceSchema schema = GetNearestServiceSchema ();
					return (schema.LastModificationTime == schemaLastModificationTime);
				}
			}

			public bool CanObjectTypeContainProperty (string objectType, string propertyName)
			{
				// The binary search must use the same comparer as the sort in the constructor, or
				// indexes won't match the flag arrays.
				int index = Array.BinarySearch (objectTypes, objectType, StringComparer.OrdinalIgnoreCase);
				// Types or properties missing from the snapshot count as not supported.
				if (index < 0)
				{
					return false;
				}

				bool [] flags;
				if (!properties.TryGetValue (propertyName, out flags))
				{
					return false;
				}

				return flags [index];
			}

			private Dictionary<string, IADsCollection> CreateObjectType2PropertiesMap (
				IAdmServiceSchema schema)
			{
				// Maps each configured search-for object type to its attribute table;
				// case-insensitive so a type listed twice, in any casing, is loaded once.
				var map = new Dictionary<string, IADsCollection> (StringComparer.OrdinalIgnoreCase);

				foreach (SearchForItemElement item in
					SearchSettingsSection.ReadOnlyInstance.SearchForItems)
				{
					foreach (string objectType in item.ObjectTypes)
					{
						if (!map.ContainsKey (objectType))
						{
							try
							{
								IAdmClass adsClass =
									AdsiSchemaHelper.GetObjectClassByName (schema, objectType);

								// Attribute table for the class, from which excluded properties
								// are removed below.
								IADsCollection table = adsClass.FindAttributes (int.MinValue);
								
								string[] excludedProperties;
								if (objectType2ExcludedProperties.TryGetValue(objectType, out excludedProperties))
								{
									for (int i = 0; i < excludedProperties.Length; i++)
									{
										try
										{
											// Removing an excluded property leaves it out of the
											// table, so the flag lookup later marks it unsupported
											// for that type.
											table.Remove(excludedProperties[i]);
										}
										catch (COMException)
										{
											// exception means that property isn't searchable
											// because it isn't indexed
										}
									}
								}
									
								// Types whose class lookup throws are never added, so they are
								// absent from objectTypes and every lookup for them returns false.
								map.Add (objectType, table);
							}
							catch (COMException)
							{
								// Probably auxiliary class. Can't search items of such type.
							}
						}
					}
				}

				return map;
			}
		
			private static Dictionary<string, string[]> CreateObjectType2ExcludedPropertiesMap()
			{
				// Per-type property identifiers to drop from the searchable table; only "computer"
				// has entries here.
				var exclusions = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
			
				string[] nonSearchableComputerProperties = new string[]
				{
					"1.2.840.113556.1.4.652", "2.5.4.15", "2.16.840.1.113730.3.1.1", "2.5.4.7",
					"1.2.840.113556.1.4.16", "1.2.840.113556.1.2.146", "1.2.840.113556.1.4.25", "1.2.840.113556.1.2.131",
					"1.2.840.113556.1.2.141", "2.16.840.1.113730.3.1.2", "2.5.4.27", "1.2.840.113556.1.2.436",
					"1.2.840.113556.1.4.261", "0.9.2342.19200300.100.1.3", "1.2.840.113556.1.4.35", "1.2.840.113556.1.2.610",
					"1.2.840.113556.1.2.613", "2.5.4.23", "1.2.840.113556.1.4.646", "2.5.4.42",
					"2.5.4.44", "1.2.840.113556.1.2.617", "1.2.840.113556.1.4.44", "1.2.840.113556.1.4.45",
					"0.9.2342.19200300.100.1.20", "1.2.840.113556.1.2.277", "2.5.4.51", "1.2.840.113556.1.4.721",
					"1.2.840.113556.1.4.722", "2.5.4.43", "2.5.4.25", "1.3.6.1.4.1.250.1.57",
					"1.2.840.113556.1.4.52", "2.5.4.4", "1.2.840.113556.1.4.58", "1.2.840.113556.1.4.651",
					"1.2.840.113556.1.4.654", "0.9.2342.19200300.100.1.10", "1.2.840.113556.1.2.102", "2.16.840.1.113730.3.1.34",
					"0.9.2342.19200300.100.1.41", "1.2.840.113556.1.4.647", "2.5.4.19", "2.5.4.10",
					"2.5.4.11", "2.5.4.18", "0.9.2342.19200300.100.1.42", "1.2.840.113556.1.2.118",
					"1.2.840.113556.1.2.615", "2.5.4.16", "2.5.4.28", "2.16.840.1.113730.3.1.39",
					"1.2.840.113556.1.4.649", "1.2.840.113556.1.4.648", "0.9.2342.19200300.100.1.6", "0.9.2342.19200300.100.1.21",
					"2.5.4.8", "2.5.4.9", "1.2.840.113556.1.2.256", "2.5.4.20",
					"1.2.840.113556.1.2.18", "2.5.4.12", "1.2.840.113556.1.4.156", "0.9.2342.19200300.100.1.1",
					"1.2.840.113556.1.2.464", "1.2.840.113556.1.4.749", "1.2.840.113556.1.4.751", "1.2.840.113556.1.4.752",
					"2.5.4.17"
				};

				exclusions.Add("computer", nonSearchableComputerProperties);
				return exclusions;
			}

			private Dictionary<string, bool []> CreateProperty2FlagsMap (
				IAdmServiceSchema schema, Dictionary<string, IADsCollection> objectType2Properties)
			{
				// Keyed case-insensitively, so configured names differing only in case are stored
				// once, under the first one's lower-case form.
				var map = new Dictionary<string, bool []> (
					SearchSettingsSection.ReadOnlyInstance.SearchProperties.Count,
					StringComparer.OrdinalIgnoreCase);
				
				foreach (PropertyNameElement propertyElement in
					SearchSettingsSection.ReadOnlyInstance.SearchProperties)
				{
					if (!map.ContainsKey (propertyElement.PropertyName))
					{
						var objectTypeFlags =
							CreateObjectTypeFlags (propertyElement.PropertyName, schema,
							objectType2Properties);

						// Keys are lower-cased, matching the client descriptor's lower-case keys.
						map.Add (propertyElement.PropertyName.ToLowerInvariant (),
							objectTypeFlags);
					}
				}
				return map;
			}

			private bool [/* object class flags */] CreateObjectTypeFlags (string propetyName,
				IAdmServiceSchema schema, Dictionary<string, IADsCollection> objectType2Properties)
			{
				// One flag per sorted object type, all false to start.
				var flags = new bool [objectTypes.Length];

				if (StringComparer.OrdinalIgnoreCase.Equals (propetyName, "anr"))
				{
					// ambiguous name resolution always supported
					for (int i = 0; i < flags.Length; i++)
					{
						flags [i] = true;
					}
					return flags;
				}

				IAdmProperty property;
				try
				{
					// A property unknown to the schema keeps all flags false, so it is offered for
					// no type.
					property = AdsiSchemaHelper.GetPropertyByName (schema, propetyName);
				}
				catch (COMException)
				{
					// return all false flags
					return flags;
				}

				foreach (KeyValuePair<string, IADsCollection> kvp in objectType2Properties)
				{
					try
					{
						// Probes the type's attribute table by OID; a COMException means the type
						// can't hold the property, so its flag stays false.
						kvp.Value.GetObject(property.OID);
					}
					catch (COMException)
					{
						continue;
					}

					// Maps the type name to its position in the sorted array so the flag lands at
					// the index CanObjectTypeContainProperty reads.
					var idxinObjectTypes = Array.BinarySearch (objectTypes, kvp.Key, StringComparer.OrdinalIgnoreCase);
					if (idxinObjectTypes < 0)
					{
						// won't happen if forest schema if used by web service
						// is the same as the one which was used to index
						// search objects; in another words: it will happend if schema changed
						// and web service wasn't restarted
						continue;
					}

					flags [idxinObjectTypes] = true;
				}

				return flags;
			}

			private static IAdmServiceSchema GetNearestServiceSchema ()
			{
				// Relies on HttpContext.Current, so the cache can be built or checked only during
				// a request.
				return Daldalio.Adaxes.Web.ExecutionContext.Create (HttpContext.Current).NearestService.Schema;
			}
		}

		#endregion

		#region PropertyNameListBuilderClientDescriptor Class

		/// <summary>
		/// Serialized by JavaScriptSerializer for the client side; exposes fields only.
		/// </summary>
		private class PropertyNameListBuilderClientDescriptor
		{
			/* Values are lower cased.
			 */
			public readonly string [] ObjectTypes;

			/* Each value holds the applicable object type indexes and either a display name
			 * or a dictionary of display names keyed by object type index ("-1" for the common one).
			 */
			public readonly Dictionary<string, object[] /* don't make strongly typed here */> Properties;

			/// <summary>
			/// Copies the cache into plain arrays and dictionaries the serializer can emit.
			/// </summary>
			public PropertyNameListBuilderClientDescriptor (PropertyNameListBuilderCache cache)
			{
				ObjectTypes = new string [cache.ObjectTypes.Count];
				for (int i = 0; i < cache.ObjectTypes.Count; i++)
				{
					// Lower-cased so the client can match type names without regard to case.
					ObjectTypes [i] = cache.ObjectTypes [i].ToLowerInvariant ();
				}

				var friendlyNames =
					Daldalio.Adaxes.Directory.AttributeFriendlyNamesCache.GetInstance (CultureInfo.CurrentCulture);

				Properties =
					new Dictionary<string, object[]> (cache.Properties.Count);
				foreach (KeyValuePair<string, bool [/* object type flag */]> kvp in cache.Properties)
				{
					var applicableObjectTypeSet = new List<int> ();

					if (StringComparer.OrdinalIgnoreCase.Equals (kvp.Key, "anr"))
					{
						// ambiguous name resolution supported
						for (int i = 0; i < cache.ObjectTypes.Count; ++i)
						{
							applicableObjectTypeSet.Add (i);
						}
						Properties.Add (kvp.Key.ToLowerInvariant (),
							new object [] { applicableObjectTypeSet, global::Resources.Strings.Name });
						continue;
					}
				
					Dictionary<string, string> friendlyNamesAndOverloads = null;
					string commonFriendlyName =
						AdsiSchemaHelper.GetPropertyDisplayName (kvp.Key, null);
			
					for (int i = 0; i < kvp.Value.Length; i++)
					{
						if (kvp.Value [i])
						{
							applicableObjectTypeSet.Add (i);

							// A type-specific friendly name is recorded per applicable type index
							// where one exists.
							if (friendlyNames.HasFriendlyName (kvp.Key))
							{
								string friendlyName = friendlyNames.GetSpecificFriendlyName
									(kvp.Key, ObjectTypes [i]);
								if (friendlyName != null)
								{
									if (friendlyNamesAndOverloads == null)
									{
										friendlyNamesAndOverloads =
											new Dictionary<string, string> ();
									}
									friendlyNamesAndOverloads.Add (i.ToString(CultureInfo.InvariantCulture),
										friendlyName);
								}
							}
						}
					}

					object friendlyNameContainer;
					// With any specific names the display name is a dictionary with the common
					// name under "-1"; otherwise a plain string. Example: flags [true, false,
					// true] with a specific name only for type 2 give [[0, 2], {"2": specific,
					// "-1": common}].
					if (friendlyNamesAndOverloads != null)
					{
						friendlyNamesAndOverloads.Add ("-1", commonFriendlyName);
						friendlyNameContainer = friendlyNamesAndOverloads;
					}
					else
					{
						friendlyNameContainer = commonFriendlyName;
					}

					Properties.Add (kvp.Key.ToLowerInvariant (),
						new object [] {applicableObjectTypeSet, friendlyNameContainer});
				}
			}
		}

		#endregion

		#region Init

		public SimpleSearchControl ()
		{
			// Turns on client state so LoadClientState receives the posted row indexes.
			EnabledClientState = true;
		}

		protected override void BuildScriptDescriptor (ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException ("descriptor");

			// The base properties are added first; the rest describe icons, validation, the
			// postback reference and the property data for the script.
			base.BuildScriptDescriptor (descriptor);

			descriptor.AddProperty ("addValueIconUrl", ResolveUrl (AddValueSampleImg.ImageUrl));
			descriptor.AddProperty ("addValueIconWidth", AddValueSampleImg.Width.Value);
			descriptor.AddProperty ("addValueIconHeight", AddValueSampleImg.Height.Value);
			descriptor.AddProperty ("removeValueIconUrl", ResolveUrl (RemoveValueSampleImg.ImageUrl));
			descriptor.AddProperty ("removeValueIconWidth", RemoveValueSampleImg.Width.Value);
			descriptor.AddProperty ("removeValueIconHeight", RemoveValueSampleImg.Height.Value);
			descriptor.AddProperty ("validationGroup", SearchButton.ValidationGroup);
			// Lets client script trigger the same postback as clicking the search button.
			descriptor.AddProperty ("searchButtonClickReference",
				Page.ClientScript.GetPostBackEventReference (SearchButton, null));

			// Sends the whole property-support table, so the client can filter property lists when
			// the type checkboxes change.
			descriptor.AddProperty ("propertyNameListBuilderDescriptor",
				propertyNameListBuilder.BuildPropertiesForClientSide ());

			descriptor.AddComponentProperty ("objectTypeCheckBoxesPanel",
				CBPanel.ClientID);
			
		}

		protected override void InitLocalizationResources()
		{
			// Labels are set from string resources for the current culture.
			base.InitLocalizationResources();
			
			RemoveValueSampleImg.ToolTip = global::Resources.Strings.Remove;

			SearchButton.Text = global::Resources.Strings.Search;
			Grid.ObjectsTitleString = global::Resources.Strings.SearchResults;
			Grid.NoObjectsMessage = global::Resources.Strings.NoObjectsFound;
		}

		/// <summary>
		/// Restores the criteria panels from the client state sent by the client.
		/// </summary>
		/// <param name="source">A source to retrieve client state data from sent from the client.</param>
		protected override void LoadClientState (string source)
		{
			// With no posted state the form gets one default row, CPanel0.
			if (String.IsNullOrEmpty (source))
			{
				CreateAndAddCriteriaPanel (0);
				return;
			}
			
			try
			{
				// The posted JSON array lists row indexes; each becomes row CPanel{index}, so the
				// IDs match those rendered and each row finds its own posted fields.
				var criteriaIndexes = jsSerializer.Deserialize<int []> (source);

				for (int i = 0; i < criteriaIndexes.Length; i++)
				{
					int criteriaIndex = criteriaIndexes [i];
					CreateAndAddCriteriaPanel (criteriaIndex);
				}
			}
			catch (ArgumentException)
			{
				// Malformed state falls back to a single default row.
				CreateAndAddCriteriaPanel (0);
			}
		}

		private ValueSearchContext ValueSearchContext
		{
			get
			{
				// Selected types are passed to every editor as part of the search context.
				string [] selectedObjectTypeInfo = CBPanel.GetSelectedObjectTypes();
				try
				{
					var objectPath = new AdsPath (DDDList.SelectedObjectPath);
					// A domain is derived only when the selected path is a parent container;
					// otherwise the context gets no domain.
					if (objectPath.PathType != AdsPathType.ParentContainer)
					{
						// not a container
						return new ValueSearchContext (null, selectedObjectTypeInfo);
					}
					else
					{
						return new ValueSearchContext (AdsiHelper.GetObjectDomain(objectPath), selectedObjectTypeInfo);
					}
				}
				catch (FormatException)
				{
					// probably "Entire Directory"
					return new ValueSearchContext (null, selectedObjectTypeInfo);
				}
			}
		}

		private bool IsQuickSearch
		{
			// Any non-empty quickSearch parameter turns on quick search mode.
			get { return !string.IsNullOrEmpty (Request.QueryString.Get("quickSearch")); }
		}

		protected override void OnInit (EventArgs e)
		{
			base.OnInit (e);
			
			// Quick search doesn't restore checkboxes from the cookie; simple search restores them
			// only on the first load.
			if (IsQuickSearch)
			{
				CBPanel.SearchType = SearchType.Quick;
			}
			else
			{
				CBPanel.SearchType = SearchType.Simple;
				if (!IsPostBack)
				{
					CBPanel.LoadSelectedCheckBoxesFromCookie();
				}
			}

			DDDList.DropDownListWidth = new Unit (250, UnitType.Pixel);
			var mdc =
				new ManagedDomainCache (ExecutionContext.NearestService);
			DDDList.SetRootDomains (mdc.GetDomains(true), string.Empty);

			// Favorite triggers are generated only when the current user has a directory object.
			Grid.AutoGenerateFavoriteTriggers = !(ExecutionContext.CurrentUser.AdmObject == null);
			Grid.SetVisibleColumns ("Description", "Parent");

			if (!IsPostBack)
			{
				// The first load builds rows from the query string; postbacks rebuild them from
				// client state instead.
				InitFromQueryString ();
			}

			SearchButton.Click += new EventHandler(SearchButton_Click);

			// Turns on client-side value processing for this page.
			ValueProcessorFactory.GetCurrent (Page, true).EnableClientSide = true;

			// Without this, SaveControlState and LoadControlState are never called and the filter
			// and grid state would be lost.
			Page.RegisterRequiresControlState (this);
		}

		private void InitFromQueryString ()
		{
			// An empty or missing path keeps the drop-down's default selection.
			string tmp = Request.QueryString ["path"];
			if (!string.IsNullOrEmpty (tmp))
			{
				DDDList.SelectedObjectPath = tmp;
			}

			// searchCriterias takes precedence over quickSearch; it holds a JSON array of row
			// states in SerializedValue layout.
			tmp = Request.QueryString ["searchCriterias"];
			
			if (!string.IsNullOrEmpty (tmp))
			{
				bool error = false;
				try
				{
					var criteriaDescriptions =
						jsSerializer.Deserialize<SC.ArrayList>(tmp);

					for (int i = 0; i < criteriaDescriptions.Count; i++)
					{
						// Rows are numbered 0, 1, 2… in array order.
						CriteriaPanel panel = CreateAndAddCriteriaPanel (i);
						panel.SerializedValue = criteriaDescriptions [i];
					}
				}
				catch (InvalidOperationException)
				{
					error = true;
				}
				catch (ArgumentException)
				{
					error = true;
				}

				// Any bad entry discards all rows built so far and leaves one default row without
				// searching; on success the results are shown and the search runs at once.
				if (error)
				{
					CriteriasPanel.Controls.Clear ();
					CreateAndAddCriteriaPanel (0);
				}
				else
				{
					SetSearchGridVisibility (true);
					InitSearchGrid ();
				}
			}
			else if (IsQuickSearch)
			{
				// Quick search is one ambiguous-name-resolution row with StartsWith on the given
				// text.
				SearchCriteriaInfo quickSearchInfo = new SearchCriteriaInfo("anr", SearchCondition.StartsWith, new object[] { Request.QueryString ["quickSearch"] });
				CriteriaPanel criteriaPanel = CreateAndAddCriteriaPanel(0);
				criteriaPanel.Value = quickSearchInfo;
				SetSearchGridVisibility(true);
				InitSearchGrid();
			}
			else
			{
				CreateAndAddCriteriaPanel (0);
			}

			tmp = Request.QueryString ["pageIndex"];
			int pageIndex;
			// A missing or non-integer page index leaves the grid page unchanged.
			if (!String.IsNullOrEmpty (tmp) &&
				Int32.TryParse (tmp, NumberStyles.Integer, CultureInfo.InvariantCulture, out pageIndex))
			{
				Grid.PageIndex = pageIndex;
			}
		}

		#endregion

		#region Handlers

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Builds a return URL that InitFromQueryString can read back to rebuild this search:
			// the base path, all rows, and the page when it is not the first.
			var queryString = new Dictionary<string, string>();

			// Uses the base of the last search run, not the drop-down's current selection.
			if (!string.IsNullOrEmpty(Grid.SearchBaseObjectPath))
			{
				queryString.Add("path", Grid.SearchBaseObjectPath);
			}

			List<CriteriaPanel> panels = GetCriteriaPanels();
			List<object> critDesc = new List<object> (panels.Count);
			foreach(CriteriaPanel panel in panels)
			{
				critDesc.Add (panel.SerializedValue);
			}

			queryString.Add("searchCriterias", jsSerializer.Serialize(critDesc));

			// Page 0 is the default, so it is left out of the URL.
			if (Grid.PageIndex != 0)
			{
				queryString.Add("pageIndex", Grid.PageIndex.ToString(CultureInfo.InvariantCulture));
			}

			Grid.ReturnUrl =  ResolveUrl(UrlBuilder.BuildUrl("~/SearchSimple.aspx", queryString));
		}

		protected override void LoadControlState(object savedState)
		{
			// A null state carries no search data, so only the base state is restored.
			if (savedState == null)
			{
				base.LoadControlState(savedState);
				return;
			}
			
			// Layout matches SaveControlState: [base state, filter, base path, grid visible].
			var arr = (object[]) savedState;
			base.LoadControlState(arr[0]);

			Grid.SearchFilter = (string) arr[1];
			Grid.SearchBaseObjectPath = (string) arr[2];
			// The scope is not saved; it is always subtree.
			Grid.SearchScope = SearchScope.ADS_SCOPE_SUBTREE;

			// Restores the results layout only when results were showing; a hidden grid keeps the
			// form layout.
			if ((bool) arr[3])
			{
				SetSearchGridVisibility (true);
			}
		}

		protected override object SaveControlState()
		{
			var arr = new object[4];
			arr[0] = base.SaveControlState();
			arr[1] = Grid.SearchFilter;
			arr[2] = Grid.SearchBaseObjectPath;
			arr[3] = SearchGridPanel.Visible;
			return arr;
		}

		private string BuildSearchFilter()
		{
			ICollection<string> enabledObjectTypes = CBPanel.GetSelectedObjectTypes();
			// With no types selected the filter negates (objectClass=*), so nothing is returned,
			// and the empty-result message asks for object types.
			if (enabledObjectTypes.Count == 0)
			{
				Grid.NoObjectsMessage = global::Resources.Strings.SpecifySearchObjectTypes;
				return FilterBuilder.CreateNegation ("(objectClass=*)");
			}

			ICollection<CriteriaPanel> panels = GetCriteriaPanels();
			
			var tempFilters = new List<string>(panels.Count);
			foreach (CriteriaPanel p in panels)
			{
				// Each row yields its own filter piece; a row returning null adds nothing.
				string criteriaFilter = p.Value.ToSearchFilter();
				if (criteriaFilter != null)
				{
					tempFilters.Add(criteriaFilter);
				}
			}

			var filterBuilder = new StringBuilder();

			// Let C be the objectCategory term for a type and F a row filter. Types [user, group]
			// with one row give (|(&C_user F)(&C_group F)). One type with no rows gives just
			// C_user, with no wrapper.
			if (enabledObjectTypes.Count > 1)
			{
				filterBuilder.Append ("(|");
			}

			foreach (string objectType in enabledObjectTypes)
			{
				if (tempFilters.Count > 0)
				{
					filterBuilder.Append("(&");
				}

				// Every selected type repeats all row filters, so rows combine with AND within
				// each type and types combine with OR.
				filterBuilder.Append(FilterBuilder.Create ("objectCategory", objectType));
				foreach (string s in tempFilters)
				{
					filterBuilder.Append(s);
				}

				if (tempFilters.Count > 0)
				{
					filterBuilder.Append(")");
				}
			}

			if (enabledObjectTypes.Count > 1)
			{
				filterBuilder.Append (")");
			}

			return filterBuilder.ToString();
		}
		
		private CriteriaPanel CreateAndAddCriteriaPanel (int index)
		{
			var newPanel = new CriteriaPanel (this);
			// The ID index must match what client state and the query string use, so posted fields
			// line up with the rebuilt row.
			newPanel.ID = "CPanel" + index.ToString (CultureInfo.InvariantCulture);
			// Adding the row to the tree makes it catch up on the page lifecycle, so its OnInit
			// runs here and reads its posted fields on postback.
			CriteriasPanel.Controls.Add (newPanel);
			return newPanel;
		}

		private List<CriteriaPanel> GetCriteriaPanels()
		{
			var panels = new List<CriteriaPanel> ();
			// Non-row children of the container are skipped.
			foreach (Control c in CriteriasPanel.Controls)
			{
				var p = c as CriteriaPanel;
				if (p != null)
				{
					panels.Add(p);
				}
			}
			return panels;
		}

		private void SetSearchGridVisibility(bool visible)
		{
			// Results and search form swap: showing results hides the form and offers the "show
			// options" link, and hiding them does the reverse. Only the grid panel uses server
			// visibility, so a hidden grid isn't rendered at all; the rest are toggled with CSS
			// display.
			SeparatorPanel.Style [HtmlTextWriterStyle.Display] = visible ? "" : "none";
			SearchGridPanel.Visible = visible;
			HideOptionsLink.Style[HtmlTextWriterStyle.Display] = visible ? "none" : "";
			ShowOptionsLink.Style[HtmlTextWriterStyle.Display] = visible ? "" : "none";

			SearchInTable.Style [HtmlTextWriterStyle.Display] = visible ? "none" : "";
			SearchFormContentPanel.Style[HtmlTextWriterStyle.Display] = visible ? "none" : "";
			SearchFormFooterPanel.Style[HtmlTextWriterStyle.Display] = visible ? "none" : "";
		}

		private void InitSearchGrid()
		{
			string path = DDDList.SelectedObjectPath;
			// The root "entire directory" path becomes an empty base path for the grid.
			if (StringComparer.OrdinalIgnoreCase.Equals(DirectoryObjectInfoDalc.RootAdsPath.ToString(), path))
			{
				path = string.Empty;
			}
			Grid.SearchBaseObjectPath = path;
			Grid.SearchScope = SearchScope.ADS_SCOPE_SUBTREE;
			// The filter is built from the rows and types current at this moment.
			Grid.SearchFilter = BuildSearchFilter();
		}

		private void SearchButton_Click(object sender, EventArgs e)
		{
			// Failed validation shows no results and doesn't save the checkbox selection.
			if (!Page.IsValid)
			{
				return;
			}

			SetSearchGridVisibility(true);
			// A new search always starts on the first page.
			Grid.PageIndex = 0;
			InitSearchGrid();

			// The checkbox selection is saved to the cookie only after a search that passed
			// validation.
			CBPanel.SaveSelectedCheckBoxesInCookie();
		}

		#endregion
	}
}
