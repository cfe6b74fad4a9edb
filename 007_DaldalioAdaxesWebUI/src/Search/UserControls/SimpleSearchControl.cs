/*
 * Builds a directory search form and turns it into an LDAP filter for a results grid. The user
 * picks object types, a base container and one or more criteria rows; each row holds a property, a
 * condition and one or more values. On each postback the rows and their value editors are rebuilt
 * from hidden JSON client state. The form is also written to and read from the query string as
 * JSON, which lets history navigation and quick-search links restore it. A static cache built from
 * the schema decides which properties are offered, and it is rebuilt when the schema's
 * modification time changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.ClientSide;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;
using Button = Daldalio.Adaxes.Web.UI.Common.Controls.Button;
using DropDownList = Daldalio.Adaxes.Web.UI.Common.Controls.DropDownList;
using HiddenField = Daldalio.Adaxes.Web.UI.Common.Controls.HiddenField;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
using Image = Daldalio.Adaxes.Web.UI.Common.Controls.Image;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI.Search.UserControls
{
	/// <summary>
	/// Pairs the server control with its client-side component and script file; the properties
	/// added in BuildScriptDescriptor reach that component.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.SimpleSearchControl"), ClientScriptReference(ScriptFilePath = "~/ClientSide/Search/SimpleSearchControl.js")]
	public class SimpleSearchControl : ScriptUserControlBase, IQueryStringStateClient
	{
		/// <summary>
		/// Per-object-type flags for one property. Contains is set when the class has the attribute
		/// and Required when the schema marks it required, so a value of 0x3 means both.
		/// </summary>
		[Flags]
		private enum PropertyForObjectType
		{
			DoesNotContain = 0x0,
			Contains = 0x1,
			Required = 0x2
		}

		/// <summary>
		/// One criterion row: property list, condition list, one or more value editors and a remove
		/// link. As a naming container it gives child IDs such as PNames and VEditor0 a per-row
		/// unique ID, which OnInit uses to read posted values from the form.
		/// </summary>
		private class CriteriaPanel : Panel, INamingContainer
		{
			private const string clearCssClass = "clear";

			private const string propertyNamePanelCssClass = "propertyNames";

			private const string conditionPanelCssClass = "conditions";

			private const string valuesPanelCssClass = "values";

			private const string valueEditorCssClass = "vEditor";

			private const string addLinkCssClass = "add";

			private const string removeLinkCssClass = "remove";

			private const string removeCriteriaPanelCssClass = "removeCriteria";

			/// <summary>
			/// On postback its posted value is read as a JSON list of value-editor indexes and
			/// passed to LoadClientState.
			/// </summary>
			private HiddenField clientStateField;

			private DropDownList propertyNameList;

			private Panel conditionPanel;

			private DropDownList conditionList;

			private Panel valueEditorsPanel;

			/// <summary>
			/// Editors in display order; the Value getter reads them in this order.
			/// </summary>
			private readonly List<WebControl> valueEditors = new List<WebControl>();

			/// <summary>
			/// Toggled by AdjustValueEditorVisibility and cleared together with the editors.
			/// </summary>
			private readonly List<RequiredValidator> validators = new List<RequiredValidator>();

			private Panel removeCriteriaPanel;

			private readonly SimpleSearchControl parentControl;

			public SearchCriteriaInfo Value
			{
				// Editors that return null are skipped. For example, two editors where the second
				// is blank give a one-element value list.
				get
				{
					EnsureChildControls();
					string propertyName = PropertyName;
					SearchCondition condition = Condition;
					List<object> values = new List<object>(valueEditors.Count);
					for (int i = 0; i < valueEditors.Count; i++)
					{
						WebControl editor = valueEditors[i];
						object value = ValueProcessor.SearchAdapter.GetValue(editor);
						if (value != null)
						{
							values.Add(value);
						}
					}
					return new SearchCriteriaInfo(propertyName, condition, values);
				}
				// PropertyName is set first because its setter rebuilds the condition list and
				// replaces the editors with one blank editor. The editors are then rebuilt from
				// the given values, and Condition is set last because it is checked against the
				// conditions allowed for the newly selected property.
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					EnsureChildControls();
					PropertyName = value.PropertyName;
					ClearValueEditors();
					for (int i = 0; i < value.Values.Count; i++)
					{
						CreateValueEditorPanel(value.Values[i], i, i == 0);
					}
					Condition = value.Condition;
				}
			}

			/// <summary>
			/// Three-element array of property name, condition and a list of value strings. This is
			/// the JSON shape stored per row in the searchCriterias query parameter. Values are
			/// turned into strings by the selected property's value converter.
			/// </summary>
			public object SerializedValue
			{
				get
				{
					SearchCriteriaInfo value = Value;
					object[] serializedValue = new object[3];
					serializedValue[0] = value.PropertyName;
					serializedValue[1] = value.Condition;
					List<string> valueStrings = new List<string>(value.Values.Count);
					serializedValue[2] = valueStrings;
					foreach (object criterionValue in value.Values)
					{
						string valueString = (string)ValueProcessor.SearchAdapter.ValueConverter.ConvertTo(criterionValue, typeof(string));
						valueStrings.Add(valueString);
					}
					return serializedValue;
				}
				// Expects the ArrayList that JavaScriptSerializer produces for a JSON array. Any
				// failure in casting, indexing or converting is rethrown as ArgumentException,
				// which LoadQueryStringState treats as malformed input.
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					EnsureChildControls();
					try
					{
						ArrayList serializedParts = (ArrayList)value;
						PropertyName = (string)serializedParts[0];
						ClearValueEditors();
						ArrayList valueStrings = (ArrayList)serializedParts[2];
						// An empty value list still produces one editor, so the row always has
						// one.
						if (valueStrings.Count == 0)
						{
							valueStrings.Add(string.Empty);
						}
						for (int i = 0; i < valueStrings.Count; i++)
						{
							object editorValue = null;
							// An empty string leaves the editor blank instead of passing it to the
							// converter. Non-string JSON values still go to the converter.
							if (!(valueStrings[i] is string valueString) || valueString.Length != 0)
							{
								editorValue = ValueProcessor.SearchAdapter.ValueConverter.ConvertFrom(valueStrings[i]);
							}
							CreateValueEditorPanel(editorValue, i, i == 0);
						}
						Condition = (SearchCondition)serializedParts[1];
					}
					catch (Exception innerException)
					{
						throw new ArgumentException(innerException.Message, "value", innerException);
					}
				}
			}

			private string PropertyName
			{
				get
				{
					EnsureChildControls();
					return propertyNameList.SelectedValue;
				}
				// Selecting a property resets the row. The value processor behind both the
				// condition list and the editors depends on the property, so the conditions are
				// rebuilt and a single blank editor replaces the old ones.
				set
				{
					EnsureChildControls();
					propertyNameList.SelectedValue = value;
					conditionList.Items.Clear();
					BuildConditionListItems();
					ClearValueEditors();
					CreateValueEditorPanel(null, 0, firstValue: true);
				}
			}

			private SearchCondition Condition
			{
				// Falls back when the selection is not an integer: it uses the first allowed
				// condition, or Equals when the property allows none.
				get
				{
					EnsureChildControls();
					string selectedValue = conditionList.SelectedValue;
					if (int.TryParse(selectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
					{
						return (SearchCondition)result;
					}
					if (ValueProcessor.SearchAdapter.AllowedConditions.Count == 0)
					{
						return SearchCondition.Equals;
					}
					return ValueProcessor.SearchAdapter.AllowedConditions[0];
				}
				// Throws ArgumentOutOfRangeException for a condition the property's adapter does
				// not allow, then shows or hides the editors to suit the condition.
				set
				{
					EnsureChildControls();
					if (!ValueProcessor.SearchAdapter.AllowedConditions.Contains(value))
					{
						throw new ArgumentOutOfRangeException("value");
					}
					conditionList.SelectedValue = ((int)value).ToString(CultureInfo.InvariantCulture);
					AdjustValueEditorVisibility();
				}
			}

			/// <summary>
			/// Master map from condition enum value to label. It is built once per request and
			/// stored in Page.Items, so every row on the page shares it. BuildConditionListItems
			/// filters it per property.
			/// </summary>
			private Dictionary<int, string> Conditions
			{
				get
				{
					if (!base.Page.Items.Contains("Adaxes.CriteriaPanel.Conditions"))
					{
						Dictionary<int, string> conditions = new Dictionary<int, string>();
						conditions.Add((int)SearchCondition.Equals, ClientStrings.EqualsOperation);
						conditions.Add((int)SearchCondition.StartWith, ClientStrings.StartsWithOperation);
						conditions.Add((int)SearchCondition.EndsWith, ClientStrings.EndsWithOperation);
						conditions.Add((int)SearchCondition.Contains, ClientStrings.ContainsOperation);
						conditions.Add((int)SearchCondition.IsEmpty, ClientStrings.IsEmptyOperation);
						conditions.Add((int)SearchCondition.DoesNotEqual, ClientStrings.NotEqualOperation);
						conditions.Add((int)SearchCondition.DoesNotStartWith, ClientStrings.NotStartWithOperation);
						conditions.Add((int)SearchCondition.DoesNotEndWith, ClientStrings.NotEndWithOperation);
						conditions.Add((int)SearchCondition.DoesNotContain, ClientStrings.NotContainOperation);
						conditions.Add((int)SearchCondition.IsNotEmpty, ClientStrings.NotEmptyOperation);
						conditions.Add((int)SearchCondition.IsLessOrEqual, ClientStrings.LessOrEqualOperation);
						conditions.Add((int)SearchCondition.IsGreaterOrEqual, ClientStrings.GreaterOrEqualOperation);
						// The custom condition has an empty label.
						conditions.Add((int)SearchCondition.Custom, string.Empty);
						base.Page.Items["Adaxes.CriteriaPanel.Conditions"] = conditions;
					}
					return (Dictionary<int, string>)base.Page.Items["Adaxes.CriteriaPanel.Conditions"];
				}
			}

			/// <summary>
			/// Offered properties for the selected object types, sorted by display text. It is
			/// stored in Page.Items so every row on one page binds the same list.
			/// </summary>
			private List<KeyValuePair<string, string>> PropertyNames
			{
				get
				{
					if (!base.Page.Items.Contains("Adaxes.CriteriaPanel.PropertyNames"))
					{
						List<KeyValuePair<string, string>> propertyNames = propertyNameListBuilder.BuildPropertiesForTypes(parentControl.CBPanel.GetSelectedObjectTypesGrouped(), parentControl.IsQuickSearch);
						propertyNames.Sort(PropertyNamePairComparer.Instance);
						base.Page.Items["Adaxes.CriteriaPanel.PropertyNames"] = propertyNames;
					}
					return (List<KeyValuePair<string, string>>)base.Page.Items["Adaxes.CriteriaPanel.PropertyNames"];
				}
			}

			/// <summary>
			/// Resolved again from the currently selected property on each access, so changing
			/// PropertyName changes the adapter every other member uses.
			/// </summary>
			private ValueProcessor ValueProcessor => ValueProcessorFactory.GetCurrent(base.Page, throwIfNotExist: true).GetValueProcessor(PropertyName);

			public CriteriaPanel(SimpleSearchControl parentControl)
			{
				this.parentControl = parentControl;
			}

			/// <summary>
			/// The property list is bound and set to anr before BuildConditionListItems and
			/// CreateValueEditorPanel run, because both read ValueProcessor through the selected
			/// property.
			/// </summary>
			protected override void CreateChildControls()
			{
				CssClass = "clear";
				clientStateField = new HiddenField();
				clientStateField.ID = "CState";
				Controls.Add(clientStateField);
				Panel panel = new Panel();
				panel.CssClass = "propertyNames";
				Controls.Add(panel);
				propertyNameList = new DropDownList();
				propertyNameList.ID = "PNames";
				propertyNameList.DataSource = PropertyNames;
				propertyNameList.DataValueField = "Key";
				propertyNameList.DataTextField = "Value";
				propertyNameList.DataBind();
				propertyNameList.SelectedValue = "anr";
				panel.Controls.Add(propertyNameList);
				conditionPanel = new Panel();
				conditionPanel.CssClass = "conditions";
				Controls.Add(conditionPanel);
				conditionList = new DropDownList();
				conditionList.ID = "Conditions";
				BuildConditionListItems();
				// The default condition is Contains. The Condition getter parses this selected
				// value back as an integer.
				conditionList.SelectedValue = ((int)SearchCondition.Contains).ToString(CultureInfo.InvariantCulture);
				conditionList.Width = new Unit(150.0, UnitType.Pixel);
				conditionList.SelectedIndexChanged += ConditionList_SelectedIndexChanged;
				conditionPanel.Controls.Add(conditionList);
				valueEditorsPanel = new Panel();
				valueEditorsPanel.CssClass = "values";
				Controls.Add(valueEditorsPanel);
				CreateValueEditorPanel(null, 0, firstValue: true);
				removeCriteriaPanel = new Panel();
				removeCriteriaPanel.CssClass = "removeCriteria";
				Controls.Add(removeCriteriaPanel);
				HyperLink hyperLink = new HyperLink();
				// Navigating to this URL does nothing, so clicking the link does not leave the
				// page.
				hyperLink.NavigateUrl = "javascript:{}";
				hyperLink.Text = ClientStrings.RemoveCriteria;
				removeCriteriaPanel.Controls.Add(hyperLink);
			}

			/// <summary>
			/// On postback the property is read straight from the request form before the rest of
			/// the page loads its state, because the row's conditions and editors depend on it.
			/// Client state is then applied, replacing the single editor that the PropertyName
			/// setter created with the posted set of editors.
			/// </summary>
			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				EnsureChildControls();
				if (base.Page.IsPostBack)
				{
					PropertyName = base.Context.Request.Form[propertyNameList.UniqueID];
					LoadClientState(base.Context.Request.Form[clientStateField.UniqueID]);
				}
			}

			protected override void OnPreRender(EventArgs e)
			{
				base.OnPreRender(e);
				// With only one row on the form, its remove link is hidden so the last criterion
				// cannot be removed.
				if (parentControl.CriteriasPanel.Controls.Count == 1)
				{
					removeCriteriaPanel.Style[HtmlTextWriterStyle.Display] = "none";
				}
				// A single condition is hidden without removing the control, so it still renders
				// and posts its value.
				if (conditionList.Items.Count == 1)
				{
					conditionPanel.Style[HtmlTextWriterStyle.Position] = "absolute";
					conditionPanel.Style[HtmlTextWriterStyle.Visibility] = "hidden";
				}
				// Gives the client the property the server selected for this row.
				ScriptManager.RegisterExpandoAttribute(propertyNameList, propertyNameList.ClientID, "initpropertyname", PropertyName, encode: false);
			}

			/// <summary>
			/// Keeps only the master conditions that the property's adapter allows, testing each
			/// one with a binary search over a sorted copy of the allowed set.
			/// </summary>
			private void BuildConditionListItems()
			{
				SearchCondition[] allowedConditions = new SearchCondition[ValueProcessor.SearchAdapter.AllowedConditions.Count];
				ValueProcessor.SearchAdapter.AllowedConditions.CopyTo(allowedConditions, 0);
				Array.Sort(allowedConditions);
				Dictionary<int, string> conditionItems = new Dictionary<int, string>();
				foreach (KeyValuePair<int, string> condition in Conditions)
				{
					if (Array.BinarySearch(allowedConditions, (SearchCondition)condition.Key) >= 0)
					{
						conditionItems.Add(condition.Key, condition.Value);
					}
				}
				// IsEmpty and IsNotEmpty are dropped when every selected object type requires the
				// property.
				if (parentControl.IsPropertyRequired(propertyNameList.SelectedValue))
				{
					// When the property is required for every selected type, the empty and
					// not-empty conditions are dropped.
					conditionItems.Remove((int)SearchCondition.IsEmpty);
					conditionItems.Remove((int)SearchCondition.IsNotEmpty);
				}
				// Clears the old selection before rebinding, since it may not exist among the new
				// items.
				conditionList.SelectedValue = null;
				conditionList.DataSource = conditionItems;
				conditionList.DataValueField = "Key";
				conditionList.DataTextField = "Value";
				conditionList.DataBind();
			}

			private void ClearValueEditors()
			{
				valueEditorsPanel.Controls.Clear();
				valueEditors.Clear();
				validators.Clear();
			}

			/// <summary>
			/// The editor ID is VEditor plus the index, and the index comes from client state so
			/// that posted values map back to the same editor. The first editor gets a 13-pixel add
			/// icon with the Or tooltip; each later editor gets an 11-pixel remove icon.
			/// </summary>
			private void CreateValueEditorPanel(object value, int valueEditorIndex, bool firstValue)
			{
				Panel panel = new Panel();
				panel.CssClass = "clear";
				valueEditorsPanel.Controls.Add(panel);
				WebControl webControl = ValueProcessor.SearchAdapter.CreateEditor(parentControl.ValueSearchContext);
				// Appends vEditor to any class the adapter set. For example, an editor class of
				// date becomes date vEditor.
				webControl.CssClass = ((!string.IsNullOrEmpty(webControl.CssClass)) ? (webControl.CssClass + " " + "vEditor") : "vEditor");
				webControl.ID = "VEditor" + valueEditorIndex.ToString(CultureInfo.InvariantCulture);
				panel.Controls.Add(webControl);
				valueEditors.Add(webControl);
				if (value != null)
				{
					ValueProcessor.SearchAdapter.SetValue(webControl, value);
				}
				HyperLink hyperLink = new HyperLink();
				hyperLink.NavigateUrl = "javascript:{}";
				panel.Controls.Add(hyperLink);
				Image image = new Image();
				if (firstValue)
				{
					image.ImageUrl = CommonImages.BuildImageUrl("add.png");
					image.Width = new Unit(13.0, UnitType.Pixel);
					image.Height = new Unit(13.0, UnitType.Pixel);
					image.AlternateText = (image.ToolTip = Strings.Or);
					hyperLink.CssClass = "add";
				}
				else
				{
					image.ImageUrl = CommonImages.BuildImageUrl("delete.black.png");
					image.Width = new Unit(11.0, UnitType.Pixel);
					image.Height = new Unit(11.0, UnitType.Pixel);
					image.AlternateText = (image.ToolTip = Strings.Remove);
					hyperLink.CssClass = "remove";
				}
				hyperLink.Controls.Add(image);
			}

			/// <summary>
			/// JSON such as [0,2,5] recreates editors VEditor0, VEditor2 and VEditor5, and only the
			/// first gets the add link. If deserializing throws ArgumentException, the current
			/// editors are kept because the clear has not run yet. An empty array clears every
			/// editor and creates none.
			/// </summary>
			private void LoadClientState(string source)
			{
				if (string.IsNullOrEmpty(source))
				{
					return;
				}
				try
				{
					List<int> valueEditorIndexes = jsSerializer.Deserialize<List<int>>(source);
					ClearValueEditors();
					for (int i = 0; i < valueEditorIndexes.Count; i++)
					{
						int valueEditorIndex = valueEditorIndexes[i];
						CreateValueEditorPanel(null, valueEditorIndex, i == 0);
					}
				}
				catch (ArgumentException)
				{
				}
			}

			/// <summary>
			/// IsEmpty and IsNotEmpty take no value, so for them the editors panel is hidden and
			/// the validators are disabled.
			/// </summary>
			private void AdjustValueEditorVisibility()
			{
				bool takesValues = Condition != SearchCondition.IsEmpty && Condition != SearchCondition.IsNotEmpty;
				foreach (RequiredValidator validator in validators)
				{
					validator.Enabled = takesValues;
				}
				valueEditorsPanel.Style[HtmlTextWriterStyle.Display] = (takesValues ? "" : "none");
			}

			private void ConditionList_SelectedIndexChanged(object sender, EventArgs e)
			{
				AdjustValueEditorVisibility();
			}
		}

		/// <summary>
		/// Orders property pairs by display text (Value) using current-culture rules, not by
		/// property name.
		/// </summary>
		private class PropertyNamePairComparer : Comparer<KeyValuePair<string, string>>
		{
			private static PropertyNamePairComparer instance = new PropertyNamePairComparer();

			public static PropertyNamePairComparer Instance => instance;

			private PropertyNamePairComparer()
			{
			}

			public override int Compare(KeyValuePair<string, string> x, KeyValuePair<string, string> y)
			{
				return StringComparer.CurrentCulture.Compare(x.Value, y.Value);
			}
		}

		/// <summary>
		/// Schema snapshot shared by all requests. Flag arrays are indexed by position in
		/// objectTypes, which is sorted case-insensitively, so every lookup must use a binary
		/// search with the same comparer.
		/// </summary>
		private class PropertyNameListBuilderCache
		{
			private readonly string[] objectTypes;

			private readonly Dictionary<string, PropertyForObjectType[]> properties;

			private readonly DateTime schemaLastModificationTime;

			private readonly List<string> anrAttributes;

			private readonly Dictionary<string, string[]> objectType2ExcludedProperties;

			public IList<string> ObjectTypes => objectTypes;

			public List<string> AnrAttributes => anrAttributes;

			/// <summary>
			/// Queries the nearest service's schema on every call and compares its modification
			/// time with the snapshot.
			/// </summary>
			public bool IsUpToDate
			{
				get
				{
					IAdmServiceSchema nearestServiceSchema = GetNearestServiceSchema();
					return nearestServiceSchema.LastModificationTime == schemaLastModificationTime;
				}
			}

			/// <summary>
			/// The exclusion map must exist before the property map is built, and objectTypes must
			/// be sorted before the flag arrays are created because they are indexed by it.
			/// </summary>
			public PropertyNameListBuilderCache()
			{
				IAdmServiceSchema nearestServiceSchema = GetNearestServiceSchema();
				objectType2ExcludedProperties = CreateObjectType2ExcludedPropertiesMap();
				Dictionary<string, IADsCollection> dictionary = CreateObjectType2PropertiesMap(nearestServiceSchema);
				objectTypes = new string[dictionary.Count];
				dictionary.Keys.CopyTo(objectTypes, 0);
				Array.Sort(objectTypes, StringComparer.OrdinalIgnoreCase);
				properties = CreateProperty2FlagsMap(nearestServiceSchema, dictionary);
				anrAttributes = CreateAnrAttributesList(nearestServiceSchema);
				schemaLastModificationTime = nearestServiceSchema.LastModificationTime;
			}

			/// <summary>
			/// In quick search, anr must be present. When the cached map lacks it, a
			/// case-insensitive copy with anr added is returned and the cached map is left
			/// unchanged. Otherwise the shared cached map itself is returned.
			/// </summary>
			public Dictionary<string, PropertyForObjectType[]> GetProperties(bool forQuickSearch)
			{
				if (!forQuickSearch || properties.ContainsKey("anr"))
				{
					return properties;
				}
				return new Dictionary<string, PropertyForObjectType[]>(properties, StringComparer.OrdinalIgnoreCase)
				{
					{
						"anr",
						CreateObjectTypeFlagsForAnr()
					}
				};
			}

			/// <summary>
			/// Returns false for an object type that is not cached or a property that is not
			/// configured.
			/// </summary>
			public bool CanObjectTypeContainProperty(string objectType, string propertyName)
			{
				int objectTypeIndex = Array.BinarySearch(objectTypes, objectType, StringComparer.OrdinalIgnoreCase);
				if (objectTypeIndex < 0)
				{
					return false;
				}
				if (!properties.TryGetValue(propertyName, out var propertyFlags))
				{
					return false;
				}
				return (propertyFlags[objectTypeIndex] & PropertyForObjectType.Contains) != 0;
			}

			/// <summary>
			/// Maps each object type named by the configured search items to its class attributes
			/// as OIDs, minus the excluded ones. A type that appears in several items is processed
			/// once. A type whose class lookup throws COMException is left out, so it never reaches
			/// objectTypes.
			/// </summary>
			private Dictionary<string, IADsCollection> CreateObjectType2PropertiesMap(IAdmServiceSchema schema)
			{
				Dictionary<string, IADsCollection> objectType2Properties = new Dictionary<string, IADsCollection>(StringComparer.OrdinalIgnoreCase);
				foreach (SearchForItemElement searchForItem in WebInterfaceSection.ReadOnlyInstance.SearchComponent.SearchForItems)
				{
					foreach (string objectType in searchForItem.ObjectTypes)
					{
						if (objectType2Properties.ContainsKey(objectType))
						{
							continue;
						}
						try
						{
							IAdmClass objectClassByName = AdsiSchemaHelper.GetObjectClassByName(schema, objectType);
							IADsCollection attributes = objectClassByName.FindAttributes((int)ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_RETURN_AS_OID);
							if (objectType2ExcludedProperties.TryGetValue(objectType, out var excludedProperties))
							{
								for (int i = 0; i < excludedProperties.Length; i++)
								{
									try
									{
										// Removing an OID the collection does not hold throws
										// COMException, which is ignored.
										attributes.Remove(excludedProperties[i]);
									}
									catch (COMException)
									{
									}
								}
							}
							objectType2Properties.Add(objectType, attributes);
						}
						catch (COMException)
						{
						}
					}
				}
				return objectType2Properties;
			}

			/// <summary>
			/// Only the computer class has an exclusion list; it is a fixed set of attribute OIDs
			/// removed from that class's offered properties.
			/// </summary>
			private static Dictionary<string, string[]> CreateObjectType2ExcludedPropertiesMap()
			{
				Dictionary<string, string[]> excludedPropertiesMap = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
				string[] computerExcludedProperties = new string[69]
				{
					"1.2.840.113556.1.4.652",
					"2.5.4.15",
					"2.16.840.1.113730.3.1.1",
					"2.5.4.7",
					"1.2.840.113556.1.4.16",
					"1.2.840.113556.1.2.146",
					"1.2.840.113556.1.4.25",
					"1.2.840.113556.1.2.131",
					"1.2.840.113556.1.2.141",
					"2.16.840.1.113730.3.1.2",
					"2.5.4.27",
					"1.2.840.113556.1.2.436",
					"1.2.840.113556.1.4.261",
					"0.9.2342.19200300.100.1.3",
					"1.2.840.113556.1.4.35",
					"1.2.840.113556.1.2.610",
					"1.2.840.113556.1.2.613",
					"2.5.4.23",
					"1.2.840.113556.1.4.646",
					"2.5.4.42",
					"2.5.4.44",
					"1.2.840.113556.1.2.617",
					"1.2.840.113556.1.4.44",
					"1.2.840.113556.1.4.45",
					"0.9.2342.19200300.100.1.20",
					"1.2.840.113556.1.2.277",
					"2.5.4.51",
					"1.2.840.113556.1.4.721",
					"1.2.840.113556.1.4.722",
					"2.5.4.43",
					"2.5.4.25",
					"1.3.6.1.4.1.250.1.57",
					"1.2.840.113556.1.4.52",
					"2.5.4.4",
					"1.2.840.113556.1.4.58",
					"1.2.840.113556.1.4.651",
					"1.2.840.113556.1.4.654",
					"0.9.2342.19200300.100.1.10",
					"1.2.840.113556.1.2.102",
					"2.16.840.1.113730.3.1.34",
					"0.9.2342.19200300.100.1.41",
					"1.2.840.113556.1.4.647",
					"2.5.4.19",
					"2.5.4.10",
					"2.5.4.11",
					"2.5.4.18",
					"0.9.2342.19200300.100.1.42",
					"1.2.840.113556.1.2.118",
					"1.2.840.113556.1.2.615",
					"2.5.4.16",
					"2.5.4.28",
					"2.16.840.1.113730.3.1.39",
					"1.2.840.113556.1.4.649",
					"1.2.840.113556.1.4.648",
					"0.9.2342.19200300.100.1.6",
					"0.9.2342.19200300.100.1.21",
					"2.5.4.8",
					"2.5.4.9",
					"1.2.840.113556.1.2.256",
					"2.5.4.20",
					"1.2.840.113556.1.2.18",
					"2.5.4.12",
					"1.2.840.113556.1.4.156",
					"0.9.2342.19200300.100.1.1",
					"1.2.840.113556.1.2.464",
					"1.2.840.113556.1.4.749",
					"1.2.840.113556.1.4.751",
					"1.2.840.113556.1.4.752",
					"2.5.4.17"
				};
				excludedPropertiesMap.Add("computer", computerExcludedProperties);
				return excludedPropertiesMap;
			}

			/// <summary>
			/// Keys are lowercased, and the map is case-insensitive, so configured names that
			/// differ only in case are added once. Required flags are OR-ed in after every Contains
			/// flag is set.
			/// </summary>
			private Dictionary<string, PropertyForObjectType[]> CreateProperty2FlagsMap(IAdmServiceSchema schema, Dictionary<string, IADsCollection> objectType2Properties)
			{
				Dictionary<string, PropertyForObjectType[]> propertyFlagsMap = new Dictionary<string, PropertyForObjectType[]>(WebInterfaceSection.ReadOnlyInstance.SearchComponent.SearchProperties.Count, StringComparer.OrdinalIgnoreCase);
				foreach (PropertyNameElement searchProperty in WebInterfaceSection.ReadOnlyInstance.SearchComponent.SearchProperties)
				{
					if (!propertyFlagsMap.ContainsKey(searchProperty.PropertyName))
					{
						PropertyForObjectType[] objectTypeFlags = CreateObjectTypeFlags(searchProperty.PropertyName, schema, objectType2Properties);
						propertyFlagsMap.Add(searchProperty.PropertyName.ToLowerInvariant(), objectTypeFlags);
					}
				}
				CreateRequiredPropertiesFlags(schema, propertyFlagsMap);
				return propertyFlagsMap;
			}

			/// <summary>
			/// Required attributes are matched by LDAP display name, while Contains is tested by
			/// OID. The class lookup has no catch because every cached type already resolved when
			/// the property map was built.
			/// </summary>
			private void CreateRequiredPropertiesFlags(IAdmServiceSchema schema, Dictionary<string, PropertyForObjectType[]> propertyFlagsMap)
			{
				for (int i = 0; i < objectTypes.Length; i++)
				{
					IAdmClass objectClassByName = AdsiSchemaHelper.GetObjectClassByName(schema, objectTypes[i]);
					IADsCollection requiredAttributes = objectClassByName.FindAttributes((int)ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_REQUIRED);
					foreach (IAdmProperty property in requiredAttributes)
					{
						string ldapDisplayName = property.LdapDisplayName;
						if (propertyFlagsMap.TryGetValue(ldapDisplayName, out var objectTypeFlags))
						{
							objectTypeFlags[i] |= PropertyForObjectType.Required;
						}
					}
				}
			}

			/// <summary>
			/// Collects every schema property whose search flags include InAnr; BuildSearchFilter
			/// passes this list to ToSearchFilter.
			/// </summary>
			private List<string> CreateAnrAttributesList(IAdmServiceSchema schema)
			{
				List<string> anrAttributes = new List<string>();
				IADsCollection properties = schema.Properties;
				foreach (IAdmProperty property in properties)
				{
					NtdsSearchFlags ntdsSearchFlags = (NtdsSearchFlags)property.SearchFlags;
					if ((ntdsSearchFlags & NtdsSearchFlags.InAnr) != 0)
					{
						anrAttributes.Add(property.LdapDisplayName);
					}
				}
				return anrAttributes;
			}

			/// <summary>
			/// anr gets Contains and Required for every type. A name the schema cannot resolve
			/// returns all-zero flags, so no type contains it and it is never offered.
			/// </summary>
			private PropertyForObjectType[] CreateObjectTypeFlags(string propertyName, IAdmServiceSchema schema, Dictionary<string, IADsCollection> objectType2Properties)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "anr"))
				{
					return CreateObjectTypeFlagsForAnr();
				}
				PropertyForObjectType[] objectTypeFlags = new PropertyForObjectType[objectTypes.Length];
				IAdmProperty propertyByName;
				try
				{
					propertyByName = AdsiSchemaHelper.GetPropertyByName(schema, propertyName);
				}
				catch (COMException)
				{
					return objectTypeFlags;
				}
				foreach (KeyValuePair<string, IADsCollection> objectType2Property in objectType2Properties)
				{
					try
					{
						// GetObject throws COMException when the class lacks the OID, which leaves
						// that type's flag at zero.
						objectType2Property.Value.GetObject(propertyByName.OID);
						int objectTypeIndex = Array.BinarySearch(objectTypes, objectType2Property.Key, StringComparer.OrdinalIgnoreCase);
						if (objectTypeIndex >= 0)
						{
							objectTypeFlags[objectTypeIndex] = PropertyForObjectType.Contains;
						}
					}
					catch (COMException)
					{
					}
				}
				return objectTypeFlags;
			}

			private PropertyForObjectType[] CreateObjectTypeFlagsForAnr()
			{
				PropertyForObjectType[] objectTypeFlags = new PropertyForObjectType[objectTypes.Length];
				for (int i = 0; i < objectTypeFlags.Length; i++)
				{
					objectTypeFlags[i] = PropertyForObjectType.Contains | PropertyForObjectType.Required;
				}
				return objectTypeFlags;
			}

			/// <summary>
			/// True only when every selected type requires the property. An unknown property or
			/// type gives false. An empty selection gives true for any known property, since the
			/// loop never runs.
			/// </summary>
			public bool IsPropertyRequiredForObjectTypes(string propertyName, string[] selectedObjectTypes)
			{
				if (!properties.TryGetValue(propertyName, out var objectTypeFlags))
				{
					return false;
				}
				foreach (string objectType in selectedObjectTypes)
				{
					int objectTypeIndex = Array.BinarySearch(objectTypes, objectType, StringComparer.OrdinalIgnoreCase);
					if (objectTypeIndex < 0)
					{
						return false;
					}
					if ((objectTypeFlags[objectTypeIndex] & PropertyForObjectType.Required) == 0)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Shape sent to the client script. ObjectTypes are lowercased in cache order. Properties
		/// maps each lowercased name to [containing type indexes, requiring type indexes, display
		/// name].
		/// </summary>
		private class PropertyNameListBuilderClientDescriptor
		{
			public readonly string[] ObjectTypes;

			public readonly Dictionary<string, object[]> Properties;

			public PropertyNameListBuilderClientDescriptor(PropertyNameListBuilderCache cache, bool forQuickSearch)
			{
				ObjectTypes = new string[cache.ObjectTypes.Count];
				for (int i = 0; i < cache.ObjectTypes.Count; i++)
				{
					ObjectTypes[i] = cache.ObjectTypes[i].ToLowerInvariant();
				}
				AttributeFriendlyNamesCache friendlyNamesCache = AttributeFriendlyNamesCache.GetInstance(CultureInfo.CurrentCulture);
				Dictionary<string, PropertyForObjectType[]> propertyFlagsMap = cache.GetProperties(forQuickSearch);
				Properties = new Dictionary<string, object[]>(propertyFlagsMap.Count);
				IAdmServiceSchema nearestServiceSchema = GetNearestServiceSchema();
				foreach (KeyValuePair<string, PropertyForObjectType[]> property in propertyFlagsMap)
				{
					List<int> containingTypeIndexes = new List<int>();
					// anr lists every type index as both containing and requiring, and uses the
					// generic Name label.
					if (StringComparer.OrdinalIgnoreCase.Equals(property.Key, "anr"))
					{
						for (int i = 0; i < cache.ObjectTypes.Count; i++)
						{
							containingTypeIndexes.Add(i);
						}
						Properties.Add(property.Key.ToLowerInvariant(), new object[3] { containingTypeIndexes, containingTypeIndexes, Strings.Name });
					}
					else
					{
						Dictionary<string, string> specificFriendlyNames = null;
						string propertyDisplayName = AdsiSchemaHelper.GetPropertyDisplayName(property.Key, null, nearestServiceSchema);
						List<int> requiringTypeIndexes = new List<int>();
						for (int j = 0; j < property.Value.Length; j++)
						{
							if ((property.Value[j] & PropertyForObjectType.Required) != 0)
							{
								requiringTypeIndexes.Add(j);
							}
							if ((property.Value[j] & PropertyForObjectType.Contains) != 0)
							{
								containingTypeIndexes.Add(j);
								// Type-specific names are keyed by the type index as a string,
								// with -1 holding the generic name. For example, a specific name
								// for type index 2 gives {"2": specific, "-1": generic}; when
								// there are none, a plain string is sent instead.
								if (friendlyNamesCache.HasFriendlyName(property.Key))
								{
									string specificFriendlyName = friendlyNamesCache.GetSpecificFriendlyName(property.Key, ObjectTypes[j]);
									if (specificFriendlyName != null)
									{
										if (specificFriendlyNames == null)
										{
											specificFriendlyNames = new Dictionary<string, string>();
										}
										specificFriendlyNames.Add(j.ToString(CultureInfo.InvariantCulture), specificFriendlyName);
									}
								}
							}
						}
						object displayName;
						if (specificFriendlyNames != null)
						{
							specificFriendlyNames.Add("-1", propertyDisplayName);
							displayName = specificFriendlyNames;
						}
						else
						{
							displayName = propertyDisplayName;
						}
						Properties.Add(property.Key.ToLowerInvariant(), new object[3] { containingTypeIndexes, requiringTypeIndexes, displayName });
					}
				}
			}
		}

		/// <summary>
		/// Static holder of the schema cache; Cache rebuilds it when the schema changes.
		/// </summary>
		private class PropertyNameListBuilder
		{
			private PropertyNameListBuilderCache cache;

			private PropertyNameListBuilderCache Cache
			{
				get
				{
					// The second check under the lock makes concurrent requests that find the
					// cache stale build it only once. Each IsUpToDate call queries the schema
					// again.
					if (cache == null || !cache.IsUpToDate)
					{
						lock (this)
						{
							if (cache == null || !cache.IsUpToDate)
							{
								cache = new PropertyNameListBuilderCache();
							}
						}
					}
					return cache;
				}
			}

			/// <summary>
			/// A property is offered only when every group has at least one type containing it. If
			/// all containing types give the same display name, that name is used; otherwise the
			/// generic one is. For example, with groups [[user],[group,contact]], a property held
			/// by user and contact is offered, but a property held only by group and contact is
			/// not.
			/// </summary>
			public List<KeyValuePair<string, string>> BuildPropertiesForTypes(IList<string[]> objectTypesGrouped, bool forQuickSearch)
			{
				PropertyNameListBuilderCache cache = Cache;
				List<KeyValuePair<string, string>> propertyNames = new List<KeyValuePair<string, string>>();
				IAdmServiceSchema nearestServiceSchema = GetNearestServiceSchema();
				foreach (KeyValuePair<string, PropertyForObjectType[]> property in cache.GetProperties(forQuickSearch))
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(property.Key, "anr"))
					{
						propertyNames.Add(new KeyValuePair<string, string>(property.Key, Strings.Name));
						continue;
					}
					bool containedInAllGroups = true;
					bool displayNamesDiffer = false;
					string displayName = null;
					foreach (string[] objectTypeGroup in objectTypesGrouped)
					{
						bool groupContainsProperty = false;
						foreach (string objectType in objectTypeGroup)
						{
							if (cache.CanObjectTypeContainProperty(objectType, property.Key))
							{
								groupContainsProperty = true;
								string propertyDisplayName = AdsiSchemaHelper.GetPropertyDisplayName(property.Key, objectType, nearestServiceSchema);
								if (displayName == null)
								{
									displayName = propertyDisplayName;
								}
								else if (!StringComparer.Ordinal.Equals(displayName, propertyDisplayName))
								{
									displayNamesDiffer = true;
								}
							}
						}
						if (!groupContainsProperty)
						{
							containedInAllGroups = false;
							break;
						}
					}
					if (containedInAllGroups)
					{
						if (displayNamesDiffer)
						{
							displayName = AdsiSchemaHelper.GetPropertyDisplayName(property.Key, null, nearestServiceSchema);
						}
						propertyNames.Add(new KeyValuePair<string, string>(property.Key, displayName));
					}
				}
				return propertyNames;
			}

			/// <summary>
			/// Always builds from the current cache, so the client sees the same property data the
			/// server used.
			/// </summary>
			public PropertyNameListBuilderClientDescriptor BuildPropertiesForClientSide(bool forQuickSearch)
			{
				return new PropertyNameListBuilderClientDescriptor(Cache, forQuickSearch);
			}

			/// <summary>
			/// Names of every property that can be offered, including anr when in quick search.
			/// </summary>
			public IList<string> GetAllProperties(bool forQuickSearch)
			{
				PropertyNameListBuilderCache cache = Cache;
				Dictionary<string, PropertyForObjectType[]> properties = cache.GetProperties(forQuickSearch);
				return new List<string>(properties.Keys);
			}

			public List<string> GetAnrAttributes()
			{
				return Cache.AnrAttributes;
			}

			public bool IsPropertyRequiredForObjectTypes(string propertyName, string[] objectTypes)
			{
				return Cache.IsPropertyRequiredForObjectTypes(propertyName, objectTypes);
			}
		}

		/// <summary>
		/// Static, so the cache and its lock are shared by every request and every instance.
		/// </summary>
		private static readonly PropertyNameListBuilder propertyNameListBuilder = new PropertyNameListBuilder();

		/// <summary>
		/// Reads and writes the JSON in the query string and in client state.
		/// </summary>
		private static readonly JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

		protected HtmlGenericControl HideOptionsPnl;

		protected HyperLink HideOptionsLink;

		protected HtmlGenericControl ShowOptionsPnl;

		protected HyperLink ShowOptionsLink;

		protected HtmlGenericControl SearchInPnl;

		protected Image AddValueSampleImg;

		protected Image RemoveValueSampleImg;

		protected DirectorySearchBaseObjectEditor BOEditor;

		protected HtmlGenericControl SearchFormContentPanel;

		protected Panel CriteriasPanel;

		protected HyperLink AddCriteriaLink;

		protected HtmlGenericControl SearchFormFooterPanel;

		protected Button SearchButton;

		protected ObjectTypeCheckBoxesPanel CBPanel;

		protected RequiredValidator CBPanelRValidator;

		protected ValidatorCalloutExtender CBPanelRValidatorEx;

		protected HtmlGenericControl SeparatorPanel;

		protected DirectoryGridView Gr;

		/// <summary>
		/// Editors get the domain of the base container when its path is a DN. Any other path type,
		/// an unparseable path or no path gives a null domain.
		/// </summary>
		private ValueSearchContext ValueSearchContext
		{
			get
			{
				string[] selectedObjectTypes = CBPanel.GetSelectedObjectTypes();
				if (!string.IsNullOrEmpty(BOEditor.SelectedObjectPath))
				{
					try
					{
						AdsPath adsPath = new AdsPath(BOEditor.SelectedObjectPath);
						if (adsPath.PathType != AdsPathType.DN)
						{
							return new ValueSearchContext(null, selectedObjectTypes);
						}
						return new ValueSearchContext(AdsiHelper.GetObjectDomain(adsPath), selectedObjectTypes);
					}
					catch (FormatException)
					{
					}
				}
				return new ValueSearchContext(null, selectedObjectTypes);
			}
		}

		/// <summary>
		/// Any non-empty quickSearch parameter in the query string switches the control into quick
		/// search mode.
		/// </summary>
		private bool IsQuickSearch => !string.IsNullOrEmpty(Request.QueryString.Get("quickSearch"));

		public string QueryStringControlKey => null;

		public SimpleSearchControl()
		{
			// Turned on so that LoadClientState receives the posted list of row indexes.
			EnabledClientState = true;
		}

		/// <summary>
		/// Runs on first load or on asynchronous navigation and rebuilds the rows from state. Saved
		/// criteria take priority, then quick search, and otherwise one blank row is created.
		/// </summary>
		public void LoadQueryStringState(NameValueCollection state, bool forAsyncNavigating)
		{
			if (state == null)
			{
				throw new ArgumentNullException("state");
			}
			if (!base.IsPostBack || forAsyncNavigating)
			{
				CriteriasPanel.Controls.Clear();
				// A path parameter sets the base container; asynchronous navigation without one
				// resets it to the root.
				AdsPath adsPathParameter = QueryStringUtils.GetAdsPathParameter(state, HttpContextImpl.GetCurrent(Context));
				if (adsPathParameter != null)
				{
					BOEditor.SelectedObjectPath = adsPathParameter.ToString();
				}
				else if (forAsyncNavigating)
				{
					BOEditor.SelectedObjectPath = DirectoryObjectSearcher.RootAdsPath.ToString();
				}
				if (forAsyncNavigating)
				{
					// Object types are restored only during asynchronous navigation, and are then
					// saved to the cookie.
					string objectTypes = state["objectTypes"];
					if (objectTypes != null)
					{
						CBPanel.Value = objectTypes;
						CBPanel.SaveSelectedCheckBoxesInCookie();
					}
				}
				string searchCriterias = state["searchCriterias"];
				if (searchCriterias != null)
				{
					bool isMalformed = false;
					try
					{
						// Each element is one row's SerializedValue, applied to rows CPanel0,
						// CPanel1 and so on in order.
						ArrayList serializedCriterias = jsSerializer.Deserialize<ArrayList>(searchCriterias);
						for (int i = 0; i < serializedCriterias.Count; i++)
						{
							CriteriaPanel criteriaPanel = CreateAndAddCriteriaPanel(i);
							criteriaPanel.SerializedValue = serializedCriterias[i];
						}
					}
					catch (InvalidOperationException)
					{
						isMalformed = true;
					}
					catch (ArgumentException)
					{
						isMalformed = true;
					}
					// Malformed criteria in the address fall back to a single empty criterion with
					// no search run. Panels already added before the failure are discarded.
					if (isMalformed)
					{
						CriteriasPanel.Controls.Clear();
						CreateAndAddCriteriaPanel(0);
						return;
					}
					SetSearchGridVisibility(visible: true);
					InitSearchGrid();
				}
				else if (IsQuickSearch)
				{
					// Quick search defaults to StartWith. A leading asterisk switches to Contains
					// and trims asterisks from both ends; for example, *smith becomes smith with
					// Contains. Text is read from the request itself, and the base is reset to the
					// root.
					SearchCondition condition = SearchCondition.StartWith;
					string searchText = Request.QueryString["quickSearch"].Trim();
					if (searchText.IndexOf('*') == 0)
					{
						searchText = searchText.Trim('*');
						condition = SearchCondition.Contains;
					}
					SearchCriteriaInfo quickSearchCriteria = new SearchCriteriaInfo("anr", condition, new object[1] { searchText });
					CriteriaPanel quickSearchCriteriaPanel = CreateAndAddCriteriaPanel(0);
					quickSearchCriteriaPanel.Value = quickSearchCriteria;
					BOEditor.SelectedObjectPath = DirectoryObjectSearcher.RootAdsPath.ToString();
					SetSearchGridVisibility(visible: true);
					InitSearchGrid();
				}
				else
				{
					// With nothing to restore, one blank row is shown; during asynchronous
					// navigation the grid's filter and base are also cleared.
					CreateAndAddCriteriaPanel(0);
					if (forAsyncNavigating)
					{
						Gr.SearchFilter = null;
						Gr.BaseObjectPath = null;
						Gr.Update();
					}
				}
			}
		}

		/// <summary>
		/// Writes path, the searchCriterias JSON array with one three-element array per row, and,
		/// only for asynchronous navigation, the selected object types. LoadQueryStringState reads
		/// back the same keys.
		/// </summary>
		public void SaveQueryStringState(NameValueCollection state, bool forAsyncNavigating)
		{
			if (state == null)
			{
				throw new ArgumentNullException("state");
			}
			state.Add("path", BOEditor.SelectedObjectPath);
			List<CriteriaPanel> criteriaPanels = GetCriteriaPanels();
			List<object> serializedCriterias = new List<object>(criteriaPanels.Count);
			foreach (CriteriaPanel criteriaPanel in criteriaPanels)
			{
				serializedCriterias.Add(criteriaPanel.SerializedValue);
			}
			state.Add("searchCriterias", jsSerializer.Serialize(serializedCriterias));
			if (forAsyncNavigating)
			{
				state.Add("objectTypes", CBPanel.Value);
			}
		}

		/// <summary>
		/// On first load of a simple search, the object type checkboxes are restored from the
		/// cookie; quick search never reads it.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (IsQuickSearch)
			{
				CBPanel.SearchType = UserControls.SearchType.Quick;
			}
			else
			{
				CBPanel.SearchType = UserControls.SearchType.Simple;
				if (!base.IsPostBack)
				{
					CBPanel.LoadSelectedCheckBoxesFromCookie();
				}
			}
			SearchButton.Click += SearchButton_Click;
			ValueProcessorFactory current = ValueProcessorFactory.GetCurrent(base.Page, throwIfNotExist: true);
			current.EnableClientSide = true;
			// Resolves value processors for every offered property before any row asks for one;
			// each row's lookup passes throwIfNotExist.
			current.EnsureAllPropertiesResolved(propertyNameListBuilder.GetAllProperties(IsQuickSearch));
			base.Page.RegisterRequiresControlState(this);
			((PageBase)base.Page).RegisterRequiresQueryStringState(this);
		}

		/// <summary>
		/// Passes the URLs and sizes of the sample icons so the client can create value rows that
		/// match the ones built on the server, along with the search button's postback reference
		/// and the property descriptor.
		/// </summary>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}
			base.BuildScriptDescriptor(descriptor);
			descriptor.AddProperty("addValueIconUrl", ResolveUrl(AddValueSampleImg.ImageUrl));
			descriptor.AddProperty("addValueIconWidth", AddValueSampleImg.Width.Value);
			descriptor.AddProperty("addValueIconHeight", AddValueSampleImg.Height.Value);
			descriptor.AddProperty("removeValueIconUrl", ResolveUrl(RemoveValueSampleImg.ImageUrl));
			descriptor.AddProperty("removeValueIconWidth", RemoveValueSampleImg.Width.Value);
			descriptor.AddProperty("removeValueIconHeight", RemoveValueSampleImg.Height.Value);
			descriptor.AddProperty("validationGroup", SearchButton.ValidationGroup);
			descriptor.AddProperty("searchButtonClickReference", base.Page.ClientScript.GetPostBackEventReference(SearchButton, null));
			descriptor.AddProperty("propertyNameListBuilderDescriptor", propertyNameListBuilder.BuildPropertiesForClientSide(IsQuickSearch));
			descriptor.AddComponentProperty("objectTypeCheckBoxesPanel", CBPanel.ClientID);
			descriptor.AddComponentProperty("gridView", Gr.ClientID);
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();
			RemoveValueSampleImg.ToolTip = Strings.Remove;
			SearchButton.Text = Strings.Search;
		}

		/// <summary>
		/// A JSON array such as [0,3] recreates rows CPanel0 and CPanel3. Empty or unreadable state
		/// gives one row, CPanel0.
		/// </summary>
		protected override void LoadClientState(string source)
		{
			if (string.IsNullOrEmpty(source))
			{
				CreateAndAddCriteriaPanel(0);
				return;
			}
			try
			{
				int[] criteriaPanelIndexes = jsSerializer.Deserialize<int[]>(source);
				for (int i = 0; i < criteriaPanelIndexes.Length; i++)
				{
					CreateAndAddCriteriaPanel(criteriaPanelIndexes[i]);
				}
			}
			catch (ArgumentException)
			{
				CreateAndAddCriteriaPanel(0);
			}
		}

		/// <summary>
		/// Returns null and sets a grid message when no type is selected. With types user and group
		/// and one criterion F, the result is (|(&amp;C(user)F)(&amp;C(group)F)), where C is the
		/// objectCategory term. One type with no criteria gives just C(type). Rows whose filter is
		/// null are skipped.
		/// </summary>
		private string BuildSearchFilter()
		{
			ICollection<string> selectedObjectTypes = CBPanel.GetSelectedObjectTypes();
			if (selectedObjectTypes.Count == 0)
			{
				Gr.NotInitializedMessage = Strings.SpecifySearchObjectTypes;
				return null;
			}
			ICollection<CriteriaPanel> criteriaPanels = GetCriteriaPanels();
			List<string> criteriaFilters = new List<string>(criteriaPanels.Count);
			foreach (CriteriaPanel criteriaPanel in criteriaPanels)
			{
				string criteriaFilter = criteriaPanel.Value.ToSearchFilter(propertyNameListBuilder.GetAnrAttributes());
				if (criteriaFilter != null)
				{
					criteriaFilters.Add(criteriaFilter);
				}
			}
			StringBuilder filter = new StringBuilder();
			if (selectedObjectTypes.Count > 1)
			{
				filter.Append("(|");
			}
			foreach (string objectType in selectedObjectTypes)
			{
				if (criteriaFilters.Count > 0)
				{
					filter.Append("(&");
				}
				filter.Append(FilterBuilder.Create("objectCategory", objectType));
				foreach (string criteriaFilter in criteriaFilters)
				{
					filter.Append(criteriaFilter);
				}
				if (criteriaFilters.Count > 0)
				{
					filter.Append(")");
				}
			}
			if (selectedObjectTypes.Count > 1)
			{
				filter.Append(")");
			}
			return filter.ToString();
		}

		private CriteriaPanel CreateAndAddCriteriaPanel(int index)
		{
			CriteriaPanel criteriaPanel = new CriteriaPanel(this);
			// Row IDs must match between requests so that posted row values map back to the same
			// row.
			criteriaPanel.ID = "CPanel" + index.ToString(CultureInfo.InvariantCulture);
			CriteriasPanel.Controls.Add(criteriaPanel);
			return criteriaPanel;
		}

		private List<CriteriaPanel> GetCriteriaPanels()
		{
			List<CriteriaPanel> criteriaPanels = new List<CriteriaPanel>();
			// Only CriteriaPanel children count; any other control in the container is ignored.
			foreach (Control control in CriteriasPanel.Controls)
			{
				if (control is CriteriaPanel criteriaPanel)
				{
					criteriaPanels.Add(criteriaPanel);
				}
			}
			return criteriaPanels;
		}

		/// <summary>
		/// Showing results shows the separator and the show-options panel, and hides the form
		/// content, footer, search-in and hide-options panels; false reverses each.
		/// </summary>
		private void SetSearchGridVisibility(bool visible)
		{
			SeparatorPanel.Style[HtmlTextWriterStyle.Display] = (visible ? "" : "none");
			HideOptionsPnl.Style[HtmlTextWriterStyle.Display] = (visible ? "none" : "");
			ShowOptionsPnl.Style[HtmlTextWriterStyle.Display] = (visible ? "" : "none");
			SearchInPnl.Style[HtmlTextWriterStyle.Display] = (visible ? "none" : "");
			SearchFormContentPanel.Style[HtmlTextWriterStyle.Display] = (visible ? "none" : "");
			SearchFormFooterPanel.Style[HtmlTextWriterStyle.Display] = (visible ? "none" : "");
		}

		private void InitSearchGrid()
		{
			string baseObjectPath = BOEditor.SelectedObjectPath;
			// A base equal to the root path is passed as null.
			if (StringComparer.OrdinalIgnoreCase.Equals(DirectoryObjectSearcher.RootAdsPath.ToString(), baseObjectPath))
			{
				baseObjectPath = null;
			}
			Gr.BaseObjectPath = baseObjectPath;
			Gr.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			Gr.SearchFilter = BuildSearchFilter();
			Gr.Update();
		}

		/// <summary>
		/// Does nothing when validation fails. The grid is reset before the new filter is set.
		/// Saving the cookie and adding a history point record the search so it can be restored
		/// later.
		/// </summary>
		private void SearchButton_Click(object sender, EventArgs e)
		{
			if (!base.Page.IsValid)
			{
				return;
			}
			SetSearchGridVisibility(visible: true);
			Gr.Reset();
			InitSearchGrid();
			CBPanel.SaveSelectedCheckBoxesInCookie();
			((PageBase)base.Page).AddHistoryPoint();
		}

		/// <summary>
		/// Schema of the nearest service for the current HTTP context, used by the cache and for
		/// display names.
		/// </summary>
		private static IAdmServiceSchema GetNearestServiceSchema()
		{
			IHttpContext current = HttpContextImpl.GetCurrent(HttpContext.Current);
			return AdaxesServiceFactory.Instance.GetNearestService(current).Schema;
		}

		/// <summary>
		/// Called by BuildConditionListItems to decide whether IsEmpty and IsNotEmpty are offered.
		/// </summary>
		public bool IsPropertyRequired(string propertyName)
		{
			string[] selectedObjectTypes = CBPanel.GetSelectedObjectTypes();
			return propertyNameListBuilder.IsPropertyRequiredForObjectTypes(propertyName, selectedObjectTypes);
		}
	}
}
