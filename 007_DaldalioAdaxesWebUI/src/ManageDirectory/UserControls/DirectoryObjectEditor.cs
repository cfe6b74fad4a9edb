/*
 * Base for forms that edit an existing directory object with a header above the form view. The
 * target object and the required property names go both to the form view, through the base class,
 * and to the header.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{	
	public abstract class DirectoryObjectEditor : DirectoryObjectFormViewControl, IDirectoryObjectEditor
	{
		protected abstract System.Web.UI.HtmlControls.HtmlTableRow HeaderRow { get; }

		protected abstract DirectoryObjectHeader Header { get; }

		protected override IPresenter CreatePresenter()
		{
			return new DirectoryObjectEditorPresenter(this);
		}


		public override void AddRequiredProperties(HashSet<string> requiredProperties)
		{
			if (requiredProperties == null)
			{
				throw new ArgumentNullException("requiredProperties");
			}

			base.AddRequiredProperties(requiredProperties);

			Header.AddRequiredProperties(requiredProperties);
		}


		/// <summary>
		/// The base call runs first so the form view gets the object before the header does.
		/// </summary>
		protected override void OnTargetObjectSet()
		{
			base.OnTargetObjectSet();

			Header.TargetObject = TargetObject;
		}


		/// <summary>
		/// Only the header row is hidden outside WholeControl mode; the form view's visibility is
		/// not changed here.
		/// </summary>
		protected override void SetDisplayMode(DirectoryObjectFormViewControlDisplayMode mode)
		{
			HeaderRow.Visible = mode == DirectoryObjectFormViewControlDisplayMode.WholeControl;
		}
	}
}
