/*
 * Describes which directory objects a report covers and turns that description into a configured
 * DirectorySearcher. Settings live in the fields below and round-trip through ReadXml and
 * WriteXml, which rely on the same fixed order of child elements. ResolveValueReferences returns a
 * copy whose templates are expanded against report arguments, and it collects any warnings.
 * CreateSearcher builds a paged subtree searcher and gathers the properties to load from the
 * requested columns. It then uses GetBaseObjectsInfo to turn the specific object or the
 * BaseObjects list into deduplicated entries, and the scope type picks the Init*Searcher helper
 * that sets the base path, scope, criteria or a GUID-based result source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Strings = Daldalio.Adaxes.Resources.Strings;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Reports
{
  [ComVisible(true)]
  public class AdmReportScope : AdmMarshalByRefObject, IReportScope, IAdmReportScope, System.Xml.Serialization.IXmlSerializable
  {
    #region Private nested classes

    /// <summary>
    /// Pairs a binding path with the search scope for one base object. Path can be changed because
    /// InitLocationSearcher replaces it with the path returned by binding or with a path that names
    /// a server; Scope is fixed when the object is built.
    /// </summary>
    private class BaseObjectInfo
    {
      private AdsPath path;
      private readonly ADS_SCOPEENUM scope;

      public BaseObjectInfo(AdsPath path, ADS_SCOPEENUM scope)
      {
        this.path = path;
        this.scope = scope;
      }

      public AdsPath Path
      {
        get
        {
          return path;
        }
        
        set
        {
          path = value;
        }
      }

      public ADS_SCOPEENUM Scope
      {
        get
        {
          return scope;
        }
      }
    }
    #endregion

    #region Constants

    /// <summary>
    /// Written as the version attribute by WriteXml before any other attribute.
    /// </summary>
    private const string currentXmlVersion = "1.0";
    private const string xmlAttributeId = "scopeId";
    private const string xmlAttributeType = "type";
    private const string xmlAttributeTitle = "title";
    private const string xmlAttributeListItemText = "listItemText";
    private const string xmlAttributeUseSpecificBaseObject = "useSpecificBaseObject";
    private const string xmlAttributeAllowSelectingBaseObject = "allowSelectingBaseObject";
    private const string xmlAttributeUseByDefault = "useByDefault";
    private const string xmlElementSpecificBaseObject = "specificBaseObject";
    private const string xmlElementPredefinedBaseObjects = "predefinedBaseObjects";
    private const string xmlElementBaseObject = "baseObject";
    private const string xmlElementBaseObjects = "baseObjects";
    private const string xmlElementIncludeOptions = "includeOptions";
    #endregion

    #region Private fields

    /// <summary>
    /// Defaults to a new GUID in "B" format, which wraps the hex digits in braces. ReadXml and the
    /// ID setter replace it.
    /// </summary>
    private string id;
    private ADM_REPORTSCOPETYPE_ENUM type;
    private string title = string.Empty;
    private string listItemText = string.Empty;
    private IAdmObjectReference specificBaseObject;
    /// <summary>
    /// When true, GetBaseObjectsInfo uses specificBaseObject as the only base object, and the copy
    /// made by ResolveValueReferences drops predefinedBaseObjects and selectObjectParams.
    /// </summary>
    private bool useSpecificBaseObject = false;
    /// <summary>
    /// Serialized under predefinedBaseObjects. CreateSearcher takes its targets from baseObjects or
    /// from the specific object, not from this array.
    /// </summary>
    private IAdmReportPredefinedObject[] predefinedBaseObjects;
    private bool allowSelectingBaseObject = true;
    /// <summary>
    /// The list that GetBaseObjectsInfo turns into search targets when no specific object is used.
    /// If it is null, CreateSearcher builds a searcher that returns no results.
    /// </summary>
    private IAdmReportPredefinedObject[] baseObjects;
    /// <summary>
    /// May be null on a copy made by ResolveValueReferences. The ParametersForBaseObjectSelection
    /// getter then builds fresh defaults for the type.
    /// </summary>
    private AdmSelectObjectParameters selectObjectParams;
    /// <summary>
    /// Its Scope is copied into every BaseObjectInfo. That scope decides whether a base object is
    /// searched as a subtree or one level deep, and which GUID attribute
    /// InitGuidAttributeBasedSearcher reads.
    /// </summary>
    private AdmReportScopeIncludeOptions includeOptions = new AdmReportScopeIncludeOptions();
    private bool useByDefault = false;
    #endregion

    #region Public constructors

    public AdmReportScope(ADM_REPORTSCOPETYPE_ENUM type)
    {
      this.type = type;
      // Location scopes default to subtree and every other type to one level. For example, a
      // group-members scope starts by reading the direct-members attribute rather than the
      // transitive one.
      this.includeOptions.Scope = (this.type == ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION) ? ADS_SCOPEENUM.ADS_SCOPE_SUBTREE : ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
      // Must follow the type assignment, because CreateSelectObjectParams picks its criteria from
      // this.Type.
      this.selectObjectParams = this.CreateSelectObjectParams();
      this.id = Guid.NewGuid().ToString("B");
    }
    #endregion

    #region Public properties

    public string ID
    {
      get
      {
        return id;
      }

      set
      {
        id = value;
      }
    }

    public ADM_REPORTSCOPETYPE_ENUM Type
    {
      get
      {
        return type;
      }
    }

    public string Title
    {
      get
      {
        return title;
      }

      set
      {
        title = value;
      }
    }

    public string ListItemText
    {
      get
      {
        return listItemText;
      }

      set
      {
        listItemText = value;
      }
    }

    public IAdmObjectReference SpecificBaseObject
    {
      get
      {
        return specificBaseObject;
      }

      set
      {
        specificBaseObject = value;
      }
    }

    public bool UseSpecificBaseObject
    {
      get
      {
        return useSpecificBaseObject;
      }

      set
      {
        useSpecificBaseObject = value;
      }
    }

    public IAdmReportPredefinedObject[] PredefinedBaseObjects
    {
      get
      {
        return predefinedBaseObjects;
      }

      set
      {
        predefinedBaseObjects = value;
      }
    }

    public bool AllowSelectingBaseObject
    {
      get
      {
        return allowSelectingBaseObject;
      }

      set
      {
        allowSelectingBaseObject = value;
      }
    }

    /// <summary>
    /// Getter rebuilds the defaults for the scope type whenever the field is null. WriteXml reads
    /// through this property, so it never serializes null parameters.
    /// </summary>
    public IAdmSelectObjectParameters ParametersForBaseObjectSelection
    {
      get
      {
        return this.selectObjectParams ?? (this.selectObjectParams = this.CreateSelectObjectParams());
      }

      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }

        // Stores the concrete form returned by the conversion, not necessarily the passed
        // instance.
        this.selectObjectParams = AdmSelectObjectParameters.ToAdmSelectObjectParameters(value);
      }
    }

    /// <summary>
    /// No setter exists: callers change the returned object in place, and ReadXml swaps in a new
    /// instance.
    /// </summary>
    public IAdmReportScopeIncludeOptions IncludeOptions
    {
      get
      {
        return this.includeOptions;
      }
    }

    public bool UseByDefault
    {
      get
      {
        return this.useByDefault;
      }

      set
      {
        this.useByDefault = value;
      }
    }

    public IAdmReportPredefinedObject[] BaseObjects
    {
      get { return this.baseObjects; }
      set { this.baseObjects = value; }
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Only creates an entry; the caller must put it into BaseObjects for it to take effect.
    /// </summary>
    public IAdmReportPredefinedObject CreateBaseObject()
    {
      return new AdmReportPredefinedObject();
    }

    public IAdmReportScope ResolveValueReferences(IAdmReportArguments argumentsArg, out string[] warningsArg)
    {
      // Only the concrete arguments class is accepted; any other implementation fails here before
      // any work is done.
      if (!(argumentsArg is AdmReportArguments))
      {
        throw new InvalidCastException();
      }

      // Remains null, rather than an empty array, when resolving produces no warnings.
      warningsArg = null;
      // The copy starts with this object's field values; the steps below overwrite those that hold
      // templates.
      var result = (AdmReportScope)this.MemberwiseClone(false);
      var warnings = new List<string>();

      // When there is no recipient, ResolveValueReferenceInScopeConfig returns the title and list
      // text unchanged.
      result.title = ResolveValueReferenceInScopeConfig(this.title, argumentsArg, null, warnings);
      result.listItemText = ResolveValueReferenceInScopeConfig(this.listItemText, argumentsArg, null, warnings);

      result.baseObjects = AdmReportPredefinedObject.ResolveValueReferences(
        this.baseObjects, argumentsArg, warnings);

      if (!this.UseSpecificBaseObject)
      {
        // Know that the property won't be used in the report for storing and fetching the result.
        result.SpecificBaseObject = null;
      }
      else if (this.specificBaseObject != null)
      {
        // Wrapped as a predefined object so the same resolver used for base object lists can
        // handle it.
        var wrappedSpecificObject = new AdmReportPredefinedObject()
                                    {
                                      ObjectReference = this.specificBaseObject
                                    };
        IAdmReportPredefinedObject[] resolved = AdmReportPredefinedObject.ResolveValueReferences(
          new IAdmReportPredefinedObject[] { wrappedSpecificObject }, argumentsArg, warnings);
        // If the resolver returns nothing, the copy keeps the SpecificBaseObject value it got from
        // the clone.
        if (resolved.Length > 0)
        {
          result.SpecificBaseObject = resolved[0].ObjectReference;
        }
      }

      // With a specific object in use, the copy carries no predefined list or selection
      // parameters. Reading its ParametersForBaseObjectSelection later yields fresh type defaults.
      if (this.UseSpecificBaseObject)
      {
        result.predefinedBaseObjects = null;
        result.selectObjectParams = null;
      }
      else
      {
        result.predefinedBaseObjects = AdmReportPredefinedObject.ResolveValueReferences(
          this.predefinedBaseObjects, argumentsArg, warnings);

        // When this scope has no parameters, the copy keeps whatever the clone gave it.
        if (this.selectObjectParams != null)
        {
          result.selectObjectParams = ResolveValueReferencesInSelectObjectParams(
            this.selectObjectParams, argumentsArg, warnings);
        }
      }

      if (warnings.Count > 0)
      {
        warningsArg = warnings.ToArray();
      }

      return result;
    }

    /// <summary>
    /// Works on the passed parameters alone, not on this scope's fields. A null argument set makes
    /// the helper return an unresolved clone.
    /// </summary>
    public IAdmSelectObjectParameters ResolveValueReferencesInObjectSelectionParameters(
      IAdmSelectObjectParameters parametersArg, IAdmReportArguments argumentsArg, out string[] warningsArg)
    {
      if (parametersArg == null)
      {
        throw new ArgumentNullException("parametersArg");
      }

      warningsArg = null;
      var warnings = new List<string>();
      AdmSelectObjectParameters result = ResolveValueReferencesInSelectObjectParams(
        AdmSelectObjectParameters.ToAdmSelectObjectParameters(parametersArg), argumentsArg, warnings);

      if (warnings.Count > 0)
      {
        warningsArg = warnings.ToArray();
      }

      return result;
    }
    #endregion

    #region IReportScope Members

    public DirectorySearcher CreateSearcher(IAdmReportArguments arguments, bool pipelined)
    {
      ClientContext clientContext = null;
      // With a recipient, the search runs in that user's context. A failure is rethrown as
      // InvalidOperationException carrying the user's name and the original exception.
      if (arguments != null && arguments.Recipient != null)
      {
        try
        {
          clientContext = AdsiHelper.CreateUserClientContext((IAdmObject)arguments.Recipient);
        }
        catch (Exception ex)
        {
          throw new InvalidOperationException(
            String.Format(
              CultureInfo.CurrentCulture, Strings.ErrorFailedToCreateClientContextForUser,
            ObjectNameHelper.GetObjectNameForErrorMessage(arguments.Recipient)),
            ex);
        }
      }

      // Starts as a subtree search with page size 500 and no referral chasing. The Init helpers
      // below may then override the base path, scope and result source.
      DirectorySearcher searcher = new DirectorySearcherBuilder(clientContext, pipelined)
        .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
        .PageSize(500)
        .ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
        .Build();

      // objectClass and objectGuid are always loaded. The case-insensitive set keeps a column such
      // as "ObjectGUID" from being added a second time.
      var propertiesToLoad = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
          "objectClass",
          "objectGuid"
        };

      // Non-string column entries are skipped.
      var columns = (arguments != null) ? (object[])arguments.Columns : null;
      if (columns != null && columns.Length > 0)
      {
        foreach (object column in columns)
        {
          var columnName = column as string;
          if (columnName != null)
          {
            // A virtual column is replaced by the properties it is computed from; any other name
            // is loaded as given.
            VirtualColumn virtualColumn = VirtualColumns.Instance.GetColumn(columnName);
            if (virtualColumn != null)
            {
              var parentPropNames = virtualColumn.GetPropertiesToLoad();
              if (parentPropNames != null)
              {
                foreach (string propName in parentPropNames)
                {
                  propertiesToLoad.Add(propName);
                }
              }
            }
            else
            {
              propertiesToLoad.Add(columnName);
            }
          }
        }
      }

      searcher.SearchParameters.PropertiesToLoad.AddRange(
        Enumerable.ToArray(propertiesToLoad));

      // Null when no specific object is used and baseObjects is null; empty when every entry was
      // skipped. Both cases lead to a no-results searcher.
      IReadOnlyCollection<BaseObjectInfo> baseObjectsInfo = this.GetBaseObjectsInfo();
      if (baseObjectsInfo == null || baseObjectsInfo.Count == 0)
      {
        InitNoResultsSearcher(searcher);
      }
      else
      {
        switch (this.Type)
        {
          case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION:
            InitLocationSearcher(searcher, baseObjectsInfo);
            break;
          case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_SPECIFICOBJECTS:
            InitSpecificObjectsSearcher(searcher, baseObjectsInfo);
            break;
          case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_MANAGEDOBJECTS:
            // Managed objects use one attribute for both subtree and one-level scopes.
            InitGuidAttributeBasedSearcher(
              searcher, arguments, baseObjectsInfo, "adm-ManagedObjectsGuid");
            break;
          case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_SUBORDINATES:
            // A subtree scope reads adm-SubordinatesGuid; a one-level scope reads
            // adm-DirectSubordinatesGuid.
            InitGuidAttributeBasedSearcher(
              searcher,
              arguments,
              baseObjectsInfo,
              "adm-SubordinatesGuid",
              "adm-DirectSubordinatesGuid");
            break;
          case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_GROUPMEMBERS:
            InitGuidAttributeBasedSearcher(
              searcher,
              arguments,
              baseObjectsInfo,
              "adm-MembersGuid",
              "adm-DirectMembersGuid");
            break;
          case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_BUSINESSUNITMEMBERS:
            InitGuidAttributeBasedSearcher(
              searcher, arguments, baseObjectsInfo, "adm-BusinessUnitMembersGuid");
            break;
          // Static and custom scopes select nothing through this searcher.
          case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_STATIC:
            InitNoResultsSearcher(searcher);
            break;
          case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_CUSTOM:
            InitNoResultsSearcher(searcher);
            break;
          default:
            throw new ArgumentOutOfRangeException(ReportStrings.ErrorNotSupportedReportScopeType);
        }
      }

      // Runs after dispatch: any helper that asked for a virtual root search without a base path
      // gets the virtual root search path here.
      if (searcher.SearchParameters.BaseObjectPath == null &&
        searcher.SearchParameters.VirtualRoot)
      {
        searcher.SearchParameters.BaseObjectPath =
          DirectorySearcher.GetVirtualRootSearchPath();
      }

      return searcher;
    }
    #endregion

    #region IAdmReportScope Members

    #region IXmlSerializable Members

    public XmlSchema GetSchema()
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Reads attributes from the current element, then moves forward for child elements in the
    /// order WriteXml writes them: specificBaseObject, predefinedBaseObjects, baseObjects,
    /// selectObjectParams and includeOptions.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
      if (reader == null)
      {
        throw new ArgumentNullException("reader");
      }
      // Attributes are read from the current node, so the reader must sit on the scope element
      // itself.
      if (reader.NodeType != XmlNodeType.Element)
      {
        throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
      }

      this.id = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeId, null, true);
      int typeValue = XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeType, null, true);
      // The integer is checked before the cast, so an unknown number throws instead of becoming an
      // unnamed enum value.
      ExceptionHelper.ThrowIfValueNotInEnum(
        typeof(ADM_REPORTSCOPETYPE_ENUM), typeValue);
      this.type = (ADM_REPORTSCOPETYPE_ENUM)typeValue;
      this.title = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeTitle, null, true);
      this.listItemText = XmlSerializationHelper.ReadStringAttribute(
        reader, xmlAttributeListItemText, null, true);
      this.allowSelectingBaseObject = XmlSerializationHelper.ReadBoolAttribute(
        reader, xmlAttributeAllowSelectingBaseObject, null, true);
      this.useByDefault = XmlSerializationHelper.ReadBoolAttribute(
        reader, xmlAttributeUseByDefault, null, true);

      // Reset first, so a missing specificBaseObject element leaves no stale values from an
      // earlier read.
      this.specificBaseObject = null;
      this.useSpecificBaseObject = false;

      // Passed to each AdmPredefinedObject.ReadXml call; WriteXml passes the same flag.
      bool isBusinessUnit =
        (this.Type == ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_BUSINESSUNITMEMBERS);

      if (reader.ReadToDescendant(xmlElementSpecificBaseObject))
      {
        this.useSpecificBaseObject = XmlSerializationHelper.ReadBoolAttribute(
          reader, xmlAttributeUseSpecificBaseObject, null, true);
        var predefined = new AdmReportPredefinedObject();
        AdmPredefinedObject.ReadXml(reader, predefined, isBusinessUnit);
        this.specificBaseObject = predefined.ObjectReference;
      }

      this.predefinedBaseObjects = null;
      // ReadToFollowing searches forward in document order, so this depends on the element order
      // WriteXml produces.
      reader.ReadToFollowing(xmlElementPredefinedBaseObjects);
      // An empty predefinedBaseObjects element leaves the field null rather than an empty array.
      if (reader.ReadToDescendant(xmlElementBaseObject))
      {
        var objectsCollection = new Collection<IAdmReportPredefinedObject>();
        do
        {
          var predefined = new AdmReportPredefinedObject();
          AdmPredefinedObject.ReadXml(reader, predefined, isBusinessUnit);
          objectsCollection.Add(predefined);
        }
        while (reader.ReadToNextSibling(xmlElementBaseObject));

        if (objectsCollection.Count > 0)
        {
          this.predefinedBaseObjects = Enumerable.ToArray(objectsCollection);
        }
      }

      this.baseObjects = null;
      reader.ReadToFollowing(xmlElementBaseObjects);
      // Reads baseObjects the same way: no child elements means a null field, which CreateSearcher
      // treats as no targets.
      if (reader.ReadToDescendant(xmlElementBaseObject))
      {
        var objectsCollection = new Collection<IAdmReportPredefinedObject>();
        do
        {
          var predefined = new AdmReportPredefinedObject();
          AdmPredefinedObject.ReadXml(reader, predefined, isBusinessUnit);
          objectsCollection.Add(predefined);
        }
        while (reader.ReadToNextSibling(xmlElementBaseObject));

        if (objectsCollection.Count > 0)
        {
          this.baseObjects = Enumerable.ToArray(objectsCollection);
        }
      }

      reader.ReadToFollowing("selectObjectParams");
      // The reader is moved to the selectObjectParams element before the serializer reads it.
      this.selectObjectParams = SelectObjectParametersSerializer.Deserialize(reader);
      // For business-unit scopes, the stored criteria are ANDed with an adm-BusinessUnit type
      // filter, so selection offers only business units whatever the XML held.
      if (this.Type == ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_BUSINESSUNITMEMBERS)
      {
        var businessUnitCriteria = (IAdmCriteria)new Criteria()
          .AddType("adm-BusinessUnit");
        businessUnitCriteria = businessUnitCriteria
          .MergeWith(this.selectObjectParams.GetCriteria(), LogicalOperator.And);
        this.selectObjectParams.SetCriteria(businessUnitCriteria);
      }

      // Skips whitespace and similar nodes so that the name check below sees the next element.
      reader.MoveToContent();
      this.includeOptions = null;
      if (string.Equals(reader.Name, xmlElementIncludeOptions, StringComparison.OrdinalIgnoreCase))
      {
        this.includeOptions = new AdmReportScopeIncludeOptions();
        this.includeOptions.ReadXml(reader);
        // Moves past the node left by includeOptions.ReadXml.
        reader.Read();
      }

      // Keeps includeOptions non-null, because IncludeOptions and GetBaseObjectsInfo read it
      // without a null check.
      if (this.includeOptions == null)
      {
        this.includeOptions = new AdmReportScopeIncludeOptions();
      }
    }

    /// <summary>
    /// Writes attributes onto an element the caller has already opened, then the child elements in
    /// the order ReadXml expects. Attributes must come before any child element.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
      if (writer == null)
      {
        throw new ArgumentNullException("writer");
      }

      XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);

      writer.WriteAttributeString(xmlAttributeId, this.id);
      XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeType, null, (int)this.type);
      writer.WriteAttributeString(xmlAttributeTitle, this.title);
      writer.WriteAttributeString(xmlAttributeListItemText, this.listItemText);
      XmlSerializationHelper.WriteBoolAttribute(
        writer, xmlAttributeAllowSelectingBaseObject, null, this.allowSelectingBaseObject);
      XmlSerializationHelper.WriteBoolAttribute(
        writer, xmlAttributeUseByDefault, null, this.useByDefault);

      // Always written, even when the reference is null, so that the flag round-trips.
      writer.WriteStartElement(xmlElementSpecificBaseObject);
      XmlSerializationHelper.WriteBoolAttribute(
        writer, xmlAttributeUseSpecificBaseObject, null, this.useSpecificBaseObject);
      var wrappedSpecificObject = new AdmReportPredefinedObject()
                                  {
                                    ObjectReference = this.specificBaseObject
                                  };

      bool isBusinessUnit = (this.Type == ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_BUSINESSUNITMEMBERS);
      AdmPredefinedObject.WriteXml(writer, wrappedSpecificObject, isBusinessUnit);
      writer.WriteEndElement();

      writer.WriteStartElement(xmlElementPredefinedBaseObjects);
      if (this.predefinedBaseObjects != null)
      {
        foreach (IAdmReportPredefinedObject baseObject in this.predefinedBaseObjects)
        {
          // Null entries are skipped. For example, [a, null, b] is read back as [a, b].
          if (baseObject != null)
          {
            writer.WriteStartElement(xmlElementBaseObject);
            AdmPredefinedObject.WriteXml(writer, baseObject, isBusinessUnit);
            writer.WriteEndElement();
          }
        }
      }
      writer.WriteEndElement();

      writer.WriteStartElement(xmlElementBaseObjects);
      if (this.baseObjects != null)
      {
        foreach (IAdmReportPredefinedObject baseObject in this.baseObjects)
        {
          if (baseObject != null)
          {
            writer.WriteStartElement(xmlElementBaseObject);
            AdmPredefinedObject.WriteXml(writer, baseObject, isBusinessUnit);
            writer.WriteEndElement();
          }
        }
      }
      writer.WriteEndElement();

      // Goes through the property, so null parameters are written as the defaults for the type.
      SelectObjectParametersSerializer.Serialize(writer, this.ParametersForBaseObjectSelection);

      // Always written, possibly empty, so ReadXml finds the element by name.
      writer.WriteStartElement(xmlElementIncludeOptions);
      if (this.includeOptions != null)
      {
        this.includeOptions.WriteXml(writer);
      }

      writer.WriteEndElement();
    }
    #endregion
    #endregion

    #region Internal functions

    /// <summary>
    /// Returns the template unchanged when it is empty, has no reference delimiter or has no
    /// recipient to resolve against. Otherwise it resolves in the report context and appends the
    /// helper's warnings. emptyResultWarningTemplate is handed to the helper;
    /// ResolveValueReferencesInSelectObjectParams passes one for base paths.
    /// </summary>
    internal static string ResolveValueReferenceInScopeConfig(string template, IAdmReportArguments args, 
        string emptyResultWarningTemplate, List<string> warnings)
    {
      // A cheap text check, done before any context object is created.
      if (string.IsNullOrEmpty(template) ||
        !ValueReferenceExpression.ContainsValueReferencesDelimiter(template))
      {
        return template;
      }

      // Without a recipient, references stay as literal text.
      if (args == null || args.Recipient == null)
      {
        return template;
      }

      ResolveValueReferenceContext context = new ResolveReportValueReferenceContext(args);

      var helper = new ValueReferencesHelper(
        Strings.ErrorInvalidReferenceInReportScopeConfigTemplate,
        Strings.ErrorInvalidReferencesInReportScopeConfigTemplate,
        emptyResultWarningTemplate);

      string result = helper.ResolveValueReference(template, context);

      // The warnings list is optional; when it is null, warnings are dropped.
      if (warnings != null && helper.Warnings.Length > 0)
      {
        warnings.AddRange(helper.Warnings);
      }

      return result;
    }
    #endregion

    #region Private functions

    /// <summary>
    /// Accepts exactly one base object. More than one throws DirectoryComException with the code
    /// below; none throws ArgumentException.
    /// </summary>
    private static void InitLocationSearcher(
      DirectorySearcher searcher, IReadOnlyCollection<BaseObjectInfo> baseObjects)
    {
      if (searcher == null)
      {
        throw new ArgumentNullException("searcher");
      }

      if (baseObjects == null || baseObjects.Count == 0)
      {
        throw new ArgumentException(ReportStrings.ErrorBaseObjectsNotDefined, xmlElementBaseObjects);
      }

      if (baseObjects.Count > 1)
      {
        throw new DirectoryComException(ReportStrings.ErrorMultiBaseObjectsNotSupportedForScopeType,
          unchecked((int)0x80005008));
      }

      BaseObjectInfo baseObject = baseObjects.ElementAt(0);
      // A null entry, from a null object reference, means the whole virtual root is searched as a
      // subtree.
      if (baseObject == null || baseObject.Path == null)
      {
        searcher.SearchParameters.BaseObjectPath = null;
        searcher.SearchParameters.VirtualRoot = true;
        searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
      }
      else
      {
        // For subtree scope, binding gives the full path and the GUID of the root. The criteria
        // then exclude the root itself (objectGuid ne root GUID), so only its descendants are
        // returned. An InvalidDNException is swallowed, which leaves the path as it was and adds
        // no criteria.
        if (baseObject.Scope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
        {
          try
          {
            IAdmObject rootObject = AdmObjectBinder.BindToObject(
              baseObject.Path, null, false, null);
            baseObject.Path = rootObject.ObjectInfo.Path;

            Criteria criteria = new Criteria()
              .AddType("*", new SimpleCriteriaItem()
                .SetProperty("objectGuid")
                .SetComparisonOperator("ne")
                .AddValue(rootObject.ObjectInfo.ObjectGuid.ToByteArray()));
            searcher.SearchParameters.Criteria = criteria;
          }
          catch (InvalidDNException)
          {
          }
        }
        else if (string.IsNullOrEmpty(baseObject.Path.Server))
        {
          // Reached for non-subtree scopes whose path names no server. A non-DN path is bound to
          // obtain a full path.
          if (baseObject.Path.PathType != AdsPathType.DN)
          {
            // Bind to the object to get its server name if it's not set.
            IAdmObject rootObject = AdmObjectBinder.BindToObject(
              baseObject.Path, null, false, null);
            baseObject.Path = rootObject.ObjectInfo.Path;
          }
          else
          {
            // If base object is a domain root, set the server manually and create
            // virtual root LDAP base path, since enumerating the domain object
            // returns "Object Not Found" error in this case.
            string domainName = AdsiHelper.GetObjectDomain(new DN(baseObject.Path.DN));
            // If no domain is found, the path stays without a server.
            if (!string.IsNullOrEmpty(domainName))
            {
              baseObject.Path = new AdsPath("Adaxes", domainName, baseObject.Path.DN);
            }
          }
        }

        // The entry's Path may have been replaced above, so the searcher takes the updated value.
        searcher.SearchParameters.BaseObjectPath = baseObject.Path;

        searcher.SearchParameters.SearchScope = baseObject.Scope;
        searcher.SearchParameters.VirtualRoot = false;
      }
    }

    /// <summary>
    /// Finds the listed objects by GUID. The base is one domain when every object is in one domain;
    /// otherwise the virtual root is used.
    /// </summary>
    private static void InitSpecificObjectsSearcher(
      DirectorySearcher searcher, IReadOnlyCollection<BaseObjectInfo> baseObjects)
    {
      if (searcher == null)
      {
        throw new ArgumentNullException("searcher");
      }

      if (baseObjects == null || baseObjects.Count == 0)
      {
        throw new ArgumentException(ReportStrings.ErrorBaseObjectsNotDefined, xmlElementBaseObjects);
      }

      // Only objectGuid is loaded. Entries with no path, which stand for the virtual root, are not
      // bound.
      IEnumerable<IAdmObject> objects = BindToBaseObjects(
        baseObjects, new string[] { "objectGuid" });

      // The set removes duplicates when two paths lead to the same object.
      var objectGuids = new HashSet<Guid>();
      var domains = new HashSet<string>();
      foreach (IAdmObject obj in objects)
      {
        objectGuids.Add(obj.ObjectInfo.ObjectGuid);
        // Domain lookups stop once two domains are known, since two are enough to require a
        // virtual root search. For example, objects in a, a, b, c give {a, b}.
        if (domains.Count <= 1)
        {
          string domainName = AdsiHelper.GetObjectDomain(obj.ObjectInfo.DN);
          if (!string.IsNullOrEmpty(domainName))
          {
            domains.Add(domainName);
          }
        }
      }

      // By default use virtual root search in case of searching for objects
      // in several domains.
      searcher.SearchParameters.BaseObjectPath = null;
      searcher.SearchParameters.VirtualRoot = true;
      searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

      // If no object yielded a domain, the count is 0 and the virtual root settings stay.
      if (domains.Count == 1)
      {
        // If all objects are located in one domain, set this domain as search base
        // acquiring better search performance.
        ManagedDomain domain = ManagedDomainServices.GetManagedDomain(domains.ElementAt(0));
        searcher.SearchParameters.BaseObjectPath = new AdsPath(
          "Adaxes", domain.Name, domain.DefaultNamingContext);
        searcher.SearchParameters.VirtualRoot = false;
      }

      // GUIDs are passed as byte arrays; the result source factory receives them in this form.
      object[] objectGuidsArray = new object[objectGuids.Count];
      int index = 0;
      foreach (Guid objectGuid in objectGuids)
      {
        objectGuidsArray[index++] = objectGuid.ToByteArray();
      }

      InitGuidsSearcher(searcher, objectGuidsArray);
    }

    /// <summary>
    /// For scope types that read the same attribute whatever the scope.
    /// </summary>
    private void InitGuidAttributeBasedSearcher(
      DirectorySearcher searcher, IAdmReportArguments args,
      IReadOnlyCollection<BaseObjectInfo> objectsInfo, string attributeName)
    {
      InitGuidAttributeBasedSearcher(
        searcher, args, objectsInfo, attributeName, attributeName);
    }

    /// <summary>
    /// Binds each base object, reads the GUID attribute that matches its scope and unions the
    /// values. The searcher then returns exactly those objects, searching from the virtual root.
    /// </summary>
    private void InitGuidAttributeBasedSearcher(
      DirectorySearcher searcher, IAdmReportArguments args,
      IReadOnlyCollection<BaseObjectInfo> objectsInfo,
      string subtreeScopeAttributeName, string oneLevelScopeAttributeName)
    {
      if (searcher == null)
      {
        throw new ArgumentNullException("searcher");
      }

      if (objectsInfo == null || objectsInfo.Count == 0)
      {
        throw new ArgumentException(ReportStrings.ErrorBaseObjectsNotDefined, "objectsInfo");
      }
      // Only the subtree name is required. An empty one-level name means one-level entries
      // contribute nothing (see the check further down).
      if (string.IsNullOrEmpty(subtreeScopeAttributeName))
      {
        throw new ArgumentNullException("subtreeScopeAttributeName");
      }

      var resultGuids = new HashSet<Guid>();
      foreach (BaseObjectInfo objectInfo in objectsInfo)
      {
        // Virtual-root entries have no object whose attribute could be read, so they add no GUIDs.
        if (objectInfo == null || objectInfo.Path == null)
        {
          continue;
        }

        IAdmObject obj;
        try
        {
          obj = AdmObjectBinder.BindToObject(objectInfo.Path, null, false, null);
        }
        catch (COMException comException)
        {
          // Objects that no longer exist are skipped; every other COM error propagates.
          const int E_ADS_OBJECT_NOT_FOUND = unchecked((int)0x80072030);
          if (comException.ErrorCode == E_ADS_OBJECT_NOT_FOUND)
          {
            continue;
          }

          throw;
        }

        // A business unit is given the recipient before its attribute is read, so that value
        // references in its definition resolve for that user.
        if (this.Type == ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_BUSINESSUNITMEMBERS &&
          args != null && args.Recipient != null)
        {
          var businessUnit = obj as IAdmBusinessUnit;
          if (businessUnit != null)
          {
            businessUnit.UserToResolveValueReferences = args.Recipient;
          }
        }

        // Each entry's Scope picks the attribute. With one level, group members read
        // adm-DirectMembersGuid.
        string attributeName = (objectInfo.Scope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
          ? subtreeScopeAttributeName : oneLevelScopeAttributeName;
        if (!string.IsNullOrEmpty(attributeName))
        {
          var guids = AdsiHelper.GetAttributeValues<byte[]>(obj, attributeName, false);
          if (guids != null)
          {
            foreach (byte[] guid in guids)
            {
              // The Guid constructor needs exactly 16 bytes and throws otherwise.
              resultGuids.Add(new Guid(guid));
            }
          }
        }
      }

      // By default (including when Predefined Objects are not set) set virtual root for 
      // object seach.
      searcher.SearchParameters.BaseObjectPath = null;
      searcher.SearchParameters.VirtualRoot = true;
      searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

      // When no GUIDs were found, an empty array is passed.
      object[] resultGuidsArray = new object[resultGuids.Count];
      int index = 0;
      foreach (Guid resultGuid in resultGuids)
      {
        resultGuidsArray[index++] = resultGuid.ToByteArray();
      }

      InitGuidsSearcher(searcher, resultGuidsArray);
    }

    /// <summary>
    /// Results come from an empty source. A base path is filled in only when none is set yet, so a
    /// path set earlier is kept.
    /// </summary>
    private static void InitNoResultsSearcher(DirectorySearcher searcher)
    {
      if (searcher == null)
      {
        throw new ArgumentNullException("searcher");
      }

      if (searcher.SearchParameters.BaseObjectPath == null)
      {
        searcher.SearchParameters.BaseObjectPath = DirectorySearcher.GetVirtualRootSearchPath();
      }

      searcher.SearchParameters.SearchResultSourceFactory = new SearchResultSourceFactoryEmpty();
    }

    /// <summary>
    /// Replaces the normal search with one that returns the objects whose GUIDs are given. The
    /// second argument is passed as false.
    /// </summary>
    private static void InitGuidsSearcher(DirectorySearcher searcher, IList<object> objectGuids)
    {
      if (searcher == null)
      {
        throw new ArgumentNullException("searcher");
      }

      searcher.SearchParameters.SearchResultSourceFactory =
        new ObjectGuidSearchResultSourceFactory(objectGuids, false);
    }

    /// <summary>
    /// Null when no specific object is used and baseObjects is null. With a specific object, there
    /// is always one wrapped entry; if its reference is null, that entry becomes null, which means
    /// the virtual root.
    /// </summary>
    private IReadOnlyCollection<BaseObjectInfo> GetBaseObjectsInfo()
    {
      IAdmReportPredefinedObject[] baseObjectsArray;
      if (this.useSpecificBaseObject)
      {
        var wrappedSpecificObject = new AdmReportPredefinedObject()
                                    {
                                      ObjectReference = this.specificBaseObject
                                    };
        baseObjectsArray = new IAdmReportPredefinedObject[] { wrappedSpecificObject };
      }
      else
      {
        if (this.baseObjects == null)
        {
          return null;
        }

        baseObjectsArray = this.baseObjects;
      }

      var resultCollection = new Collection<BaseObjectInfo>();
      // Do not add predefined objects with the same binding paths.
      var encounteredObjects = new HashSet<AdsPath>();
      // Entries are deduplicated by AdsPath equality; two entries that map to the same path give
      // one BaseObjectInfo.
      foreach (IAdmReportPredefinedObject baseObject in baseObjectsArray)
      {
        if (baseObject != null)
        {
          if (baseObject.ObjectReference == null)
          {
            // Allways add a null object since it means Searcher requests virtual root search.
            if (encounteredObjects.Add(null))
            {
              resultCollection.Add(null);
            }
          }
          else if (!string.IsNullOrEmpty(baseObject.ObjectReference.Identifier))
          {
            // A non-null reference with an empty Identifier is dropped. When a Template is set, it
            // is used as a DN with no server, ahead of the reference's own path.
            AdsPath currObjectAdsPath;
            if (!string.IsNullOrEmpty(baseObject.ObjectReference.Template))
            {
              currObjectAdsPath = new AdsPath(
                "Adaxes", null, baseObject.ObjectReference.Template);
            }
            else
            {
              currObjectAdsPath = AdmObjectReference.ToAdsPath(baseObject.ObjectReference);
            }

            if (currObjectAdsPath != null && encounteredObjects.Add(currObjectAdsPath))
            {
              // Every entry gets the same scope, taken from IncludeOptions.
              var baseObjectInfo = new BaseObjectInfo(currObjectAdsPath, this.IncludeOptions.Scope);
              resultCollection.Add(baseObjectInfo);
            }
          }
        }
      }

      return resultCollection;
    }

    /// <summary>
    /// Binds every entry that has a path, in one call, loading only the given properties.
    /// </summary>
    private static IEnumerable<IAdmObject> BindToBaseObjects(
      IEnumerable<BaseObjectInfo> baseObjects, string[] propertiesToLoad)
    {
      if (baseObjects == null)
      {
        throw new ArgumentNullException(xmlElementBaseObjects);
      }


      var objectsAdsPaths = new Collection<AdsPath>();
      foreach (BaseObjectInfo objectInfo in baseObjects)
      {
        if (objectInfo != null && objectInfo.Path != null)
        {
          objectsAdsPaths.Add(objectInfo.Path);
        }
      }

      // Returns early when there is nothing to bind, such as when only virtual-root entries were
      // given.
      if (objectsAdsPaths.Count == 0)
      {
        return Array.Empty<IAdmObject>();
      }

      return AdmObjectBinder.BindToObjects(objectsAdsPaths, null, false, propertiesToLoad);
    }

    /// <summary>
    /// Starts from a clone. Null arguments return the clone with no resolving; otherwise the base
    /// object template and the criteria are resolved and warnings are appended.
    /// </summary>
    internal static AdmSelectObjectParameters ResolveValueReferencesInSelectObjectParams(
      AdmSelectObjectParameters srcParams, IAdmReportArguments args, List<string> warnings)
    {
      var result = (AdmSelectObjectParameters)srcParams.Clone();

      if (args == null)
      {
        return result;
      }

      if (srcParams.BaseObject != null)
      {
        // The result gets a new reference built from the source's base object before ObjectDN is
        // set on it below.
        result.BaseObject = new AdmObjectReference(srcParams.BaseObject);
      }

      // A template that resolves to text is parsed as a DN, and the DN's ToString is stored in
      // ObjectDN. An invalid DN adds a warning and keeps the base object. An empty result clears
      // BaseObject.
      if (result.BaseObject != null && !string.IsNullOrEmpty(result.BaseObject.Template))
      {
        string basePath = ResolveValueReferenceInScopeConfig(
          result.BaseObject.Template, args, Strings.ErrorEmptyBasePathAfterResolvingReferencesTemplate, warnings);

        if (!string.IsNullOrEmpty(basePath))
        {
          try
          {
            var dn = new DN(basePath);
            result.BaseObject.ObjectDN = dn.ToString();
          }
          catch (InvalidDNException ex)
          {
            warnings.Add(ex.Message);
          }
        }
        else
        {
          result.BaseObject = null;
        }
      }

      // Resolved from the source's criteria, not the clone's, and set on the result.
      Criteria criteria = ResolveValueReferencesInCriteria(
        (Criteria)srcParams.GetCriteria(), args, warnings);
      result.SetCriteria(criteria);

      return result;
    }

    /// <summary>
    /// Defaults: subtree scope and multiple selection, plus object-type criteria by scope type.
    /// Location allows only a single selection. Static and custom types get no criteria.
    /// </summary>
    private AdmSelectObjectParameters CreateSelectObjectParams()
    {
      var selectObjectParams = new AdmSelectObjectParameters
                                 {
                                   Scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE,
                                   AllowMultipleSelection = true
                                 };

      switch (this.Type)
      {
        case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION:
          selectObjectParams.AllowMultipleSelection = false;
          selectObjectParams.SetCriteria(
            new Criteria()
              .AddType("domainDns")
              .AddType("organizationalUnit"));
          break;

        case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_SPECIFICOBJECTS:
          selectObjectParams.SetCriteria(
            new Criteria()
              .AddType("user")
              .AddType("group")
              .AddType("computer")
              .AddType("contact")
              .AddType("organizationalUnit"));
          break;

        case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_MANAGEDOBJECTS:
          selectObjectParams.SetCriteria(
            new Criteria()
              .AddType("user")
              .AddType("group"));
          break;

        case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_SUBORDINATES:
          selectObjectParams.SetCriteria(
            new Criteria().AddType("user"));
          break;

        case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_GROUPMEMBERS:
          selectObjectParams.SetCriteria(
            new Criteria().AddType("group"));
          break;

        case ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_BUSINESSUNITMEMBERS:
          selectObjectParams.SetCriteria(
            new Criteria().AddType("adm-BusinessUnit"));
          break;
      }

      return selectObjectParams;
    }

    /// <summary>
    /// A null criteria object is returned as is. Otherwise the criteria are resolved in the report
    /// context with no options, and any warnings are appended to the list.
    /// </summary>
    private static Criteria ResolveValueReferencesInCriteria(
      Criteria criteria, IAdmReportArguments args, List<string> warnings)
    {
      if (criteria == null)
      {
        return criteria;
      }

      ResolveValueReferenceContext context = new ResolveReportValueReferenceContext(args);
      string[] criteriaWarnings;
      Criteria result = criteria.ResolveValueReferences(
        context, CriteriaResolveValueReferenceOptions.None, out criteriaWarnings);

      if (criteriaWarnings != null)
      {
        warnings.AddRange(criteriaWarnings);
      }

      return result;
    }
    #endregion
  }
}
