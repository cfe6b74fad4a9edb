/*
 * An abstract base for directory grids that always appends an object name column and sorts by the
 * "name" column ascending, both at construction and after Reset. Icon, CSS class, width weight and
 * photo settings are passthroughs to one lazily created ObjectNameColumn, so values set before
 * CreateColumns runs apply to the same instance it adds. Operation names and property names map to
 * operation and column instances through virtual factories that subclasses can extend. Usage is
 * kept in view state, with Unspecified as its default.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Resources;
using System.Globalization;
using IDirectoryGridViewBase = Daldalio.Adaxes.Web.Common.Controls.GridView.IDirectoryGridViewBase;
using IControl = Daldalio.Adaxes.Web.Common.Controls.IControl;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	public abstract class DirectoryGridViewBase:
		GridView,
		IDirectoryGridViewBase
	{
		public const string ObjectNameColumnName = "name";
		public const string ObjectParentColumnName = "parent";
		public const string ObjectDomainColumnName = "domain";
		private ObjectNameColumn objectNameColumn;

		#region IDirectoryGridViewBase Members

		bool IDirectoryGridViewBase.IncludeAddToBasketOperation
		{
			get { return IncludeAddToBasketOperation; }
		}

		/// <summary>
		/// One shared instance, used by both the constructor and Reset.
		/// </summary>
		static readonly GridViewSortOptions defaultSortOptions = new GridViewSortOptions(ObjectNameColumnName,
		                                                                                 SortDirection.Ascending);

		DirectoryGridViewUsage IDirectoryGridViewBase.Usage
		{
			get { return this.Usage; }
		}

		IGridViewSelectedRowOperation IDirectoryGridViewBase.CreateSelectedRowOperation(string operationName)
		{
			return this.CreateSelectedRowOperation(operationName);
		}

		IGridViewColumn IDirectoryGridViewBase.CreateDirectoryPropertyColumn(string propertyName)
		{
			return this.CreateDirectoryPropertyColumn(propertyName);
		}

		bool IDirectoryGridViewBase.DisplayPhotoInsteadIcon
		{
			get { return this.DisplayPhotoInsteadIcon; }
			set { this.DisplayPhotoInsteadIcon = value; }
		}

		int IDirectoryGridViewBase.PhotoWidth
		{
			get { return this.PhotoWidth; }
			set { this.PhotoWidth = value; }
		}

		int IDirectoryGridViewBase.PhotoHeight
		{
			get { return this.PhotoHeight; }
			set { this.PhotoHeight = value; }
		}

		#endregion

		protected DirectoryGridViewBase()
		{
			this.SortingOptions = defaultSortOptions;
		}

		public override void Reset()
		{
			base.Reset();
			SortingOptions = defaultSortOptions;
		}

		protected override GridViewColumnCollection CreateColumns()
		{
			var columns = base.CreateColumns();
			// Adds the same cached column that the display properties configure.
			columns.Add(ObjectNameColumn);
			return columns;
		}

		[DefaultValue(true)]
		public bool DisplayObjectTypeIcons
		{
			get { return ObjectNameColumn.DisplayIcons; }
			set { ObjectNameColumn.DisplayIcons = value; }
		}

		[DefaultValue("")]
		public string ObjectNameColumnHeaderCellCssClass
		{
			get { return ObjectNameColumn.HeaderCellCssClass; }
			set { ObjectNameColumn.HeaderCellCssClass = value; }
		}

		[DefaultValue("")]
		public string ObjectNameColumnDataCellCssClass
		{
			get { return ObjectNameColumn.DataCellCssClass; }
			set { ObjectNameColumn.DataCellCssClass = value; }
		}

		[DefaultValue(0)]
		public int ObjectNameColumnWidthWeight
		{
			get { return ObjectNameColumn.WidthWeight; }
			set { ObjectNameColumn.WidthWeight = value; }
		}

		public DirectoryGridViewUsage Usage
		{
			get { return ViewStateAccessor.GetValue<DirectoryGridViewUsage>("usage", DirectoryGridViewUsage.Unspecified); }
			set { ViewStateAccessor.SetValue<DirectoryGridViewUsage>("usage", value); }
		}


		public bool DisplayPhotoInsteadIcon
		{
			get { return this.ObjectNameColumn.DisplayPhotoInsteadIcon; }
			set { this.ObjectNameColumn.DisplayPhotoInsteadIcon = value; }
		}

		public int PhotoWidth
		{
			get { return this.ObjectNameColumn.PhotoWidth; }
			set { this.ObjectNameColumn.PhotoWidth = value; }
		}

		public int PhotoHeight
		{
			get { return this.ObjectNameColumn.PhotoHeight; }
			set { this.ObjectNameColumn.PhotoHeight = value; }
		}

		/// <summary>
		/// Subclasses return false to leave out the add-to-basket operation.
		/// </summary>
		protected virtual bool IncludeAddToBasketOperation
		{
			get { return true; }
		}

		/// <summary>
		/// Built on first access through the virtual CreateObjectNameColumn and reused afterwards.
		/// </summary>
		private ObjectNameColumn ObjectNameColumn
		{
			get
			{
				if (this.objectNameColumn == null) {
					this.objectNameColumn = CreateObjectNameColumn();
				}

				return this.objectNameColumn;
			}
		}

		protected virtual ObjectNameColumn CreateObjectNameColumn()
		{
			return new ObjectNameColumn();
		}

		/// <summary>
		/// Names match ordinally and are case-sensitive, so "AddToBasket" must keep its capitals
		/// while the others start lowercase. A null or unknown name falls through to an
		/// ArgumentException with a localized message.
		/// </summary>
		protected virtual IGridViewSelectedRowOperation CreateSelectedRowOperation(string operationName)
		{
			if(StringComparer.Ordinal.Equals("delete", operationName)) {
				return new DeleteObjectGridViewOperation();
			}
			if(StringComparer.Ordinal.Equals("exchangeTasks", operationName)) {
				return new ExchangeTasksGridViewOperation();
			}
			if(StringComparer.Ordinal.Equals("move", operationName)) {
				return new MoveObjectGridViewOperation();
			}
			if(StringComparer.Ordinal.Equals("unlockAccount", operationName)) {
				return new UnlockUserAccountGridViewOperation();
			}
			if(StringComparer.Ordinal.Equals("resetPassword", operationName)) {
				return new ResetPasswordGridViewOperation();
			}
			if(StringComparer.Ordinal.Equals("enableAccount", operationName)) {
				return new EnableUserAccountGridViewOperation();
			}
			if(StringComparer.Ordinal.Equals("disableAccount", operationName)) {
				return new DisableUserAccountGridViewOperation();
			}
			if(StringComparer.Ordinal.Equals("print", operationName)) {
				return new PrintObjectGridViewOperation();
			}
			if(StringComparer.Ordinal.Equals("sendMail", operationName)) {
				return new SendMailGridViewOperation();
			}
			if (StringComparer.Ordinal.Equals("export", operationName))
			{
				return new ExportObjectGridViewOperation();
			}
			if (StringComparer.Ordinal.Equals("custom", operationName))
			{
				return new CustomCommandGridViewOperation();
			}
			if (StringComparer.Ordinal.Equals("AddToBasket", operationName))
			{
				return new AddToBasketGridViewOperation();
			}
			if (StringComparer.Ordinal.Equals("sendSms", operationName))
			{
				return new SendSmsGridViewOperation();
			}
			// These two operations receive a wrapper for the current HTTP context, built from this
			// control's Context.
			if (StringComparer.Ordinal.Equals("addMembers", operationName))
			{
				return new AddMembersGridViewOperation(HttpContextImpl.GetCurrent(Context));
			}
			if (StringComparer.Ordinal.Equals("addToGroup", operationName))
			{
				return new AddToGroupGridViewOperation(HttpContextImpl.GetCurrent(Context));
			}
			
            var errMsg = String.Format(CultureInfo.CurrentCulture, CommonStrings.UnknownOperationNameTemplate, operationName);
			throw new ArgumentException(errMsg, "operationName");
		}

		/// <summary>
		/// Matching is case-insensitive, so "Parent" gives the parent column and "DOMAIN" the
		/// domain column. Any other non-empty name becomes a plain property column, and null or
		/// empty throws first.
		/// </summary>
		protected virtual IGridViewColumn CreateDirectoryPropertyColumn(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, ObjectParentColumnName))
				return new ParentObjectGridViewColumn();
			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, ObjectDomainColumnName))
				return new DomainGridViewColumn();
			return new DirectoryPropertyColumn(propertyName);
		}

		#region IControl Members

		event EventHandler IControl.Init
		{
			add { this.Init += value; }
			remove { this.Init -= value; }
		}

		event EventHandler IControl.Load
		{
			add { this.Load += value; }
			remove { this.Load -= value; }
		}

		event EventHandler IControl.PreRender
		{
			add { this.PreRender += value; }
			remove { this.PreRender -= value; }
		}

		#endregion
	}
}
