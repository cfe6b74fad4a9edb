/*
 * Represents a build or deliver action on a report document as a pipelined operation on a report
 * object. The two factories set the action type and fill in the document type, name, execution
 * log, exception and recipient; delivery details are set only for the deliver action.
 * CreateCommand copies these into a ReportDocumentAction and turns it into a command on the
 * parent's non-pipelined object, sent with the service as its sender. The operation name is built
 * from the same command.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;

namespace Daldalio.Adaxes.Reports {
  internal sealed class ReportDocumentOperation : PipelinedObjectOperation {
    private readonly ADM_REPORTDOCUMENTACTIONTYPE_ENUM actionType;
    private ADM_REPORTDOCUMENTTYPE_ENUM documentType;
    private string documentName;
    private IAdmExecutionLogEntryCollection log;
    private Exception exception;
    private IAdmTop recipient;
    private IAdmReportDelivery deliveryInfo;

    /// <summary>
    /// Private, so every instance comes from a factory that pairs the action type with the fields
    /// that type uses.
    /// </summary>
    private ReportDocumentOperation(ADM_REPORTDOCUMENTACTIONTYPE_ENUM actionType, AdmObjectPipelined parentObject) : base(parentObject) {
      this.actionType = actionType;
    }

    public static ReportDocumentOperation CreateBuildDocumentOperation(ADM_REPORTDOCUMENTTYPE_ENUM documentType,
      string documentName, IAdmExecutionLogEntryCollection log, Exception exception, IAdmTop recipient, AdmObjectPipelined parentObject) {
      // A build operation carries no delivery information, so deliveryInfo is set to null
      // explicitly.
      return new ReportDocumentOperation(ADM_REPORTDOCUMENTACTIONTYPE_ENUM.ADM_REPORTDOCUMENTACTIONTYPE_CREATE, parentObject) {
        documentType = documentType,
        documentName = documentName,
        log = log,
        exception = exception,
        recipient = recipient,
        deliveryInfo = null
      };
    }

    public static ReportDocumentOperation CreateDeliverDocumentOperation(ADM_REPORTDOCUMENTTYPE_ENUM documentType,
      string documentName, IAdmExecutionLogEntryCollection log, Exception exception, IAdmTop recipient, IAdmReportDelivery deliveryInfo, AdmObjectPipelined parentObject) {
      return new ReportDocumentOperation(ADM_REPORTDOCUMENTACTIONTYPE_ENUM.ADM_REPORTDOCUMENTACTIONTYPE_DELIVER, parentObject) {
        documentType = documentType,
        documentName = documentName,
        log = log,
        exception = exception,
        recipient = recipient,
        deliveryInfo = deliveryInfo
      };
    }

    protected override string BuildOperationNameWithoutCommand() {
      // The name is taken from a full command, so it describes exactly what CreateCommand would
      // send.
      return BuildOperationName(CreateCommand(false));
    }

    protected override ICommand CreateCommand(bool resolveValueRefs) {
      // Both the action and the command use the parent object's client context.
      ReportDocumentAction action = new ReportDocumentAction(this.ParentObject.ObjectInfo.ClientContext, false);
      action.ActionType = actionType;
      action.DocumentType = documentType;
      action.DocumentName = documentName;
      action.Log = log;
      action.Exception = exception;
      action.Recipient = recipient;
      action.Delivery = deliveryInfo;

      // The command is attributed to the service as its sender, whatever client context comes with
      // it.
      CommandSender sender = CommandSender.Service;
      return action.ToCommand(this.ParentObject.NonPipelinedObject, sender, this.ParentObject.ObjectInfo.ClientContext);
    }
  }
}
