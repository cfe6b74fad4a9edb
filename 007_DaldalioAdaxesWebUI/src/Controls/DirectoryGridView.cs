using System;
using System.ComponentModel;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Core;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Server control that represents a grid of Active Directory objects.
	/// </summary>
	[AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/DirectoryGridViewControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.DirectoryGridViewControl")]
	public class DirectoryGridView : ScriptGridView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryGridView"/>.
		/// </summary>
		public DirectoryGridView() : base()
		{
			// Items are identified by path or object GUID rather than the base converter's hash
			// code, so an item keeps the same identifier when it is rebuilt on another request.
			DataItemIdentityConverter = new DirectoryObjectInfoIdentityConverter();
		}

		private GridFavoriteInfo favoriteInfo;

		/// <summary>
		/// Gets or sets a value indicating whether to automatically
		/// generate command column fields for favorite triggers.
		/// </summary>
		[DefaultValue(false)]
		public bool AutoGenerateFavoriteTriggers
		{
			get
			{
				return ViewStateAccessor.GetValue<bool>("AutoGenerateFavoriteTriggers", false);
			}
			set
			{
				// Rebinding is requested only on a real change, so assigning the current value
				// does not force another data-binding pass.
				if (AutoGenerateFavoriteTriggers != value)
				{
					ViewStateAccessor.SetValue<bool>("AutoGenerateFavoriteTriggers", value);

					// Before initialization the view-state value alone is enough, because the
					// first binding will read it.
					if (Initialized)
					{
						RequiresDataBinding = true;
					}
				}
			}
		}

		/// <summary>
		/// Gets the information about the favorite icon and its server path.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridFavoriteInfo FavoriteInfo
		{
			get
			{
				// Created on first access so that inner-property markup can fill it in before any
				// cell reads the icon size or service settings.
				if (favoriteInfo == null)
				{
					favoriteInfo = new GridFavoriteInfo();
				}
				return favoriteInfo;
			}
		}

		/// <summary>
		/// Gets or sets the list of property names to be serialized to client side.
		/// </summary>
		[TypeConverter(typeof(StringArrayConverter))]
		public string[] PropertyNamesSerializedToClientSide
		{
			get
			{
				return ViewStateAccessor.GetArrayValue<string>("PropertyNamesSerializedToClientSide");
			}
			set
			{
				// Ordinal comparison means names differing only in case count as a change and
				// trigger rebinding.
				CollectionEqualityComparer<string> stringArrayComparer = new CollectionEqualityComparer<string>(StringComparer.Ordinal);
				if (!stringArrayComparer.AreEquivalent(PropertyNamesSerializedToClientSide, value))
				{
					ViewStateAccessor.SetArrayValue<string>("PropertyNamesSerializedToClientSide", value);
					// The cached serializer captured the previous property list, so it is dropped
					// to make the default one be built again with the new names.
					DataItemSerializer = null;
					RequiresDataBinding = true;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether to automatically generate
		/// columns with command buttons.
		/// </summary>
		protected override bool GenerateCommandColumn
		{
			get
			{
				// A command column is also produced when only favorite triggers are wanted, even
				// if the base grid would not generate one.
				return base.GenerateCommandColumn || AutoGenerateFavoriteTriggers;
			}
		}

		/// <summary>
		/// Creates the grid command column.
		/// </summary>
		/// <returns>Grid command column.</returns>
		internal override GridCommandColumn CreateCommandColumn()
		{
			return new DirectoryGridCommandColumn();
		}

		/// <summary>
		/// Handles initialization (Init) event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Set after the base Init so that rows are keyed by the object's path, whatever the
			// markup specified.
			DataKeyNames = new string[] { "Path" };
		}

		/// <summary>
		/// Creates default data item serializer.
		/// </summary>
		/// <returns>Default data item serializer.</returns>
		protected override System.Web.Script.Serialization.JavaScriptSerializer CreateDefaultDataItemSerializer()
		{
			System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
			// Items of type DirectoryObjectInfo are written as name, parent, path, type, disabled
			// flag and only the properties listed in PropertyNamesSerializedToClientSide.
			serializer.RegisterConverters(new System.Web.Script.Serialization.JavaScriptConverter[]
			{
				new DirectoryObjectInfoConverter(PropertyNamesSerializedToClientSide)
			});
			return serializer;
		}

		/// <summary>
		/// Implements command column for grid rows.
		/// </summary>
		private class DirectoryGridCommandColumn : GridCommandColumn
		{
			/// <summary>
			/// See <see cref="DataControlField.CreateField"/> for details.
			/// </summary>
			/// <returns>A new instance of the data control field created from the user interface (UI) type.</returns>
			protected override DataControlField CreateField()
			{
				// Must return this subclass, otherwise field cloning would produce a plain command
				// column without favorite triggers.
				return new DirectoryGridCommandColumn();
			}

			/// <summary>
			/// Populates the specified table cell with controls from the
			/// <see cref="DirectoryGridView.DirectoryGridCommandColumn"/>.
			/// </summary>
			/// <param name="cell">The container of the controls from the <see cref="DirectoryGridView.DirectoryGridCommandColumn"/>.</param>
			/// <param name="cellType">One of the <see cref="DataControlCellType"/> values.</param>
			/// <param name="rowState">One of the <see cref="DataControlRowState"/> values.</param>
			/// <param name="rowIndex">The index of the row.</param>
			public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
			{
				if (cell == null)
				{
					throw new ArgumentNullException("cell");
				}

				base.InitializeCell(cell, cellType, rowState, rowIndex);

				if (cellType == DataControlCellType.DataCell)
				{
					// The cast holds because this column is only created by
					// DirectoryGridView.CreateCommandColumn.
					DirectoryGridView parent = (DirectoryGridView) ParentGrid;

					if (!parent.AutoGenerateFavoriteTriggers)
						return;

					// Create IMG
					Image image = new Image();
					// The extender below finds the image through this ID, so the two must stay the
					// same within the row.
					image.ID = "FImg";
					image.Width = parent.FavoriteInfo.IconWidth;
					image.Height = parent.FavoriteInfo.IconHeight;
					// A single space keeps an alt attribute present without showing any text.
					image.AlternateText = " ";
					image.Style[System.Web.UI.HtmlTextWriterStyle.Cursor] = "pointer";
					image.DataBinding += FavoriteImage_DataBinding;
					cell.Controls.Add(image);

					// Create extender
					FavoriteTriggerExtender extender = new FavoriteTriggerExtender();
					extender.TargetControlID = image.ID;
					extender.ServicePath = parent.FavoriteInfo.ServicePath;
					extender.ServiceAddMethod = parent.FavoriteInfo.ServiceAddMethod;
					extender.ServiceRemoveMethod = parent.FavoriteInfo.ServiceRemoveMethod;
					extender.OnIconUrl = parent.FavoriteInfo.OnIconUrl;
					extender.OffIconUrl = parent.FavoriteInfo.OffIconUrl;

					extender.DataBinding += FavoriteTrigger_DataBinding;

					cell.Controls.Add(extender);
				}
			}

			/// <summary>
			/// Handles the DataBinding event of the favorite trigger.
			/// </summary>
			/// <param name="sender">The source of the event.</param>
			/// <param name="e">An EventArgs that contains the event data.</param>
			private static void FavoriteTrigger_DataBinding(object sender, EventArgs e)
			{
				FavoriteTriggerExtender extender = (FavoriteTriggerExtender) sender;

				Directory.DirectoryObjectInfo info = GetDataItem(extender);

				if (info == null)
				{
					// Rows without a DirectoryObjectInfo data item cannot be marked as favorites,
					// so the trigger is turned off.
					extender.Enabled = false;
					return;
				}

				byte[] objectGuid = (byte[]) info.GetSingleValueProperty("objectGuid");

				// Objects without an objectGuid have nothing to key the favorite on; the image for
				// such rows is hidden in FavoriteImage_DataBinding by the same test.
				if (objectGuid == null)
				{
					extender.Enabled = false;
					return;
				}

				extender.ObjectId = objectGuid;
				extender.ObjectName = info.Name;
			}

			/// <summary>
			/// Handles the DataBinding event of the favorite image.
			/// </summary>
			/// <param name="sender">The source of the event.</param>
			/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
			private static void FavoriteImage_DataBinding(object sender, EventArgs e)
			{
				Image image = (Image) sender;
				Directory.DirectoryObjectInfo info = GetDataItem(image);

				if (info == null || info.GetSingleValueProperty("objectGuid") == null)
				{
					image.Visible = false;
				}
			}

			/// <summary>
			/// Gets the data item associated with the specified control.
			/// </summary>
			/// <param name="control">The control.</param>
			/// <returns>Data item associated with the control or <see langword="null"/>.</returns>
			private static Directory.DirectoryObjectInfo GetDataItem(Control control)
			{
				// The naming container is the grid row, whose data item is the bound object.
				return DataBinder.GetDataItem(control.NamingContainer) as Directory.DirectoryObjectInfo;
			}
		}

		/// <summary>
		/// Implements logic for converting data items into string identifiers.
		/// </summary>
		private class DirectoryObjectInfoIdentityConverter : DataItemIdentityConverter
		{
			/// <summary>
			/// See <see cref="DataItemIdentityConverter.GetIdentificationString"/> for details.
			/// </summary>
			/// <param name="dataItem">The <see cref="Directory.DirectoryObjectInfo"/>.</param>
			/// <returns>String identifier.</returns>
			public override string GetIdentificationString(object dataItem)
			{
				Directory.DirectoryObjectInfo info = dataItem as Directory.DirectoryObjectInfo;
				if (info == null)
				{
					return base.GetIdentificationString(dataItem);
				}

				// The path is preferred because DataKeyNames is also "Path", so both identify the
				// row the same way.
				if (info.Path != null)
				{
					return info.Path.ToString();
				}

				// Adaxes objects or non-hierarchical AD containers
				if (info.Contains("objectGuid"))
				{
					// Other objects
					Guid objectGuid = new Guid((byte[]) info.GetSingleValueProperty("objectGuid"));
					// Objects without a path but with a GUID get a GUID-based path, so the
					// identifier does not depend on the display name.
					Adsi.AdsPath path = new Adsi.AdsPath("Adaxes", null, objectGuid);
					return path.ToString();
				}
				else
				{
					// Adaxes containers
					return info.Name;
				}
			}
		}
	}
}
