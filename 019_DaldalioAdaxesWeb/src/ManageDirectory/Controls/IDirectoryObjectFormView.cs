using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a directory object view that can be embedded into pages
	/// that should allow a directory object creation and editing.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDirectoryObjectFormView : ITargetDirectoryObjectView
	{
		/// <summary>
		/// Occurs when a user switches editing modes.
		/// </summary>
		event EventHandler<DirectoryObjectFormViewSaveEventArgs> Save;

		/// <summary>
		/// Occurs when the logic says that the view is cancelled.
		/// </summary>
		event EventHandler Cancelled;

		/// <summary>
		/// Gets or sets URL to which a user will be redirected when the formview is cancelled.
		/// Use if the object was created.
		/// </summary>
		string CancelUrl { get; set; }
		
		/// <summary>
		/// Initial modifications. Use only when control was created by home page action and
		/// user was redirected to object's formview control
		/// </summary>
		IDictionary<string, object> InitialModifications { get; }

		/// <summary>
		/// Gets the current target objects collection.
		/// </summary>
		ReadOnlyCollection<Common.DirectoryObjectInfo> TargetObjects { get; }

		/// <summary>
		/// Gets a value indicating whether the control generates values for the properties
		/// after loading of the object.
		/// </summary>
		bool GenerateValuesOnLoad { get; }

		/// <summary>
		/// Gets or sets a value indicating whether the control generates values for the properties
		/// on the server or not after loading of the object.
		/// </summary>
		bool GenerateValuesOnServerSide { get; set; }

		/// <summary>
		/// Gets a save button embedded into the control.
		/// </summary>
		IButton SaveButton { get; }

		/// <summary>
		/// Gets the collection of sections which are always visible
		/// on the form.
		/// </summary>
		[Category("Container")]
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		[DefaultValue(null)]
		IDirectoryObjectSectionCollection AlwaysVisibleSections { get; }

		/// <summary>
		/// Gets the collection of sections which are hidden
		/// on the form by default and can be shown or hidden with
		/// HideUnusedSectionsRollupButton.
		/// </summary>
		[Category("Container")]
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		[DefaultValue(null)]
		IDirectoryObjectSectionCollection HiddenByDefaultSections { get; }

		/// <summary>
		/// Gets or sets the text of the button to hide empty properties.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("Hide empty properties")]
		string CollapsedText { get; set; }

		/// <summary>
		/// Gets or sets the text of the button to show empty properties.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("Show empty properties")]
		string ExpandedText { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the access control checks are skipped.
		/// </summary>
		bool SkipAccessControlChecks { get; set; }

		/// <summary>
		/// Gets a set of property names that should be ignored when generating property
		/// pattern values during the save.
		/// </summary>
		HashSet<string> IgnoreValueGenerationProperties { get; }

		/// <summary>
		/// Gets dictionary which maps property name to special property definition/schema info.
		/// Use this when you want to use custom propety schema or when you want to display properties
		/// that hidden in Adaxes UI.
		/// </summary>
		IDictionary<string, PropertySchemaInfo> CustomPropertyDefinitions { get; }

		/// <summary>
		/// Reloads all objects' data and rebinds to the form view.
		/// </summary>
		void ReloadData();

		/// <summary>
		/// Configures the control using a custom configuration element instance.
		/// </summary>
		void Configure(DirectoryObjectFormViewElement configurationElement);

		/// <summary>
		/// Gets a collection of modifications that have been made by a user in the
		/// object form view.
		/// </summary>
		/// <returns>A dictionary that maps attribute names to the corresponding modification info.</returns>
		IDictionary<string, PropertyModification> GetModifications();
	}
}
