/*
 * Holds the editable state of a home-page action that creates a directory object. That state is
 * the object type, whether a custom form view is used, the predefined field values, and nested
 * settings for the form view and for parent-container selection. Attaching an element through
 * ConfigurationObject also hands its sub-elements to the two nested settings. Load then copies the
 * element's values into the fields, edits go through the properties, and Save writes them back.
 * IsModified compares the fields with the attached element, and CopyTo copies the edited state
 * into another instance without sharing its dictionary.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceCreateObjectHomeActionSettings : WebInterfaceHomeActionSettings
	{
		/// <summary>
		/// Attached element; it stays null until ConfigurationObject is set or Save creates one.
		/// </summary>
		private CreateObjectHomeActionElement createObjectActionElement;
		private string objectType;
		private bool useCustomFormView;
		private WebInterfaceObjectFormViewSettings customFormView;
		private Dictionary<string, string> predefinedFields;
		private WebInterfaceContainerSelectionSettings parentContainerSelectionSettings;

		public WebInterfaceCreateObjectHomeActionSettings( string configurationType )
			: base( configurationType )
		{
			parentContainerSelectionSettings = new WebInterfaceContainerSelectionSettings( configurationType );
			customFormView = new WebInterfaceObjectFormViewSettings( configurationType );
			predefinedFields = new Dictionary<string, string>();
		}

		public override object ConfigurationObject
		{
			get
			{
				return createObjectActionElement;
			}
			set
			{
				createObjectActionElement = value as CreateObjectHomeActionElement;
				if( createObjectActionElement == null )
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException( typeof( CreateObjectHomeActionElement ) );
				}

				// The nested settings must point at this element's sub-elements before Load or
				// Save, so that they read and write the same element tree.
				customFormView.ConfigurationObject = createObjectActionElement.CustomFormView;
				parentContainerSelectionSettings.ConfigurationObject
					= createObjectActionElement.ParentContainerSelectionInfo;
				base.ConfigurationObject = value;
			}
		}

		public override object DefaultConfigurationObject
		{
			set
			{
				CreateObjectHomeActionElement obj = value as CreateObjectHomeActionElement;
				if( obj == null )
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
						typeof( CreateObjectHomeActionElement ) );
				}

				customFormView.DefaultConfigurationObject = obj.CustomFormView;
				parentContainerSelectionSettings.DefaultConfigurationObject = obj.ParentContainerSelectionInfo;
				base.DefaultConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			// With no element attached there is nothing to compare against, so the state counts as
			// changed and Save will create one.
			if( createObjectActionElement == null )
			{
				return true;
			}

			// The object type is compared ignoring case, so "User" against "user" is not a change;
			// field values are compared exactly by PredefinedFieldsEqual.
			if( !StringComparer.OrdinalIgnoreCase.Equals( objectType, createObjectActionElement.ObjectType )
				|| useCustomFormView != createObjectActionElement.UseCustomFormView
				|| CustomFormView.IsModified()
				|| ParentContainerSelectionInfoSettings.IsModified()
				|| !PredefinedFieldsEqual() )
			{
				return true;
			}

			return base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( createObjectActionElement );

			objectType = createObjectActionElement.ObjectType;
			predefinedFields.Clear();
			// A repeated key in DefaultValues is not an error: the later entry overwrites the
			// earlier one.
			foreach( KeyValueConfigurationElement de in createObjectActionElement.DefaultValues )
			{
				predefinedFields[de.Key] = de.Value;
			}
			useCustomFormView = createObjectActionElement.UseCustomFormView;
			customFormView.Load();
			parentContainerSelectionSettings.Load();

			base.Load();
		}

		public override void Save()
		{
			// Creates a fresh element and wires the nested settings to its sub-elements first, so
			// their Save calls below write into it.
			if( createObjectActionElement == null )
			{
				createObjectActionElement = new CreateObjectHomeActionElement();
				customFormView.ConfigurationObject = createObjectActionElement.CustomFormView;
				parentContainerSelectionSettings.ConfigurationObject
					= createObjectActionElement.ParentContainerSelectionInfo;
				base.ConfigurationObject = createObjectActionElement;
			}

			createObjectActionElement.ObjectType = objectType;
			// DefaultValues is rebuilt from scratch so that keys removed from PredefinedFields
			// disappear from the element.
			createObjectActionElement.DefaultValues.Clear();
			foreach( KeyValuePair<string, string> defaultValue in predefinedFields )
			{
				createObjectActionElement.DefaultValues.Add(
					new KeyValueConfigurationElement( defaultValue.Key, defaultValue.Value ) );
			}
			createObjectActionElement.UseCustomFormView = useCustomFormView;
			customFormView.Save();
			parentContainerSelectionSettings.Save();

			base.Save();
		}

		public override void CopyTo( object copy )
		{
			WebInterfaceCreateObjectHomeActionSettings copyTarget = copy as WebInterfaceCreateObjectHomeActionSettings;
			if( copyTarget == null )
			{
				return;
			}

			copyTarget.objectType = objectType;
			// Entries are copied one by one into the target's own dictionary, so later edits on
			// either object don't affect the other.
			copyTarget.predefinedFields.Clear();
			foreach( KeyValuePair<string, string> defaultValue in predefinedFields )
			{
				copyTarget.predefinedFields[defaultValue.Key] = defaultValue.Value;
			}
			copyTarget.useCustomFormView = useCustomFormView;
			customFormView.CopyTo( copyTarget.customFormView );
			parentContainerSelectionSettings.CopyTo( copyTarget.parentContainerSelectionSettings );

			base.CopyTo( copy );
		}

		public string ObjectType
		{
			get
			{
				return objectType;
			}
			set
			{
				objectType = value;
			}
		}

		public bool UseCustomFormView
		{
			get
			{
				return useCustomFormView;
			}
			set
			{
				useCustomFormView = value;
			}
		}

		public WebInterfaceObjectFormViewSettings CustomFormView
		{
			get
			{
				return customFormView;
			}
		}

		public WebInterfaceContainerSelectionSettings ParentContainerSelectionInfoSettings
		{
			get
			{
				return parentContainerSelectionSettings;
			}
		}

		public IDictionary<string, string> PredefinedFields
		{
			get
			{
				return predefinedFields;
			}
		}

		/// <summary>
		/// Counts are checked first; then each element entry must exist under the same key with an
		/// ordinally equal value. For example, element {a=1, b=2} against dictionary {a=1, b=3}
		/// returns false at b.
		/// </summary>
		private bool PredefinedFieldsEqual()
		{
			if( predefinedFields.Count != createObjectActionElement.DefaultValues.Count )
			{
				return false;
			}

			string value;
			foreach( KeyValueConfigurationElement defaultValue in createObjectActionElement.DefaultValues )
			{
				if( !predefinedFields.TryGetValue( defaultValue.Key, out value )
					|| !StringComparer.Ordinal.Equals( defaultValue.Value, value ) )
				{
					return false;
				}
			}
			return true;
		}
	}
}
