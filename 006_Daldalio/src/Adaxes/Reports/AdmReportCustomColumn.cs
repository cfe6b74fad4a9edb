/*
 * Defines a report column whose per-row values come from a text template with value references,
 * from a PowerShell script, or from nothing, and reads and writes its settings as XML.
 * GenerateValues chooses the path from ValueGenerationType. The template path fetches object
 * classes, resolves the referenced names per object type, fetches those columns, then resolves and
 * converts the template row by row. The script path wraps the script in a loop over the item IDs
 * and collects per-item results from a context object. The scriptModified flag blocks script
 * generation between a Script assignment and NotifyLoadedOrSaved; TestScript lifts it temporarily
 * to run one object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Scripting;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Strings = Daldalio.Adaxes.Resources.Strings;
using AdsiStrings = Daldalio.Adaxes.Adsi.Resources.AdsiStrings;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports
{
	/// <summary>
	/// A report custom column.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class AdmReportCustomColumn : AdmMarshalByRefObject, IReportCustomColumn, IAdmReportCustomColumn, System.Xml.Serialization.IXmlSerializable
	{
		/// <summary>
		/// The version of xml now supported.
		/// </summary>
		private const string currentXmlVersion = "1.0";

		// XML tag and attribute names for this custom column.
		private const string xmlAttributeId = "columnId";
		private const string xmlAttributeDisplayName = "displayName";
		private const string xmlAttributeType = "type";
		private const string xmlAttributeValueGenerationType = "valueGenerationType";
		private const string xmlElementTemplate = "template";
		private const string xmlElementScript = "script";

		/// <summary>
		/// Initializes a new instance of the AdmReportCustomColumn class.
		/// </summary>
		public AdmReportCustomColumn()
		{
			// The "B" format gives a braces-enclosed GUID. ReadXml replaces this ID with the
			// stored one.
			this.id = Guid.NewGuid().ToString("B");
		}


		/// <summary>
		/// Gets or sets the column id.
		/// </summary>
		public string ID
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}
		private string id;

		/// <inheritdoc/>
		public String DisplayName
		{
			get
			{
				return this.displayName;
			}
			set
			{
				this.displayName = value;
			}
		}
		/// <summary>
		/// Defaults to empty rather than null; both generation paths then fall back to ID when
		/// naming the column.
		/// </summary>
		private String displayName = String.Empty;

		/// <inheritdoc/>
		public ADM_REPORTCUSTOMCOLUMNTYPE_ENUM Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}
		private ADM_REPORTCUSTOMCOLUMNTYPE_ENUM type;

		/// <inheritdoc/>
		public ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM ValueGenerationType
		{
			get
			{
				return this.valueGenerationType;
			}
			set
			{
				this.valueGenerationType = value;
			}
		}

		/// <summary>
		/// A new column generates values from its template until told otherwise.
		/// </summary>
		private ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM valueGenerationType = ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_TEMPLATE;

		/// <inheritdoc/>
		public String Template
		{
			get
			{
				return this.template;
			}
			set
			{
				this.template = value;
			}
		}
		private String template;
		
		/// <summary>
		/// Gets or sets the column script.
		/// </summary>
		public String Script
		{
			get
			{
				return this.script;
			}
			set
			{
				this.script = value;
				// Any assignment marks the script as unsaved, even of identical text. ReadXml also
				// goes through this setter, so a freshly read column stays blocked until
				// NotifyLoadedOrSaved is called.
				this.scriptModified = true;
			}
		}
		private String script;
		/// <summary>
		/// While true, GenerateValues refuses script generation. ResolveValueReferences copies it
		/// onto clones, and TestScript clears it only for the duration of one run.
		/// </summary>
		private bool scriptModified;

		/// <summary>
		/// Gets the object that defines the credentials to be used for column script execution.
		/// </summary>
		/// <value>The object that defines the credentials to be used for column script execution.</value>
		public IAdmRunAs RunScriptAs
		{
			get
			{
				// Created on first access, so WriteXml calls ApplyChanges only for columns whose
				// credentials were touched. GenerateValuesBasedOnScript reads the field directly
				// and may pass null.
				if (this.runAs == null)
				{
					this.runAs = new AdmRunScriptAs();
				}
				return this.runAs;
			}
		}
		
		/// <summary>
		/// AdmReportCustomColumn RunScriptAs attribute.
		/// </summary>
		private AdmRunScriptAs runAs;

		/// <inheritdoc/>
		public object TestScript(IAdmReportArguments argumentsArg, IAdmTop objectArg, out IAdmOperationInfo operationInfoArg)
		{
			// Checks that the caller may modify the report's custom columns. It then resolves
			// recipient references and runs the script for exactly one object. Script errors are
			// thrown, and resolution warnings and the data retrieval log are returned in
			// operationInfoArg.
			if (argumentsArg == null)
				throw new ArgumentNullException("argumentsArg");
			if (objectArg == null)
				throw new ArgumentNullException("objectArg");
			
			//check that account running script has permission to run script:
			IAdmObject admObject = (IAdmObject) objectArg;
			// The caller's identity comes from the object under test; without one there is no
			// account to check permissions for.
			ClientContext currentAccount = admObject.ObjectInfo.ClientContext;
			if (currentAccount == null)
				throw new InvalidOperationException();
			
			// The report is bound with the caller's context, so PropertiesAllowedToModify reflects
			// that caller's rights.
			IAdmReport report = (IAdmReport) AdmObjectBinder.BindToObject(AdmSearchResult.ToAdmSearchResult(ReportQueries.FindReportById(argumentsArg.ReportId, true)), currentAccount, true);
			object[] allowedProperties = (object[]) ((IAdmAllowedOperationsInfo)report).PropertiesAllowedToModify;
			
			const string modifyScriptPermissionName = "adm-ReportCustomColumns";
			bool hasModifyReportPermission = false;
			// Permission is granted only if the allowed list contains adm-ReportCustomColumns,
			// compared case-insensitively; empty names are skipped.
			foreach (string propertyName in allowedProperties)
			{
				if (!string.IsNullOrEmpty(propertyName) && StringComparer.OrdinalIgnoreCase.Equals(propertyName, modifyScriptPermissionName))
				{
					hasModifyReportPermission = true;
					break;
				}
			}
			if (!hasModifyReportPermission)
			{
				throw new DirectoryComException(ReportStrings.ErrorNoPermissionsToRunCustomCommandScript,
					ComHresult.FromWin32(5 /* ERROR_ACCESS_DENIED */));
			}

			//resolve value references if testing for inherited report
			string[] resolveingWarnings;
			// With no recipient, or nothing to resolve, this returns the column itself rather than
			// a copy.
			IAdmReportCustomColumn columnToRun = ResolveValueReferences(argumentsArg, out resolveingWarnings);

			// Forces script generation, so a template-based column is still tested through its
			// script.
			columnToRun.ValueGenerationType = ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_SCRIPT; //test only script
			
			//create client context for recipient user
			ClientContext recipientForResults = null;
			if (argumentsArg.Recipient != null)
			{
				// Item data and permission checks in the list then run as the report recipient,
				// not the caller.
				recipientForResults = AdsiHelper.CreateUserClientContext((IAdmObject) argumentsArg.Recipient);
			}
			// We pass here independent customer instance to make sure
			// All operations and permission checks would be performed on behalf
			// of report recepient.
			AdmListItems listItems = new AdmListItems(recipientForResults, admObject.Pipelined, argumentsArg);
			
			// A search result with only the path, objectClass and objectGuid stands for the tested
			// object, so the list holds a single item.
			AdmSearchResult searchResult = new AdmSearchResult(admObject.ObjectInfo.Path);
			searchResult.AddEx("objectClass", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, admObject.Get("objectClass"));
			searchResult.AddEx("objectGuid", ADSTYPEENUM.ADSTYPE_OCTET_STRING, admObject.Get("objectGuid"));
			listItems.Add(searchResult);
			
			int[] itemIds = listItems.GetAllItemIDs(false);
				
			IReportCustomColumn script = columnToRun as IReportCustomColumn;
			if (script == null)
			{
				throw new InvalidCastException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ReportStrings.ErrorCantCastReportCustomColumnTemplate, typeof(IReportCustomColumn)));
			}
			
			AdmReportCustomColumn admReportCustomColumn = script as AdmReportCustomColumn;
			 
			// The flag is saved and cleared, so GenerateValues does not reject an unsaved script
			// under test. The finally block restores it even when the script throws.
			bool prevTestModifiedValue = scriptModified;
			object[] result;
			
			try
			{
				if (admReportCustomColumn != null)
				{
					prevTestModifiedValue = admReportCustomColumn.scriptModified;
					admReportCustomColumn.scriptModified = false;
				}
				// Passing true makes script failures reach the tester as exceptions instead of
				// only being logged.
				result = script.GenerateValues(itemIds, listItems, argumentsArg, true);
			}
			finally
			{
				if (admReportCustomColumn != null)
				{
					admReportCustomColumn.scriptModified = prevTestModifiedValue;
				}
			}

			// One item went in, so anything other than one value means generation did not behave
			// as expected.
			if (result.Length != 1)
			{
				throw new InvalidOperationException();
			}

			AdmOperationInfo operationInfo = new AdmOperationInfo(string.Format(System.Globalization.CultureInfo.InvariantCulture, ReportStrings.OperationNameRunScriptTemplate, this.DisplayName), null, true);
			
			//add warnings if any
			if (resolveingWarnings != null && resolveingWarnings.Length > 0)
			{
				// Each resolution warning becomes a warning entry with code 1, ahead of the copied
				// retrieval log entries.
				foreach (string warning in resolveingWarnings)
				{
					AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(1, MessageType.Warning, warning);
					operationInfo.ExecutionLog.Add(logEntry);
				}
			}

			//add logs if any
			IAdmExecutionLogEntryCollection executionLog = listItems.DataRetrievalLog;
			if (executionLog != null && executionLog.Count > 0)
			{
				listItems.DataRetrievalLog.CopyTo(operationInfo.ExecutionLog);
			}

			operationInfoArg = operationInfo;
			// The single generated value is returned; warnings and log travel in operationInfoArg.
			return result[0];
		}

		/// <inheritdoc/>
		public IAdmReportCustomColumn ResolveValueReferences(IAdmReportArguments argumentsArg, out string[] warningsArg)
		{
			// Only AdmReportArguments is accepted. warningsArg stays null whenever no resolution
			// takes place.
			if (argumentsArg == null)
			{
				throw new ArgumentNullException("argumentsArg");
			}

			if (!(argumentsArg is AdmReportArguments))
			{
				throw new InvalidCastException();
			}

			warningsArg = null;
			
			if (argumentsArg.Recipient == null)
			{
				return this;
			}

			// Returns the column unchanged unless it is script-based and its script contains the
			// value reference delimiter.
			if (ValueGenerationType != ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_SCRIPT ||
				!ValueReferenceExpression.ContainsValueReferencesDelimiter(this.Script))
			{
				return this;
			}

			// A copy receives the resolved script, so this column's Script and flag are left as
			// they were.
			AdmReportCustomColumn newReportColumn = (AdmReportCustomColumn)this.MemberwiseClone(false);
			var context = ResolveReportValueReferenceContext.CreateForPowerShell(argumentsArg);
			ValueReferencesHelper helper = new ValueReferencesHelper(
				Resources.Strings.ErrorInvalidReferenceInScriptTemplate,
				Resources.Strings.ErrorInvalidReferencesInScriptTemplate,
				Resources.Strings.ErrorEmptyScriptAfterResolvingReferencesTemplate);

			// Assigning Script on the clone sets its flag to true. The next line puts back this
			// column's flag, so a saved column's resolved copy can still run.
			newReportColumn.Script = helper.ResolveValueReference(this.Script, context);
			newReportColumn.scriptModified = this.scriptModified;
			warningsArg = helper.Warnings;
			
			return newReportColumn;
		}

		/// <inheritdoc/>
		public object[] GenerateValues(int[] itemIDsArg, IAdmListItems itemsArg, IAdmReportArguments argumentsArg, bool throwExceptionArg)
		{
			// An empty ID array returns early, before itemsArg is checked, so null items are
			// accepted in that case.
			if (itemIDsArg == null)
				throw new ArgumentNullException("itemIDsArg");
			if (itemIDsArg.Length == 0)
				return Array.Empty<object>();
			if (itemsArg == null)
				throw new ArgumentNullException("itemsArg");

			if (this.ValueGenerationType == ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_SCRIPT)
			{
				// Script generation is blocked until the script has been loaded or saved.
				if (scriptModified)
					throw new InvalidOperationException(ReportStrings.ErrorReportColumnScriptModified);

				return GenerateValuesBasedOnScript(itemIDsArg, itemsArg, argumentsArg, throwExceptionArg);
			}
			else if (this.ValueGenerationType == ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_TEMPLATE)
				return GenerateValuesBasedOnTemplate(itemIDsArg, itemsArg, argumentsArg);
			else if (this.ValueGenerationType == ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_NONE)
				return new object[itemIDsArg.Length];
			else
				throw new ArgumentException(ReportStrings.ErrorUnknownColumnValueGenerationType);
		}

		private object[] GenerateValuesBasedOnTemplate(int[] itemIDs, IAdmListItems items, IAdmReportArguments arguments)
		{
			// Results line up with itemIDs by index. Rows whose search result is null or skipped
			// stay null.
			object[] result = new object[itemIDs.Length];
			// An empty or null template gives all nulls.
			if (String.IsNullOrEmpty(Template))
				return result;
			
			// Here the template text is returned as is for every row, without conversion to the
			// column Type. For example, "Active" gives "Active" in each row.
			if (!ValueReferenceExpression.ContainsValueReferencesDelimiter(Template))
			{
				//template does not contain value references, this speed-ups generation of values
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = Template;
				}
				return result;
			}

			ValueReferenceExpression expression = new ValueReferenceExpression(Template);
			// Case-insensitive, so "Name" and "name" are resolved once.
			HashSet<string> usedPropertyNameOrAlias = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (ValueReference reference in expression.FindAllValueReferences())
			{
				usedPropertyNameOrAlias.Add(reference.PropertyNameOrAlias);
			}

			// Get object classes for each found object
			IAdmSearchResult[] classSearchResults = items.GetColumnValues(itemIDs, new object[] {"objectClass"});

			// Find for all object types a set of aliases
			HashSet<string> objectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (IAdmSearchResult classResult in classSearchResults)
			{
				if (classResult != null)
				{
					objectTypes.Add(classResult.ObjectType);
				}
			}
			
			HashSet<string> ldapNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (string objectType in objectTypes)
			{
				// Aliases are resolved once per object type, since their meaning depends on the
				// class. For two types and three aliases this makes six resolutions, and the set
				// merges duplicates.
				IPropertyAliasResolver propertyResolver = new SchemaBasedPropertyAliasResolver(
					objectType,
					ServiceDirectorySchemaProvider.Schema,
					AttributeAliasCache.Instance.GetAttributeAliases());

				foreach (string alias in usedPropertyNameOrAlias)
				{
					string ldapName = propertyResolver.Resolve(alias);
					
					ldapNames.Add(ldapName);
				}
			}

			// objectClass is already held in classSearchResults and is not fetched again.
			ldapNames.Remove("objectClass");

			//Reference property can be as Alias not ldapName  we should not query Adsi search result property for Alias
			string[] allParameterNames = arguments.GetAllParameterNames(false);
			bool isNeedToRefreshClassSearchResult = false;
			// Names that match report parameters are resolved from the arguments, not from search
			// results, so they are not fetched. Their presence also lets otherwise empty rows be
			// resolved later.
			foreach (string propertyName in allParameterNames)
			{
				if (ldapNames.Remove(propertyName))
				{
					isNeedToRefreshClassSearchResult = true;
				}
			}

			IAdmSearchResult[] searchResults;
			// With nothing left to fetch, the class results double as the data for resolution.
			if (ldapNames.Count == 0)
			{
				searchResults = classSearchResults;
			}
			else
			{
				object[] ldapNamesArray = new object[ldapNames.Count];
				int newIndex = 0;
				foreach (string propertyName in ldapNames)
				{
					ldapNamesArray[newIndex++] = propertyName;
				}
				// The second fetch is for the same item IDs, so its array is matched to
				// classSearchResults index by index.
				searchResults = items.GetColumnValues(itemIDs, ldapNamesArray);

				for (int i = 0; i < classSearchResults.Length; i++)
				{
					IAdmSearchResult newResult = searchResults[i];
					
					if (newResult == null || !newResult.ContainsProperty("objectClass"))
					{
						// We do not want to make another server call because Results of the report
						// Is calculated using cached value. This could lead to inconsistency.
						// E.g. two objects with single refresh attribute will give 
						// different object classes. 
						IAdmSearchResult oldResult  = classSearchResults[i];
						if (oldResult != null && oldResult.ContainsProperty("objectClass"))
						{
							IAdmSearchResultProperty property = oldResult.GetPropertyByName("objectClass");
							if (newResult == null)
							{
								// A row missing from the second fetch gets a new result carrying
								// just the objectClass taken from the first fetch.
								newResult = new AdmSearchResult();
								searchResults[i] = newResult;
							}
							newResult.Add(property);
						}
					}
				}

				string[] oldColumnNames = ldapNamesArray.Cast<string>().ToArray();
				foreach (IAdmSearchResult searchResult in searchResults)
				{
					if (searchResult != null)
					{
						// Rows get empty values for requested columns they lack, so every row
						// exposes the same set of column names.
						searchResult.AddEmptyValuesForNonExistingProperties(oldColumnNames, false);
					}
				}
			}

			SearchResultReportValueRetriever retriever = new SearchResultReportValueRetriever(arguments);
			
			// Braces in the name are doubled before it is put into the error messages; for
			// example, "Cost {EU}" becomes "Cost {{EU}}".
			string templateName = string.IsNullOrEmpty(this.DisplayName) ? this.ID : this.DisplayName;
			templateName = templateName.Replace("{", "{{");
			templateName = templateName.Replace("}", "}}");
			
			string invalidPropertyErrorMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.Strings.ErrorInvalidReferenceInColumnValueTemplate, templateName);
			string invalidPropertiesErrorMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.Strings.ErrorInvalidReferencesInColumnValueTemplate, templateName);

			ValueReferencesHelper helper = new ValueReferencesHelper(invalidPropertyErrorMessage, invalidPropertiesErrorMessage, null);

			// Cache to store resolve contexts for different object types
			Dictionary<string, ResolveValueReferenceContext> contextCache = new Dictionary<string, ResolveValueReferenceContext>(StringComparer.OrdinalIgnoreCase);
			// Warnings are logged at most once, from the first row that produces any, so repeated
			// rows do not duplicate them.
			bool helperWarningsExtracted = false;
			for (int i = 0; i < searchResults.Length; i++)
			{
				IAdmSearchResult searchResult = searchResults[i];
				if (searchResult != null)
				{
					// Rows with no properties stay null, unless the template refers to report
					// parameters that can resolve without row data.
					if (searchResult.Count != 0 || isNeedToRefreshClassSearchResult)
					{
						retriever.SearchResult = searchResult;
						ResolveValueReferenceContext context;
						string objectType = searchResult.ObjectType;
						if (contextCache.ContainsKey(objectType))
						{
							context = contextCache[objectType];
						}
						else
						{
							IPropertyAliasResolver propertyResolver = new SchemaBasedPropertyAliasResolver(
								objectType,
								ServiceDirectorySchemaProvider.Schema,
								AttributeAliasCache.Instance.GetAttributeAliases());
							context = new ResolveReportValueReferenceContext(arguments, propertyResolver, retriever);
							contextCache[objectType] = context;
						}

						string templateResult = helper.ResolveValueReference(Template, context);
						if (!helperWarningsExtracted)
						{
							if (helper.Warnings != null && helper.Warnings.Length > 0)
							{
								foreach (string warning in helper.Warnings)
								{
									AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(1, MessageType.Warning, warning);
									items.DataRetrievalLog.Add(logEntry);
								}
								helperWarningsExtracted = true;
							}
						}

						try
						{
							// A conversion failure is logged as a warning and leaves this row
							// null; the other rows continue.
							result[i] = ConvertFromString(templateResult);
						}
						catch (Exception e)
						{
							AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(1, MessageType.Warning, e.Message);
							items.DataRetrievalLog.Add(logEntry);
							result[i] = null;
						}
					}
				}
			}

			return result;
		}
		
		/// <summary>
		/// Builds a PowerShell loop around the script and runs it once for all items. Values come
		/// from the context's Results array, indexed like itemIDs.
		/// </summary>
		private object[] GenerateValuesBasedOnScript(int[] itemIDs, IAdmListItems items, IAdmReportArguments arguments, bool throwException)
		{
			if (arguments == null)
				throw new ArgumentNullException("arguments");

			// An empty script gives one null per item without starting PowerShell.
			if (String.IsNullOrEmpty(Script))
				return new object[itemIDs.Length];
			
			ScriptExecutor executor = ScriptExecutor.GetExecutor(ADM_SCRIPTTYPE_ENUM.ADM_SCRIPTTYPE_POWERSHELL);
			// Credentials come from the runAs field, which is null if RunScriptAs was never read.
			executor.RunAs = AdmRunScriptAs.GetNetworkCredential(this.runAs);
			
			
			//create client context for recipient user
			ClientContext recipientClientContext = null;
			if (arguments.Recipient != null)
			{
				// The recipient context is passed to the script context, so the script's data
				// access runs on the recipient's behalf.
				recipientClientContext = AdsiHelper.CreateUserClientContext((IAdmObject) arguments.Recipient);
			}

			ReportCustomColumnScriptContext context = new ReportCustomColumnScriptContext(
				items, arguments, recipientClientContext, executor.RunAs,
				this.ID, this.DisplayName, this.Type, itemIDs);
			
			// Events raised while the script runs are copied into the list's retrieval log. The
			// handler is removed in finally so the context stops writing to it after the run.
			EventHandler<ExecutionEventOccurEventArgs> eventHandler =
				(_, args) =>
					{
						items.DataRetrievalLog.Add(args.Entry);
					};
			
			context.ExecutionEventOccur += eventHandler;

			string templateName = string.IsNullOrEmpty(this.DisplayName) ? this.ID : this.DisplayName;
			string scriptName = string.Format(
				System.Globalization.CultureInfo.CurrentCulture,
				ReportStrings.GenerateColumnValueScriptNameTemplate,
				templateName);
			
			System.Text.StringBuilder commandTextBuilder = new System.Text.StringBuilder();

			// For ItemIDs [7, 9] the script body runs twice, with ItemID set to 7 and then 9.
			// Value is reset to $null on each pass, so a script that sets nothing yields null
			// instead of the previous item's value.
			commandTextBuilder.AppendLine("for ($i = 0; $i -lt $Context.ItemIDs.Length; $i++) {");
			commandTextBuilder.AppendLine("$Context.ItemID = $Context.ItemIDs[$i]");
			commandTextBuilder.AppendLine("$Context.Value = $null");
			commandTextBuilder.AppendLine(script);
			commandTextBuilder.AppendLine("$Context.Results[$i] = $Context.Value");
			commandTextBuilder.AppendLine("}");

			try
			{
				executor.ExecuteScript(commandTextBuilder.ToString(), scriptName, context);
			}
			catch (Exception e)
			{
				// When throwing is off, an error is logged only if the log holds no error yet, and
				// the partly filled Results are returned.
				if (throwException)
				{
					throw;
				}
				else if (items.DataRetrievalLog.FirstErrorEntry == null)
				{
					AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(ExceptionHelper.ExtractHResult(e), MessageType.Error, e.Message, this.DisplayName);
					items.DataRetrievalLog.Add(logEntry);
				}
			}
			finally
			{
				context.ExecutionEventOccur -= eventHandler;
			}

			return context.Results;
		}
		
		/// <summary>
		/// Empty or null text becomes null. Number, date, timestamp and boolean columns are parsed
		/// through their directory syntax, and other column types keep the text unchanged.
		/// </summary>
		private object ConvertFromString(string value)
		{
			if (String.IsNullOrEmpty(value))
				return null;

			Syntax syntax;
			Type type;
			switch (this.Type)
			{
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_NUMBER:
					syntax = Syntax.Int32;
					type = typeof(int);
					break;
					
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_DATETIME:
					syntax = Syntax.Date;
					type = typeof(DateTime);
					break;
					
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_TIMESTAMP:
					syntax = Syntax.Timestamp;
					type = typeof(long);
					break;
					
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_BOOL:
					syntax = Syntax.Boolean;
					type = typeof(bool);
					break;
				
				default:
					return value;
				
			}
			
			try
			{
				return syntax.FromAny(value, LocalizationContext.Current);
			}
			catch (Exception originalException)
			{
				// For number columns, text the Int32 syntax rejects but Decimal.TryParse accepts
				// is returned as a decimal. For example, "12.5" gives 12.5m, while "abc" raises a
				// FormatException naming the value and target type.
				decimal decimalValue;
				if (Type == ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_NUMBER &&
					Decimal.TryParse(value, out decimalValue))
				{
					return decimalValue;
				}
				
				throw new FormatException(string.Format(System.Globalization.CultureInfo.CurrentCulture, AdsiStrings.ErrorValueCanNotBeConvertedTypeTemplate, value, type), originalException);
			}
		}

		#region IReportCustomColumn implementation
		/// <inheritdoc/>
		public void NotifyLoadedOrSaved()
		{
			// Clears the unsaved-script flag, allowing GenerateValues to run the script again.
			this.scriptModified = false;
		}
		#endregion

		#region IXmlSerializable implementation

		/// <inheritdoc/>
		public System.Xml.Schema.XmlSchema GetSchema()
		{
			// Returning null is what IXmlSerializable expects when no schema is supplied.
			return null;
		}

		/// <inheritdoc/>
		public void ReadXml(System.Xml.XmlReader reader)
		{
			// The reader must be positioned on the column element, whose attributes are read
			// first.
			if (reader == null)
				throw new ArgumentNullException("reader");

			if (reader.NodeType != System.Xml.XmlNodeType.Element)
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");

			this.id = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeId, null, true);
			this.displayName = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeDisplayName, null, true);

			int type = XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeType, null, true);
			// Stored integers are checked against the enum before the cast, so an out-of-range
			// value throws instead of producing an undefined type.
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_REPORTCUSTOMCOLUMNTYPE_ENUM), type);
			this.type = (ADM_REPORTCUSTOMCOLUMNTYPE_ENUM) type;
			
			int valueGenerationType = XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeValueGenerationType, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM), valueGenerationType);
			this.valueGenerationType = (ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM) valueGenerationType;

			// ReadToFollowing moves forward in document order, so template must come before
			// script, matching the order WriteXml uses.
			reader.ReadToFollowing(xmlElementTemplate);
			this.template = reader.ReadString();
			reader.ReadToFollowing(xmlElementScript);
			this.Script = reader.ReadString();
		}

		/// <inheritdoc/>
		public void WriteXml(System.Xml.XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			// The version attribute is written first, ahead of the column's own attributes.
			XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);
			
			writer.WriteAttributeString(xmlAttributeId, this.id);
			writer.WriteAttributeString(xmlAttributeDisplayName, this.displayName);
			XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeType, null, (int) this.type);
			XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeValueGenerationType, null, (int) this.valueGenerationType);
			writer.WriteElementString(xmlElementTemplate, this.template);
			writer.WriteElementString(xmlElementScript, this.script);

			// ApplyChanges is called only when RunScriptAs has been accessed on this instance.
			if (this.runAs != null)
			{
				this.runAs.ApplyChanges();
			}
		}
		#endregion
	}
}
