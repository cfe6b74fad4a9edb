/*
 * Edits a domain object with a domain header, a general form section and a create-new repeater
 * tied to the same target.
 */
using System;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public
	class DomainEditor :

		DirectoryObjectEditor
	{
		protected override
		DirectoryObjectFormView FormView
		{
			get { return MV; }
		}

		protected override
		DirectoryObjectHeaderBase Header
		{
			get { return this.DomainHeader; }
		}

		/// <summary>
		/// Runs after base.OnLoad, so the repeater receives the TargetObjectInfo that the base
		/// editor holds at that point.
		/// </summary>
		protected override
		void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			this.CreateNewRepeater.TargetObjectInfo = TargetObjectInfo;
		}

		protected CreateNewRepeater CreateNewRepeater;
		protected DomainHeader DomainHeader;
		protected DirectoryObjectFormView MV;
		protected DirectoryObjectFormViewSection GeneralSection;
	}
}
