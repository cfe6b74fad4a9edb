using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Represents the "Reset MFA" action which resets user's multi-factor authentication methods.
	/// </summary>
	[DirectorySerializable]
	[System.Runtime.InteropServices.ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	public class ResetMfaAction : ActionBase, IAdmResetMfaAction2
	{
		private class ReadXmlState
		{
			public bool? ResetAdaxesTotpApps { get; set; }

			public IList<ADM_TOTPENROLLMENTAPPLICATION_ENUM> AdaxesTotpApps { get; set; }
		}

		private bool resetAdaxesTotpApps;
		private IList<ADM_TOTPENROLLMENTAPPLICATION_ENUM> adaxesTotpApps;
		private bool resetM365Mfa = false;

		private const string xsdType = "ResetMfaAction";
		private const string currentVersion = "1.0";
		private const string tagApplication = "application";
		private const string attrResetM365Mfa = "resetM365Mfa";
		private const string attrResetAdaxesTotpApps = "resetAdaxesTotpApps";
		private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(xsdType, "http://vendor.example/adaxes");

		#region Constructors ==========================================================================================

		/// <summary>
		/// Initializes a new instance of the <see cref="ResetMfaAction"/> class.
		/// </summary>
		public ResetMfaAction()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ResetMfaAction"/> class.
		/// </summary>
		/// <param name="clientContext">The client context.</param>
		/// <param name="pipelined">
		/// If set to <c>true</c> indicates that the action is executed in a pipeline, so that it cannot execute actions
		/// itself.
		/// </param>
		public ResetMfaAction(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
		{
		}

		#endregion

		#region Public members ========================================================================================

		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			// The specific operation names are matched only when their part is turned on. The
			// general "reset mfa" always matches. This mirrors BuildOperationTypes.
			if (string.Compare("disenroll totp", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
				return resetAdaxesTotpApps;
			if (string.Compare("reset m365 mfa", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
				return resetM365Mfa;

			return string.Compare("reset mfa", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
		}

		#endregion

		#region IXmlSerializable members ==============================================================================

		/// <summary>
		/// Serializes this instance of the <see cref="ResetMfaAction"/> class
		/// into XML using the specified <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="writer">The writer to be used to write the XML.</param>
		/// <remarks>
		/// It is guaranteed that <paramref name="writer"/> is not null.
		/// </remarks>
		public override void WriteXml(XmlWriter writer)
		{
			ExceptionHelper.ThrowIfNull(writer, "writer");

			XmlSerializationHelper.WriteBoolAttribute(writer, attrResetM365Mfa, null, resetM365Mfa);
			XmlSerializationHelper.WriteBoolAttribute(writer, attrResetAdaxesTotpApps, null, resetAdaxesTotpApps);

			// Own attributes are written before the base class output, because attributes must
			// come before any child elements on the current element.
			base.WriteXml(writer);

			if (adaxesTotpApps != null)
			{
				// One application element per chosen app, in list order, each holding the enum's
				// integer value in invariant culture, e.g. the member with value 2 is written as
				// 2. Nothing is written when the list is null.
				for (int i = 0; i < adaxesTotpApps.Count; ++i)
				{
					var app = (int)adaxesTotpApps[i];
					writer.WriteElementString(tagApplication, "http://vendor.example/adaxes", app.ToString(CultureInfo.InvariantCulture));
				}
			}
		}

		/// <summary>
		/// Gets XSD type qualified name.
		/// </summary>
		/// <param name="schemas">The schemas.</param>
		/// <returns>Qualified name for the XSD type.</returns>
		/// <remarks>
		/// <para>This method is a part of interface support for serialization with name mapping using .NET technology.
		/// It is implicitly used by .NET XML serializer.</para>
		/// </remarks>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
				throw new ArgumentNullException("schemas");

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return xsdTypeQualifiedName;
		}

		/// <summary>
		/// This method must be implemented by a derived class in order to prepare for XML parsing of the action.
		/// </summary>
		/// <param name="state">
		/// This parameter is a state object that must be passed on to other methods of reading process. You can use the
		/// object to implement custom parsing.
		/// </param>
		protected override void ReadXmlPrepare(out object state)
		{
			base.ReadXmlPrepare(out state);

			state = new ReadXmlState();
			// Clears any list left from an earlier read so that application elements are appended
			// to an empty list rather than to stale entries.
			this.adaxesTotpApps = null;
		}

		/// <summary>
		/// When parsing XML, this method will be called once for every attribute of the XML element. The derived class
		/// can implement this method in case it has custom attributes.
		/// </summary>
		/// <param name="reader">
		/// <see cref="XmlReader"/> instance to read the attributes from. The reader is positioned on the attribute.
		/// </param>
		/// <param name="state">The state object created in <see cref="ReadXmlPrepare"/> method.</param>
		protected override void ReadXmlAttributes(XmlReader reader, object state)
		{
			base.ReadXmlAttributes(reader, state);

			this.ResetM365Mfa = XmlSerializationHelper.ReadBoolAttribute(reader, attrResetM365Mfa, null, false);

			// The attribute's presence is recorded separately because ReadBoolAttribute returns
			// the default false both when the attribute is missing and when it says "false".
			// ReadXmlComplete needs to tell these apart.
			bool exists = XmlSerializationHelper.ReadStringAttribute(reader, attrResetAdaxesTotpApps, null, false) != null;
			bool resetAdaxesTotpApps = XmlSerializationHelper.ReadBoolAttribute(reader, attrResetAdaxesTotpApps, null, false);
			ResetAdaxesTotpApps = resetAdaxesTotpApps;
			((ReadXmlState)state).ResetAdaxesTotpApps = exists ? resetAdaxesTotpApps : (bool?)null;
		}

		/// <summary>
		/// If there is no custom parsing to be performed, the method should return <c>False</c>, and the generic parsing
		/// algorithm will be used. If some sub-element was recognized, the method should return <c>True</c> without a call
		/// to the base class implementation.
		/// </summary>
		/// <param name="reader">
		/// <see cref="XmlReader"/> instance to read a sub-element from. The reader is positioned on the starting tag of a
		/// sub-element.
		/// </param>
		/// <param name="state">The state object created in <see cref="ReadXmlPrepare"/> method.</param>
		/// <returns>
		/// <c>true</c> if a sub-element has been read (the node is positioned on the closing tag of the sub-element),
		/// <c>false</c> otherwise (in this case the reader is still positioned on the sub-element's starting tag).
		/// </returns>
		protected override bool ReadXmlSubElement(XmlReader reader, object state)
		{
			if (base.ReadXmlSubElement(reader, state))
				return true;

			if (reader.IsStartElement(tagApplication, "http://vendor.example/adaxes"))
			{
				// Each element holds the numeric value of one enum member. Parse throws on
				// non-numeric text, and a number outside the enum is cast without a check.
				var option = (ADM_TOTPENROLLMENTAPPLICATION_ENUM)int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
				if (this.adaxesTotpApps == null)
					this.adaxesTotpApps = new List<ADM_TOTPENROLLMENTAPPLICATION_ENUM>();
				this.adaxesTotpApps.Add(option);
				((ReadXmlState)state).AdaxesTotpApps = this.adaxesTotpApps;

				return true;
			}

			return false;
		}

		/// <summary>
		/// This method must be implemented by a derived class to perform the occasional defaulting or completion tasks.
		/// </summary>
		/// <param name="state">The state object created in <see cref="ReadXmlPrepare"/> method.</param>
		protected override void ReadXmlComplete(object state)
		{
			base.ReadXmlComplete(state);

			var readState = (ReadXmlState)state;
			// An absent resetAdaxesTotpApps attribute with at least one application element means
			// apps are to be reset. An explicit attribute, even "false", is kept as written, so
			// the flag is set only when the attribute is missing.
			if (!readState.ResetAdaxesTotpApps.HasValue && readState.AdaxesTotpApps?.Count > 0)
				resetAdaxesTotpApps = true;
		}

		#endregion

		#region IAdmResetMfaAction members ============================================================================

		public ADM_TOTPENROLLMENTAPPLICATION_ENUM[] Applications
		{
			get { return this.AdaxesTotpApps; }
			set { this.AdaxesTotpApps = value; }
		}

		#endregion

		#region Public properties (used for serialization) =========================================================

		[DirectorySerializableMember("adm-ResetM365Mfa")]
		public bool ResetM365Mfa
		{
			get { return this.resetM365Mfa; }
			set { this.resetM365Mfa = value; }
		}

		[DirectorySerializableMember("adm-ResetAdaxesTotpApps")]
		public bool ResetAdaxesTotpApps
		{
			get { return this.resetAdaxesTotpApps; }
			set { this.resetAdaxesTotpApps = value; }
		}

		[DirectorySerializableMember("adm-AdaxesTotpApps")]
		public ADM_TOTPENROLLMENTAPPLICATION_ENUM[] AdaxesTotpApps
		{
			// Returns a new array on each call, so changes made by the caller do not reach the
			// stored list.
			get { return this.adaxesTotpApps?.ToArray(); }
			// Null and empty arrays are both stored as null, so elsewhere "no apps chosen" is
			// checked only by a null test. Takes a copy of the input.
			set { this.adaxesTotpApps = value.IsNullOrEmpty() ? null : value.ToList(); }
		}

		#endregion

		#region Protected members =====================================================================================

		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get { return xsdTypeQualifiedName; }
		}

		protected override string CurrentVersion
		{
			get { return currentVersion; }
		}

		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
			if (operationTypes == null)
				throw new ArgumentNullException("operationTypes");

			// "reset mfa" is always listed. The other two names are added only for the parts that
			// are turned on, matching IsOperationOfType.
			operationTypes.Add("reset mfa");
			if (this.resetAdaxesTotpApps)
				operationTypes.Add("disenroll totp");
			if (this.resetM365Mfa)
				operationTypes.Add("reset m365 mfa");
		}

		protected override object ExecuteAction(IAdmTop targetObject)
		{
			if (targetObject == null)
			    throw new ArgumentNullException("targetObject");
			// Checked before the cast, so an unsuitable target is reported by the base check
			// first.
			CheckTargetObject(targetObject, true);

			IAdmResetMfa resetMfa = targetObject as IAdmResetMfa;
			if (resetMfa == null)
			    throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmResetMfa)));

			// Stays null when app enrollments are not to be reset, so only the cloud-office part
			// can run.
			ADM_TOTPENROLLMENTAPPLICATION_ENUM[] applications = null;
			if (this.resetAdaxesTotpApps)
			{
				// A null list means no specific apps were chosen, so every app the user is
				// enrolled in is reset. If the target does not expose enrollment operations, null
				// is passed on.
				applications = this.adaxesTotpApps?.ToArray();
				if (applications == null)
				{
					if (targetObject is IAdmTotpEnrollmentOps totpEnrollmentOps)
						applications = totpEnrollmentOps.GetApplicationsUserEnrolledIn();
				}
			}

			resetMfa.ResetMfa(applications, this.resetM365Mfa);
			return null;
		}

		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, "context");

			// With neither part turned on, the action does nothing, so no action text is built.
			if (!resetAdaxesTotpApps && !resetM365Mfa)
			{
				context.ResultBuilder.SetPrimaryItem(Strings.NotAvailable, null);
				return;
			}

			string actionName;
			// The object-type form names no target and no apps, only which parts are turned on.
			if (context.ObjTypeFormat)
			{
				if (resetAdaxesTotpApps)
				{
					if (resetM365Mfa)
						actionName = ActionNameTemplates.ResetM365MfaAndAuthenticationMethods;
					else
						actionName = ActionNameTemplates.ResetAuthenticationMethods;
				}
				else
					actionName = ActionNameTemplates.ResetM365Mfa;

				context.ResultBuilder.SetPrimaryItem(actionName, null);
				return;
			}

			// Only the cloud-office part is on, so the app list does not matter here.
			if (!resetAdaxesTotpApps && resetM365Mfa)
			{
				if (context.IsTargetObjectOwnAccount)
					actionName = ActionNameTemplates.ResetOwnM365Mfa;
				else
					actionName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ResetM365MfaTemplate, context.GetTargetObjectDisplayName());

				context.ResultBuilder.SetPrimaryItem(actionName, null);
				return;
			}

			// Stays null when no specific apps were chosen; the templates without app names are
			// then used.
			string appNames = null;
			if (adaxesTotpApps != null)
				appNames = TotpApplicationNameHelper.GetApplicationNames(adaxesTotpApps, context.Formatter);

			if (resetAdaxesTotpApps && !resetM365Mfa)
			{
				if (appNames != null)
				{
					if (context.IsTargetObjectOwnAccount)
						actionName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ResetOwnAuthenticationMethodsTemplate, appNames);
					else
						actionName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ResetAuthenticationMethodsTemplate, context.GetTargetObjectDisplayName(), appNames);
				}
				else
				{
					if (context.IsTargetObjectOwnAccount)
						actionName = ActionNameTemplates.ResetAuthenticationMethods;
					else
						actionName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ResetAuthenticationMethodsNoAppsTemplate, context.GetTargetObjectDisplayName());
				}

				context.ResultBuilder.SetPrimaryItem(actionName, null);
				return;
			}

			// Both parts are turned on from here on.
			if (appNames != null)
			{
				if (context.IsTargetObjectOwnAccount)
					actionName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ResetOwnAuthenticationMethodsAndM365Template, appNames);
				else
					actionName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ResetAuthenticationMethodsAndM365Template, context.GetTargetObjectDisplayName(), appNames);
			}
			else
			{
				if (context.IsTargetObjectOwnAccount)
					actionName = ActionNameTemplates.ResetM365MfaAndAuthenticationMethods;
				else
					actionName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ResetAuthenticationMethodsAndM365NoAppsTemplate, context.GetTargetObjectDisplayName());
			}

			context.ResultBuilder.SetPrimaryItem(actionName, null);
		}

		#endregion
	}
}
