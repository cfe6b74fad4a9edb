using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Reports;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// Represents the "Move object" home page action.
	/// </summary>
	public class MoveObjectHomeAction : TargetObjectHomeAction
	{
		#region Private fields

		/// <summary>
		/// Defaults are only set by the id-based constructor; the config constructor always builds
		/// one from the element.
		/// </summary>
		private ContainerSelectionInfo targetContainerSelectionInfo;

		#endregion

		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="MoveObjectHomeAction"/> class.
		/// </summary>
		/// <param name="actionElement">The config element of the home page action.</param>
		/// <param name="context">The current HTTP context wrapper object.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="actionElement"/> == <see langword="null"/></para>
		/// <para>-or-</para>
		/// <para><paramref name="context"/> == <see langword="null"/></para>
		/// </exception>
		/// <exception cref="AdsiException">
		/// <para>An AD error occured while performing the operation.</para>
		/// </exception>
		/// <exception cref="ComException">
		/// <para>A COM component failed to create an instance of some class.</para>
		/// </exception>
		public MoveObjectHomeAction(MoveObjectHomeActionElement actionElement, IHttpContext context)
			: base(actionElement, context)
		{
			// Checked here as well because the base constructor's own check cannot be seen from
			// this class; the next line dereferences the element.
			if (actionElement == null)
				throw new ArgumentNullException("actionElement");

			this.targetContainerSelectionInfo = new ContainerSelectionInfo(actionElement.TargetContainerSelectionInfo, context);
		}

		/// <summary>
		/// Programmatic constructor: the target container starts at the default selection until the
		/// property is set.
		/// </summary>
		public MoveObjectHomeAction(
			Guid id,
			string name,
			TargetObjectSelectionInfo targetObjectSelectionInfo)
			: base(id, name, targetObjectSelectionInfo)
		{
			this.targetContainerSelectionInfo = ContainerSelectionInfo.DefaultValue;
		}

		#endregion

		#region Public members

		public override string HomePageLinkConfirmation
		{
			get
			{
				// Ask for confirmation only when the link can run without further input, that is
				// when the object is auto-selected and the container is predefined.
				if (this.TargetObjectSelectionInfo.IsObjectAutoSelected && this.TargetContainerSelectionInfo.IsContainerPredefined)
					return this.Confirmation;
				else
					return null;
			}
		}

		public override string ControlPath
		{
			get { return "~/Home/UserControls/MoveObjectHomeActionControl.ascx"; }
		}

		public override string SelectTargetObjectControlTitle
		{
			get
			{
				return this.AllowMultipleSelection
					? Strings.SelectObjectsToMove
					: Strings.SelectObjectToMove;
			}
		}

		/// <summary>
		/// Gets or sets the settings that determine the target container selection.
		/// </summary>
		/// <value>A <see cref="ContainerSelectionInfo"/> instance.</value>
		public ContainerSelectionInfo TargetContainerSelectionInfo
		{
			get { return this.targetContainerSelectionInfo; }
			set { this.targetContainerSelectionInfo = value; }
		}

		#endregion
	}
}
