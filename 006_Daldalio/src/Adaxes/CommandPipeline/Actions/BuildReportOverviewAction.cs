/*
 * Builds a report overview. Executing it returns an AdmReportOverviewBuilder for the target,
 * obtained through a pipelined view of the same object, rather than performing the work itself.
 * The action carries no settings of its own, so it writes and reads only what ActionBase does. The
 * display text wraps the target's display name in a present-tense template, nesting an extra
 * overview-name template when ObjTypeFormat is off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Reports.Overviews;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Serialization;

namespace Daldalio.Adaxes.CommandPipeline.Actions;

[DirectorySerializable]
[ComVisible(true)]
[XmlSchemaProvider("GetSchema")]
public class BuildReportOverviewAction : ActionBase
{
	private const string currentVersion = "1.0";

	/// <summary>
	/// The qualified name refers to the ActionBase schema type, which is also what GetSchema
	/// reports for this class.
	/// </summary>
	private const string XsdType = "ActionBase";

	private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName("ActionBase", "http://daldalio.com/adaxes");

	protected override XmlQualifiedName XsdTypeQualifiedName => xsdTypeQualifiedName;

	protected override string CurrentVersion => "1.0";

	public BuildReportOverviewAction()
	{
	}

	public BuildReportOverviewAction(ClientContext clientContext, bool pipelined)
		: base(clientContext, pipelined)
	{
	}

	public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
	{
		// Case-insensitive ordinal comparison; the target object plays no part.
		return string.Compare("build report overview", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
	}

	public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
	{
		if (schemas == null)
		{
			throw new ArgumentNullException("schemas");
		}
		schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
		return xsdTypeQualifiedName;
	}

	protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
	{
		if (operationTypes == null)
		{
			throw new ArgumentNullException("operationTypes");
		}
		operationTypes.Add("build report overview");
	}

	protected override object ExecuteAction(IAdmTop targetObject)
	{
		if (targetObject == null)
		{
			throw new ArgumentNullException("targetObject");
		}
		CheckTargetObject(targetObject, true);
		if (!(targetObject is IAdmReportOverview reportOverview))
		{
			throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmReportOverview)));
		}
		// Unlike actions that return null, the result here is the builder itself, created over
		// AdsiHelper.GetPipelined with its flag set to true.
		return new AdmReportOverviewBuilder(AdsiHelper.GetPipelined((IAdmObject)reportOverview, true));
	}

	protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
	{
		ExceptionHelper.ThrowIfNull(context, "context");
		// ObjectDisplayNameOptions.None asks for the display name without extra options.
		string targetObjectDisplayName = context.GetTargetObjectDisplayName(ObjectDisplayNameOptions.None);
		// Without ObjTypeFormat the name is first wrapped in the overview-name template, and that
		// text is then wrapped again in the present-tense template.
		if (!context.ObjTypeFormat)
		{
			targetObjectDisplayName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.BuildReportOverviewNameTemplate, targetObjectDisplayName);
		}
		string primaryItemStr = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.BuildReportOverviewPresentCapitalized, targetObjectDisplayName);
		context.ResultBuilder.SetPrimaryItem(primaryItemStr, null);
	}
}
