/*
 * Stores a PowerShell report script and optional run-as settings, and builds a report by running
 * that script on a background thread. Serialize and Deserialize keep the script text in XML and
 * the run-as local data storage id in the report's "adm-LocalDataStorageId" directory attribute.
 * GenerateCore resolves value references in the arguments and the script, prepares an executor and
 * a context, starts a GenerateReportThread and returns the item list at once while the script
 * fills it. Directory-object and approval-request items added to that list are queued, then passed
 * in batches through a ProcessSearchResultsAction command before they join the list. A one-shot
 * timer, started before the script runs and stopped after it, drives those batches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Threading;
using System.Xml;
using System.Runtime;
using System.Runtime.CompilerServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Resources;
using Strings = Daldalio.Adaxes.Resources.Strings;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.Scripting;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Adsi.Exceptions;
using System.Timers;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Reports
{
    /// <summary>
    /// Implements the interface of the script based report generator.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class AdmReportGeneratorScript : AdmReportGeneratorBase, IAdmReportGeneratorScript
    {
        /// <summary>
        /// Written as the version attribute of the serialized generator.
        /// </summary>
        private const string currentXmlVersion = "1.0";
        /// <summary>
        /// Name of the XML element that holds the script text, used both when writing and when
        /// reading.
        /// </summary>
        private const string xmlElementScriptText = "script";

        /// <summary>
        /// Script body as stored; Reset sets it to an empty string, and GenerateCore reads it into
        /// a local copy for each run.
        /// </summary>
        private string script;
        /// <summary>
        /// Created on demand by the RunAs getter; null means no run-as settings, and Serialize then
        /// clears the directory attribute.
        /// </summary>
        private AdmRunScriptAs runAs;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmReportGeneratorScript"/> class.
        /// </summary>
        public AdmReportGeneratorScript(AdmReportConfiguration configuration)
            : base(configuration)
        {
        }

        #region IAdmReportGenerator Members

        /// <summary>
        /// Gets an identifier of the report generator.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1065:AvoidExceptionsInUnexpectedLocations")]
        public override ADM_REPORTGENERATORTYPE_ENUM Type
        {
            get
            {
                return ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_SCRIPT;
            }
        }

        /// <summary>
        /// Resets members of the object.
        /// </summary>
        protected override void Reset()
        {
            Script = string.Empty;
            this.runAs = null;
        }

        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="report">Report to serialize</param>
        /// <param name="writer">Writer for the serialization operation</param>
        /// <returns>A pointer to the object that is used to control parameters of serialization</returns>
        protected override AdditionalSerializationModifications Serialize(IAdmObject report, XmlWriter writer)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            // The version attribute and the script element go to XML, while the run-as id goes to
            // the directory object instead.
            XmlSerializationHelper.WriteVersionAttribute(writer, AdmReportGeneratorScript.currentXmlVersion);
            writer.WriteElementString(AdmReportGeneratorScript.xmlElementScriptText, Script);
            if (runAs != null)
            {
                // Changes on the run-as object are applied here, before its LocalDataStorageId is
                // read on the next lines.
                runAs.ApplyChanges();
            }
            // Short-circuiting means RunAs is only read here when runAs already exists, so this
            // test never creates one. A missing run-as object and an empty GUID both clear the
            // attribute. A string that is not a GUID makes the Guid constructor throw
            // FormatException.
            if (runAs == null || Guid.Empty == new Guid(this.RunAs.LocalDataStorageId))
            {
                ((IADs)report).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "adm-LocalDataStorageId", null);
            }
            else
            {
                // Stored as the 16-byte form from ToByteArray, which Deserialize turns back with
                // the Guid(byte[]) constructor.
                Guid localDataStorageId = new Guid(this.RunAs.LocalDataStorageId);
                ((IADs)report).Put("adm-LocalDataStorageId", localDataStorageId.ToByteArray());
            }

            // No additional serialization modifications are requested.
            return null;
        }

        /// <summary>
        /// Desserializes the object.
        /// </summary>
        /// <param name="report">Object to deserialize to</param>
        /// <param name="reader">An XML reader containing the serialized object data</param>
        protected override void Deserialize(IAdmObject report, XmlReader reader)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            // ReadToFollowing moves to the first "script" element. If there is none, the reader is
            // left at the end and ReadElementString throws XmlException.
            reader.ReadToFollowing(xmlElementScriptText);
            Script = reader.ReadElementString(xmlElementScriptText);

            // Null is the default, so a report without the attribute yields null here.
            byte[] localDataStorageId = AdsiHelper.GetAttributeValue(report, "adm-LocalDataStorageId", (byte[])null, false);
            if (localDataStorageId == null)
            {
                this.runAs = null;
            }
            else
            {
                // The RunAs getter creates the object if needed, and the id is stored in "B"
                // format, i.e. a GUID string enclosed in braces. When the attribute is present,
                // the existing run-as object is kept and only its id is replaced.
                this.RunAs.LocalDataStorageId = new Guid(localDataStorageId).ToString("B");
            }
        }

        /// <summary>
        /// Generates a report.
        /// </summary>
        /// <param name="arguments">Report arguments</param>
        /// <returns>Report items</returns>
        protected internal override IAdmListItems GenerateCore(IAdmReportArguments arguments)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            // Gathers warnings from both reference-resolution steps, so they can be written to the
            // generation log in one call.
            List<string> warnings = new List<string>();

            string[] warningsLocal;
            // Later steps use the resolved copy of the arguments. Chart preloading below still
            // reads the original arguments.
            IAdmReportArguments argumentsLocal = arguments.ResolveValueReferences(out warningsLocal);
            if (warningsLocal != null && warningsLocal.Length > 0)
            {
                warnings.AddRange(warningsLocal);
            }

            // The resolved script replaces only this local copy, so the stored Script field keeps
            // its references for later runs.
            string scriptLocal = this.script;

            // Resolution runs only for a non-empty script that contains the reference delimiter
            // and has a recipient. In every other case the script text runs unchanged.
            if (!string.IsNullOrEmpty(scriptLocal) && ValueReferenceExpression.ContainsValueReferencesDelimiter(scriptLocal) && argumentsLocal.Recipient != null)
            {
                // This path uses the PowerShell-specific context factory, whereas
                // ResolveValueReferencesInScript constructs the context directly.
                ResolveValueReferenceContext valueReferenceContext = ResolveReportValueReferenceContext.CreateForPowerShell(argumentsLocal);

                // The three resource templates supply the messages for one invalid reference,
                // several invalid references and a script that is empty after resolution.
                ValueReferencesHelper vrHelper = new ValueReferencesHelper(
                    Strings.ErrorInvalidReferenceInScriptTemplate,
                    Strings.ErrorInvalidReferencesInScriptTemplate,
                    Strings.ErrorEmptyScriptAfterResolvingReferencesTemplate);

                scriptLocal = vrHelper.ResolveValueReference(scriptLocal, valueReferenceContext);
                string[] generatedWarnings = vrHelper.Warnings;
                if (generatedWarnings != null && generatedWarnings.Length > 0)
                {
                    warnings.AddRange(vrHelper.Warnings);
                }
            }

            // Credentials come from runAs, which may be null when no run-as settings exist.
            ScriptExecutor executor = ScriptExecutor.GetExecutor(ADM_SCRIPTTYPE_ENUM.ADM_SCRIPTTYPE_POWERSHELL);
            executor.RunAs = AdmRunScriptAs.GetNetworkCredential(this.runAs);

            // With no recipient the item list gets a null client context.
            ClientContext userClientContext = null;
            if (argumentsLocal.Recipient != null)
            {
                userClientContext = AdsiHelper.CreateUserClientContext((IAdmObject)argumentsLocal.Recipient);
            }

            // The list is created in pipelined mode, and this same instance is both returned and
            // filled by the background thread.
            AdmReportItemsWithAccessControl items = new AdmReportItemsWithAccessControl(argumentsLocal, userClientContext, true);

            // Chart properties are requested only when the caller asked for preloaded chart data;
            // otherwise null is passed to the context.
            string[] propertiesToLoad = null;
            if (arguments.PreloadDataForChart)
            {
                propertiesToLoad = this.GetPropertiesForChartBuilding();
            }
            GenerateReportScriptContext context = new GenerateReportScriptContext(argumentsLocal, items, userClientContext, executor.RunAs, propertiesToLoad);
            // Warnings go into the log before the thread starts, so they come before any script
            // output.
            if (warnings.Count > 0)
            {
                AddWarningsToExecutionLog(context.Items.GenerationLog, warnings.ToArray());
            }

            // Returns without waiting: the script fills items asynchronously, and the thread sets
            // Completed or Exception on the list when it ends.
            GenerateReportThread thread = new GenerateReportThread(scriptLocal, executor, context);
            thread.Start();

            return items;
        }

        #endregion

        #region IAdmReportGeneratorScript Members

        /// <summary>
        /// Gets or sets the script body.
        /// </summary>
        public string Script
        {
            get
            {
                return this.script;
            }
            set
            {
                this.script = value;
            }
        }

        /// <summary>
        /// Gets an object that determines credentials of the user who runs PowerShell script.
        /// </summary>
        public IAdmRunAs RunAs
        {
            get
            {
                // Reading RunAs creates the object if it does not exist. After that, runAs is no
                // longer null and Serialize writes any non-empty id it holds.
                return this.runAs ?? (this.runAs = new AdmRunScriptAs());
            }
        }

        /// <summary>
        /// Resolves the value references in the given script.
        /// </summary>
        /// <param name="argumentsArg">Report arguments</param>
        /// <param name="scriptArg">Script that should be processed</param>
        /// <param name="warningsArg">Service warning messages occured during resolving reference</param>
        /// <returns>The given script with references resolved</returns>
        public string ResolveValueReferencesInScript(IAdmReportArguments argumentsArg, string scriptArg, out string[] warningsArg)
        {
            // Stays null unless resolution produced at least one warning.
            warningsArg = null;

            if (argumentsArg == null)
            {
                throw new ArgumentNullException("argumentsArg");
            }

            // An empty script, a script with no reference delimiter, or a missing recipient all
            // return the input as is.
            if (string.IsNullOrEmpty(scriptArg) || !ValueReferenceExpression.ContainsValueReferencesDelimiter(scriptArg))
                return scriptArg;

            if (argumentsArg.Recipient == null)
                return scriptArg;

            ResolveValueReferenceContext valueReferenceContext = new ResolveReportValueReferenceContext(argumentsArg);

            ValueReferencesHelper vrHelper = new ValueReferencesHelper(
                Strings.ErrorInvalidReferenceInScriptTemplate,
                Strings.ErrorInvalidReferencesInScriptTemplate,
                Strings.ErrorEmptyScriptAfterResolvingReferencesTemplate);

            string result = vrHelper.ResolveValueReference(scriptArg, valueReferenceContext);
            string[] generatedWarnings = vrHelper.Warnings;
            if (generatedWarnings != null && generatedWarnings.Length > 0)
            {
                warningsArg = vrHelper.Warnings;
            }

            return result;
        }

        #endregion
        /// <summary>
        /// Clears the local data storage id on the report and commits just that attribute through
        /// SetInfoEx.
        /// </summary>
        internal static void CleanupDirectoryObject(IAdmTop report)
        {
            if (report == null)
                throw new ArgumentNullException("report");

            ((IADs)report).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "adm-LocalDataStorageId", null);
            report.SetInfoEx(new object[] { "adm-LocalDataStorageId" });
        }
        /// <summary>
        /// Runs one script execution on a dedicated background thread against a report context, and
        /// aborts the executor when the result list raises GenerationAborted.
        /// </summary>
        private class GenerateReportThread
        {
            private readonly Thread thread;
            private readonly AdmReportItemsWithAccessControl result;

            private readonly string script;
            private readonly ScriptExecutor executor;
            private readonly GenerateReportScriptContext context;

            public GenerateReportThread(string script, ScriptExecutor executor, GenerateReportScriptContext context)
            {
                if (executor == null)
                {
                    throw new ArgumentNullException("executor");
                }
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                this.script = script;
                this.executor = executor;
                this.context = context;

                // The cast throws if context.Items is another list type; GenerateCore always
                // passes an AdmReportItemsWithAccessControl.
                result = (AdmReportItemsWithAccessControl)context.Items;
                result.GenerationAborted += GenerationAbortedHandler;

                // A background thread does not keep the process alive if it is still running at
                // shutdown.
                thread = new Thread(ThreadProc)
                {
                    IsBackground = true,
                    Priority = ThreadPriority.Normal
                };
            }

            public void Start()
            {
                // A call while the thread is running is ignored.
                if (thread.IsAlive)
                    return;
                thread.Start();
            }

            private void ThreadProc()
            {
                // Forwards each execution event entry to the generation log; the handler is
                // removed in the finally block.
                EventHandler<ExecutionEventOccurEventArgs> handler = (source, args) =>
                {
                    context.Items.GenerationLog.Add(args.Entry);
                };
                context.ExecutionEventOccur += handler;

                try
                {
                    // The access-check timer starts before the script, so items queued during
                    // execution are processed periodically and not only at the end.
                    result.StartAccessCheckWatch();
                    executor.ExecuteScript(script, ReportStrings.GeneratorScriptName, context);
                }
                catch (Exception e)
                {
                    // A PipelineStoppedException after an abort is the expected result of Abort
                    // and is dropped. Every other exception is stored, and a PowerShell runtime or
                    // action-wrapper exception is replaced by UnwillingToPerformException carrying
                    // only its message.
                    if (!result.Aborted || !IsPipelineStoppedExceptionSafe(e))
                    {
                        result.Exception = IsExceptionSafe(e) ? e : new UnwillingToPerformException(e.Message);
                    }
                }
                finally
                {
                    // Stopping the watch flushes queued items before Completed is set, so readers
                    // of Completed see the list with those items already processed. A failure in
                    // these steps is stored as the result's exception.
                    try
                    {
                        context.ExecutionEventOccur -= handler;
                        result.StopAccessCheckWatch();
                        result.Completed = true;
                    }
                    catch (Exception e)
                    {
                        result.Exception = IsExceptionSafe(e) ? e : new UnwillingToPerformException(e.Message);
                    }
                }
            }

            /// <summary>
            /// Runs when the result list reports an aborted generation; the null-conditional call
            /// tolerates a missing executor.
            /// </summary>
            private void GenerationAbortedHandler(object sender, EventArgs args)
            {
                executor?.Abort();
            }
        }

        /// <summary>
        /// Returns false when the System.Management.Automation assembly cannot be loaded. The
        /// NoInlining helper keeps the type reference in a separate method, so the load failure is
        /// raised inside this try when that helper is compiled.
        /// </summary>
        private static bool IsPipelineStoppedExceptionSafe(Exception e)
        {
            try
            {
                return IsPipelineStoppedException(e);
            }
            catch (System.IO.FileNotFoundException)
            {
                // explicit link to the type deferred
                return false;
            }
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsPipelineStoppedException(Exception e)
        {
            return e is System.Management.Automation.PipelineStoppedException;
        }

        /// <summary>
        /// Returns false for ExecuteActionWrapperException and for PowerShell RuntimeException,
        /// including its subclasses. If the PowerShell assembly is not available, the runtime check
        /// is skipped and the exception counts as safe.
        /// </summary>
        private static bool IsExceptionSafe(Exception e)
        {           
            if (e is ExecuteActionWrapperException)
            {
                return false;
            }
           
            try
            {
                if (IsRuntimeException(e))
                {
                    return false;
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                // explicit link to the type deferred
                // ignore
            }

            return true;
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsRuntimeException(Exception e)
        {
            return e is System.Management.Automation.RuntimeException;
        }

        /// <summary>
        /// Item list that queues directory-object and approval-request items from a background
        /// producer. It passes them in batches through a ProcessSearchResultsAction command on a
        /// timer and adds the results to the collection.
        /// </summary>
        public class AdmReportItemsWithAccessControl : AdmListItems
        {
            /// <summary>
            /// While at least this many items are still queued after a batch run, the timer handler
            /// runs again at once instead of waiting for the next tick.
            /// </summary>
            private const int objectsToForceCheck = 10;     // Check for access will be launched when the list contains 10 new objects
            /// <summary>
            /// Batch size: for example, 450 queued items are processed as batches of 200, 200 and
            /// 50.
            /// </summary>
            private const int maxObjectsToProcessInPipeline = 200;     // Maximum objects that can be processed by the pipeline managers at a time
            /// <summary>
            /// Delay in milliseconds between the end of one timer run and the next tick.
            /// </summary>
            private const double timerIntervalMs = 300.0;
            private readonly IAdmObject recipient;

            /// <summary>
            /// Without arguments the recipient stays null, and batches are then added without
            /// running the command.
            /// </summary>
            public AdmReportItemsWithAccessControl(IAdmReportArguments args, ClientContext clientContext, bool pipelined)
                : base(clientContext, pipelined, args)
            {
                if (args != null)
                {
                    this.recipient = (IAdmObject)args.Recipient;
                }
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
            protected override bool AddCore(IAdmListItem item, IAdmSearchResult searchResult, Hashtable columnValues = null, IAdmListItemStyle itemStyle = null)
            {
                // Only items that have a search result and are of the directory-object or
                // approval-request type are queued. Returning true reports them as accepted even
                // though they enter the collection later; all other items go straight to the base
                // implementation.
                if (item != null && searchResult != null &&
                    (item.Type == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT || item.Type == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_APPROVALREQUEST))
                {
                    // search result to check access for will be removed later
                    lock (objectsToCheckSync)
                    {
                        this.objectsToCheck.Add(new ReportItemInfo(item, searchResult, columnValues, itemStyle));
                    }
                    return true;
                }

                return base.AddCore(item, searchResult, columnValues, itemStyle);
            }

            /// <summary>
            /// Read under the queue lock, because the script thread and the timer thread both
            /// change the queue.
            /// </summary>
            internal int ObjectsToCheckCount
            {
                get
                {
                    lock (objectsToCheckSync)
                    {
                        return objectsToCheck.Count;
                    }
                }
            }

            /// <summary>
            /// Guarded by timerSync; null before StartAccessCheckWatch and after
            /// StopAccessCheckWatch.
            /// </summary>
            private System.Timers.Timer timer;

            private List<ReportItemInfo> objectsToCheck = new List<ReportItemInfo>();
            private readonly object objectsToCheckSync = new object();
            private readonly object timerSync = new object();


            /// <summary>
            /// Throws InvalidOperationException if a watch is already running. With AutoReset false
            /// the timer fires once, and the Elapsed handler re-enables it, so runs never overlap.
            /// </summary>
            public void StartAccessCheckWatch()
            {
                lock (timerSync)
                {
                    if (timer != null)
                        throw new InvalidOperationException();

                    timer = new System.Timers.Timer(timerIntervalMs);
                    timer.Elapsed += AccessCheckTimer_Elapsed;
                    timer.AutoReset = false;
                    timer.Enabled = true;
                }
            }

            /// <summary>
            /// Runs under timerSync, so an Elapsed handler already in progress finishes first. A
            /// handler that runs later sees a null timer and does not re-enable it. The final
            /// ProcessPendingItems call flushes whatever is still queued.
            /// </summary>
            public void StopAccessCheckWatch()
            {
                System.Timers.Timer timerCopy;
                lock (timerSync)
                {
                    timerCopy = timer;
                    if (timerCopy != null)
                    {
                        timerCopy.Dispose();
                    }
                    timer = null;

                    ProcessPendingItems();
                }
            }

            /// <summary>
            /// The queue is swapped for a new empty list under the lock, so the script thread can
            /// keep queuing while this batch runs without the lock. If the list is aborted, the
            /// swapped-out items are dropped.
            /// </summary>
            private void ProcessPendingItems()
            {
                List<ReportItemInfo> objectsToCheckCopy;
                lock (objectsToCheckSync)
                {
                    if (objectsToCheck.Count == 0)
                    {
                        return;
                    }
                    objectsToCheckCopy = objectsToCheck;
                    objectsToCheck = new List<ReportItemInfo>();
                }
                if (objectsToCheckCopy.Count == 0)
                {
                    return;
                }

                if (Aborted)
                {
                    return;
                }

                // Reference equality gives each AdmSearchResult instance its own entry, even when
                // two instances would compare equal by value.
                IEqualityComparer<AdmSearchResult> comparer = ObjectReferenceEqualityComparer<AdmSearchResult>.Instance;
                Dictionary<AdmSearchResult, ReportItemInfo> resultsToItemsMap = null;

                AdmSearchResultCollection items = null;
                foreach (ReportItemInfo pair in objectsToCheckCopy)
                {
                    if (pair != null && pair.SearchResult != null)
                    {
                        if (resultsToItemsMap == null)
                        {
                            resultsToItemsMap = new Dictionary<AdmSearchResult, ReportItemInfo>(comparer);
                        }
                        if (items == null)
                        {
                            items = new AdmSearchResultCollection(AdmReportItemsWithAccessControl.maxObjectsToProcessInPipeline);
                        }

                        // Converts the interface value to the concrete type that both the batch
                        // collection and the map use as a key.
                        AdmSearchResult searchResult = AdmSearchResult.ToAdmSearchResult(pair.SearchResult);

                        items.Add(searchResult);
                        resultsToItemsMap[searchResult] = pair;

                        // A full batch is processed at once, and a fresh collection and map are
                        // created for the next queued item.
                        if (items.Count >= AdmReportItemsWithAccessControl.maxObjectsToProcessInPipeline)
                        {
                            this.ProcessItemsInPipeline(items, resultsToItemsMap);
                            items = null;
                            resultsToItemsMap = null;
                            if (this.Aborted)
                            {
                                return;
                            }
                        }
                    }
                }
                if (items != null)
                {
                    if (Aborted)
                    {
                        return;
                    }
                    this.ProcessItemsInPipeline(items, resultsToItemsMap);
                }
            }

            /// <summary>
            /// The batch goes through a ProcessSearchResultsAction command when a recipient exists.
            /// Each result still in the batch afterwards is then matched to its queued item by
            /// reference and added. Without a recipient every batch item is added unchanged.
            /// </summary>
            private void ProcessItemsInPipeline(AdmSearchResultCollection items, Dictionary<AdmSearchResult, ReportItemInfo> resultToItemMap)
            {
                if (items == null || items.Count == 0 || resultToItemMap == null)
                    return;

                if (this.recipient != null)
                {
                    ICommand command = new ProcessSearchResultsAction(this.recipient.ObjectInfo.ClientContext, false, items).ToCommand(this.recipient, CommandSender.Client, this.recipient.ObjectInfo.ClientContext);
                    PipelineProcessor.ProcessCommand(command, true);
                }

                List<ReportItemInfo> accessibleItemsInfo = new List<ReportItemInfo>();
                foreach (AdmSearchResult newResult in items)
                {
                    ReportItemInfo info = resultToItemMap[newResult];
                    // The queued item takes the batch's instance of the search result before it is
                    // added.
                    info.SearchResult = newResult;
                    accessibleItemsInfo.Add(info);
                }

                if (accessibleItemsInfo.Count > 0)
                {
                    this.AddItemsToCollection(accessibleItemsInfo);
                }
            }

            /// <summary>
            /// Null entries are skipped; each remaining item goes to the collection with its stored
            /// column values and style.
            /// </summary>
            private void AddItemsToCollection(List<ReportItemInfo> itemList)
            {
                if (itemList == null)
                    return;

                foreach (ReportItemInfo info in itemList)
                {
                    if (info != null)
                    {
                        AddItemToCollection(info.ReportItem, info.SearchResult, info.ColumnValues, info.Style);
                    }
                }
            }

            /// <summary>
            /// Holds timerSync for the whole run. It processes pending items, then repeats while at
            /// least objectsToForceCheck remain and the list is not aborted: 25 left means another
            /// pass, 9 left means returning until the next tick. The finally block re-arms the
            /// timer only if the watch has not been stopped.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
            private void AccessCheckTimer_Elapsed(object sender, ElapsedEventArgs args)
            {
                lock (this.timerSync)
                {
                    try
                    {
                        do
                        {
                            this.ProcessPendingItems();

                            lock (this.objectsToCheckSync)
                            {
                                if (this.objectsToCheck.Count < objectsToForceCheck)
                                {
                                    return;
                                }
                            }
                        } while (!this.Aborted);
                    }
                    finally
                    {
                        if (this.timer != null)
                        {
                            this.timer.Enabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds the arguments of a queued AddCore call until its batch is processed;
        /// ProcessItemsInPipeline replaces SearchResult with the batch's instance.
        /// </summary>
        public class ReportItemInfo 
        {
            private IAdmListItem reportItem;
            private IAdmSearchResult searchResult;
            private Hashtable columnValues;
            private IAdmListItemStyle style;

            public ReportItemInfo(IAdmListItem reportItem, IAdmSearchResult searchResult, Hashtable columnValues, IAdmListItemStyle style)
            {
                this.reportItem = reportItem;
                this.searchResult = searchResult;
                this.columnValues = columnValues;
                this.style = style;
            }

            internal IAdmListItem ReportItem
            {
                get
                {
                    return reportItem;
                }
                set
                {
                    reportItem = value;
                }
            }

            internal IAdmSearchResult SearchResult
            {
                get
                {
                    return searchResult;
                }
                set
                {
                    searchResult = value;
                }
            }

            internal Hashtable ColumnValues
            {
                get
                {
                    return columnValues;
                }
                set
                {
                    columnValues = value;
                }
            }

            internal IAdmListItemStyle Style
            {
                get
                {
                    return style;
                }
                set
                {
                    style = value;
                }
            }
        }
    }
}
