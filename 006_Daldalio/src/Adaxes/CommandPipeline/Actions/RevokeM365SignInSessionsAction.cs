/*
 * Signs a Microsoft 365 account out of all its sessions by calling RevokeM365SignInSessions on a
 * target that must implement IAdmM365Account. It also supplies the operation type string and log
 * text for the action. It has no settings of its own beyond what the base class holds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	[DirectorySerializable]
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	internal class RevokeM365SignInSessionsAction : ActionBase
	{
		#region Constructors

		public RevokeM365SignInSessionsAction() : base()
		{
		}

		public RevokeM365SignInSessionsAction(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
		}

		#endregion

		#region ActionBase members

		protected override XmlQualifiedName XsdTypeQualifiedName => xsdTypeQualifiedName;

		protected override string CurrentVersion => currentVersion;

		/// <summary>
		/// Matches only this string, compared case-insensitively, which is the same string
		/// BuildOperationTypes reports.
		/// </summary>
		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg) =>
			"revoke sign in sessions".Equals(typeArg, StringComparison.OrdinalIgnoreCase);

		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
			if (operationTypes == null)
			{
				throw new ArgumentNullException(nameof(operationTypes));
			}
			operationTypes.Add("revoke sign in sessions");
		}

		protected override object ExecuteAction(IAdmTop targetObject)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException(nameof(targetObject));
			}
			//--------------------

			CheckTargetObject(targetObject, true);
			// Checked before the cast below, so a target of the wrong type gives a message that
			// names the expected interface instead of a bare cast failure.
			if (targetObject is not IAdmM365Account)
			{
				throw new InvalidCastException(string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
					typeof(IAdmM365Account)));
			}

			((IAdmM365Account)targetObject).RevokeM365SignInSessions();
			// The revoke call yields nothing, so the action result is null.
			return null;
		}

		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			// With ObjTypeFormat the text names no object; otherwise the target's display name is
			// placed into the template.
			if (!context.ObjTypeFormat)
			{
				string outcome = string.Format(
					CultureInfo.CurrentCulture,
					ActionNameTemplates.SignOutOfAllSessionsTemplate,
					context.GetTargetObjectDisplayName());
				context.ResultBuilder.SetPrimaryItem(outcome);
			}
			else
			{
				context.ResultBuilder.SetPrimaryItem(
					ActionNameTemplates.SignTheUserOutOfAllSessions);
			}
		}

		#endregion

		#region Private static properties

		private const string currentVersion = "1.0";
		private const string xsdType = "RevokeM365SignInSessionsAction";

		private static readonly XmlQualifiedName xsdTypeQualifiedName =
			new(xsdType, XmlSerializationHelper.AdaxesCoreNamespace);

		#endregion
	}
}
