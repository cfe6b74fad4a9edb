/*
 * Narrows the selected grid rows to recipients that can have their Exchange properties edited and
 * passes them on to the cross-page Exchange task flow. ExtractDataItem decides for each row
 * whether it qualifies, first from the fetched properties and then, if needed, by binding to the
 * live object. After loading, more than one qualifying item produces an error and no redirect;
 * exactly one item is redirected to the target page.
 */
namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Web.Resources;
    using Daldalio.Adaxes.Web.Utils;

/// <summary>
/// Represents Exchange edit properties operation executor.
/// </summary>
public class EditExchangePropertiesOperationExecutor : ExchangeTaskCrossPageDataOperationExecutor
{
/// <summary>
/// Required properties.
/// </summary>
	private static readonly string[] requiredProperties = new string[]
	{
		"mailNickname"
	};

/// <summary>
/// Supported object classes.
/// </summary>
	private static readonly HashSet<string> supportedObjectClasses = new HashSet
		<string>(new string[]
	{
		"user",
		"inetOrgPerson",
		"group",
		"contact"
	}, StringComparer.OrdinalIgnoreCase);

	public override ICollection<string> GetRequiredFieldNames()
	{
		// Adds mailNickname to the base class fields so that the fast path in ExtractDataItem can
		// see it. The OrdinalIgnoreCase set drops a duplicate if the base already lists it in
		// another casing.
		HashSet<string> hashSet = new HashSet<string>(base.GetRequiredFieldNames
			(), StringComparer.OrdinalIgnoreCase);
		hashSet.UnionWith(EditExchangePropertiesOperationExecutor.
			requiredProperties);
		return hashSet;
	}

	protected override ExchangeTask ExchangeTask
	{
		get
		{
			return ExchangeTask.EditExchangeProperties;
		}
	}

	protected override HashSet<string> SupportedObjectClasses
	{
		get
		{
			return EditExchangePropertiesOperationExecutor.
				supportedObjectClasses;
		}
	}

	protected override string NoObjectsErrorMessage
	{
		get
		{
			return Strings.ErrorExchangePropCannotBeDisplayedForObjects;
		}
	}

	protected override DirectoryObjectInfo ExtractDataItem(GridViewRowDataItem
		 rowDataItem)
	{
		DirectoryObjectInfo directoryObjectInfo = base.
			GetDirectoryObjectInfo(rowDataItem);
		if (directoryObjectInfo == null)
		{
			return null;
		}
		// Fast path: an object the task already accepts that also carries mailNickname is returned
		// without binding to the directory.
		if (this.IsTaskExecutableOnObject(directoryObjectInfo) && directoryObjectInfo
			.Contains("mailNickname"))
		{
			return directoryObjectInfo;
		}
		IAdmTop admTop;
		try
		{
			// A COMException while binding makes the row not qualify (null) instead of propagating
			// out of the operation.
			admTop = AdmObjectFactory.GetObject<IAdmTop>(directoryObjectInfo.
				Path, base.View.Context);
		}
		catch (global::System.Runtime.InteropServices.COMException)
		{
			return null;
		}
		IAdmExchangeMailOps admExchangeMailOps = admTop as IAdmExchangeMailOps;
		if (admExchangeMailOps == null)
		{
			return null;
		}
		// Only mail-enabled or mailbox-enabled recipients qualify; every other recipient type
		// returns null.
		if (admExchangeMailOps.RecipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.
			ADM_EXCHANGERECIPIENTTYPE_MAILENABLED || admExchangeMailOps.RecipientType == 
			ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED)
		{
			return directoryObjectInfo;
		}
		return null;
	}

	protected override void WriteLoadingResultMessage()
	{
		base.WriteLoadingResultMessage();
		// With, for example, three qualifying items, this error result is appended after whatever
		// the base message wrote.
		if (base.DataItems.Count > 1)
		{
			OperationResult operationResult = new OperationResult(Strings.
				ErrorExchangePropCannotBeDisplayedForMultipleRecipients, 
				OperationResultType.Error);
			base.OperationResults.Add(operationResult);
		}
	}

	protected override void RedirectToTargetPage()
	{
		// Redirects only for exactly one item; no redirect happens here for zero or for several
		// items.
		if (base.DataItems.Count == 1)
		{
			base.RedirectToTargetPage();
		}
	}
}
}
