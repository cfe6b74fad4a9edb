using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.ValueReferences;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.CriteriaParsing;
using Daldalio.Adaxes.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.BusinessUnits
{
	/// <summary>
	/// <para>Defines a query rule for dynamic business units.
	/// Membership is based on searching for objects at specific location.
	/// If the rule is deny or exclude, the search is performed
	/// and found objects are excluded from the business unit list.</para>
	/// </summary>
	[ComVisible(true)]
	public class BusinessUnitQueryRule : MembershipRuleBase, IAdmBusinessUnitQueryRule, IBusinessUnitMembersSearchResultSourceProvider
	{
		const string currentVersion = "3.0";

		const string tagBaseObjectPath = "baseObjectPath";
		const string tagFilter = "filter";
		const string attrScope = "scope";
		const string attrBaseObjectDnTemplate = "baseObjectDnTemplate";
		const string attrFilterTemplate = "filterTemplate";
		const string xmlNamespace = "http://schemas.example/adaxes";

		AdsPath baseObjectPathObj;
		string baseObjectDnTemplate;
		Criteria criteria = new Criteria();
		Criteria criteriaValRefsResolved;
		ADS_SCOPEENUM scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

		/// <overloads>
		/// <summary>
		/// Initializes a new instance of <see cref="BusinessUnitQueryRule"/>.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// <para>Intializes a new instance of <see cref="BusinessUnitQueryRule"/>
		/// from the specified parameters.</para>
		/// </summary>
		public BusinessUnitQueryRule()
		{ }

		/// <summary>
		/// <para>Initializes a new instance of <see cref="BusinessUnitQueryRule"/>
		/// from the specified parameters.</para>
		/// </summary>
		/// <param name="objectToResolveValueReferences"></param>
		/// <param name="parentList"></param>
		/// <param name="clientContext">The client connection context.</param>
		/// <param name="pipelined">Whether the rule is in its pipelinned
		/// default state.</param>
		public BusinessUnitQueryRule(IAdmObject objectToResolveValueReferences,
			IAdmBusinessUnitMembershipRules parentList, ClientContext clientContext,
			bool pipelined)
			: base(objectToResolveValueReferences, parentList, clientContext, pipelined)
		{
		}

		//-------------------- IAdmBusinessUnitMembershipRule properties ---------------

		/// <summary>
		/// <para>Gets the type of the membership rule.</para>
		/// </summary>
		public override ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM Type
		{
			get
			{
				return ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_QUERY;
			}
		} //-------------- end of interface IAdmBusinessUnitMembershipRule ----------------

		//-------------------- IAdmBusinessUnitQueryRule properties ---------------

		/// <summary>
		/// <para>Gets or sets the <i>searchBasePath</i> property of
		/// the query rule.</para>
		/// </summary>
		/// <value>The path to the rule's search scope; null if the base object
		/// path is set using a template; empty string if the base object path
		/// is not set.</value>
		/// <remarks>
		/// <para>This property and the <see cref="BaseObjectDnTemplate"/> property
		/// are mutually exclusive: the last property of the two that was assigned,
		/// specifies the base object path for the rule.</para>
		/// </remarks>
		public virtual string BaseObjectPath
		{
			// The getter has three results: null when a template is set but cannot be resolved
			// into a valid DN, empty when no base is set (search from the virtual root), otherwise
			// the path string. Callers branch on null and empty differently.
			get
			{
				if (baseObjectPathObj == null && !string.IsNullOrEmpty(BaseObjectDnTemplate))
				{
					string resolvedDnTemplate = ResolveDnValueReferences(BaseObjectDnTemplate, null);
					if (string.IsNullOrEmpty(resolvedDnTemplate))
						return null;
					DN resolvedDn;
					try
					{
						resolvedDn = new DN(resolvedDnTemplate);
					}
					catch (InvalidDNException)
					{
						return null;
					}
					var serverName = AdsiHelper.GetObjectReplicaServerName(resolvedDn);
					// The resolved path is cached, so later reads skip resolution until
					// BaseObjectDnTemplate or BaseObjectPath is assigned again, which clears the
					// cache.
					baseObjectPathObj = new AdsPath("Adaxes",
						serverName, resolvedDn.ToString());
				}

				return (baseObjectPathObj != null)
					? baseObjectPathObj.ToString() : string.Empty;
			}
			set
			{
				// Assigning a path clears the template, so the two properties never both specify
				// the base.
				baseObjectDnTemplate = string.Empty;
				baseObjectPathObj = string.IsNullOrEmpty(value) ?
					null : new AdsPath(value);
			}
		}

		/// <summary>
		/// <para>Gets or sets the <i>baseObjectDnTemplate</i> property of
		/// the query rule.</para>
		/// </summary>
		/// <value>The DN of the rule's search scope that contains
		/// value references for me beings resolved.</value>
		/// <remarks>
		/// <para>This property and the <see cref="BaseObjectPath"/> property
		/// are mutually exclusive: the last property of the two that was assigned,
		/// specifies the search base path for the query rule.</para>
		/// </remarks>
		public string BaseObjectDnTemplate
		{
			get
			{
				return baseObjectDnTemplate;
			}
			set
			{
				baseObjectDnTemplate = value;
				// Clearing the cached path makes the next BaseObjectPath read re-resolve the new
				// template.
				baseObjectPathObj = null;
			}
		}

		public ADS_SCOPEENUM Scope
		{
			get
			{
				return scope;
			}
			set
			{
				scope = value;
			}
		}


		/// <summary>
		/// <para>Retrieves the filter for this query rule.</para>
		/// </summary>
		/// <returns></returns>
		public IAdmCriteria GetCriteria()
		{
			return criteria.Clone();
		}

		/// <summary>
		/// <para>Sets the filter for this query rule.</para>
		/// </summary>
		/// <param name="criteriaArg">The filter for the rule.</param>
		public void SetCriteria(IAdmCriteria criteriaArg)
		{
			// The argument is cloned, so later changes by the caller do not affect this rule. The
			// resolved copy is dropped so GetCriteriaForSearch rebuilds it from the new criteria.
			criteria = (criteriaArg == null) ? new Criteria() : ((Criteria)criteriaArg).Clone();
			criteriaValRefsResolved = null;
		}

		//------------End of interface IAdmBusinessUnitQueryRule -------

		/// <summary>
		/// <para>Checks if the specified object is a part of the business unit
		/// with which the membership rule is associated.</para>
		/// </summary>
		/// <param name="obj">The object to check.</param>
		/// <returns>Whether the object included in the business unit.</returns>
		public override bool IsObjectAffected(IAdmTop obj)
		{
			if (obj == null)
				throw new System.ArgumentNullException(nameof(obj));

			AdsPath baseObjectPath = null;

			string baseObjectPathVal = BaseObjectPath;
			// A null base means the template could not be resolved, so nothing matches. An empty
			// base falls through with a null path and searches without a base object.
			if (baseObjectPathVal == null)
				return false;

			if (!string.IsNullOrEmpty(baseObjectPathVal))
			{
				baseObjectPath = TryCreatePath(baseObjectPathVal);
				if (baseObjectPath == null)
					return false;
			}

			Criteria searchCriteria = GetCriteriaForSearch();
			return QueryResultMembershipHelper.IsMember(baseObjectPath,
				searchCriteria, Scope, (IAdmObject)obj);
		}

		/// <summary>
		/// <para>Filters the specified objects by this query rule.
		/// Result contains only those specified DNs that point to the objects,
		/// which are in the rule's scope.</para>
		/// </summary>
		/// <param name="dns">The collection of DNs to be filtered.</param>
		public override ICollection<string> FilterByMembership(ICollection<string> dns)
		{
			if (dns == null)
				throw new ArgumentNullException(nameof(dns));

			AdsPath baseObjectPath = null;

			string baseObjectPathVal = BaseObjectPath;
			// Same null and empty handling as IsObjectAffected: an unresolvable base yields no
			// members.
			if (baseObjectPathVal == null)
				return Array.Empty<string>();

			if (!string.IsNullOrEmpty(baseObjectPathVal))
			{
				baseObjectPath = TryCreatePath(baseObjectPathVal);
				if (baseObjectPath == null)
					return Array.Empty<string>();
			}

			Criteria searchCriteria = GetCriteriaForSearch();
			return FilterByMembershipCore(dns, baseObjectPath, searchCriteria);
		}

		/// <summary>
		/// <para>Filters the specified objects by this query rule.
		/// Result contains only those specified DNs that point to the objects,
		/// which are in the rule's scope.</para>
		/// </summary>
		/// <param name="dns">The collection of DNs to be filtered.</param>
		/// <param name="baseObjectPath">The base object path of the business unit rule.</param>
		/// <param name="searchCriteria">The criteria of the business unit rule.</param>
		protected virtual ICollection<string> FilterByMembershipCore(ICollection<string> dns,
			AdsPath baseObjectPath, Criteria searchCriteria)
		{
			if (dns == null)
				throw new ArgumentNullException(nameof(dns));
			ExceptionHelper.ThrowIfNull(searchCriteria, "searchCriteria");

			return QueryResultMembershipHelper.FilterByMembership(baseObjectPath,
				searchCriteria, Scope, dns, null);
		}

		/// <summary>
		/// <para>Checks if this business unit
		/// requires objects from the specified domain.</para>
		/// </summary>
		/// <param name="domainName">Domain name to be checked.</param>
		/// <returns><b>true</b> if this business unit may
		/// contain members provided by the specified domain;
		/// <b>false</b> otherwise.</returns>
		public override bool CanHaveObjectsInDomain(string domainName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");

			string baseObjectPathStr = BaseObjectPath;

			// An unresolvable template means no domain can supply members, while no base at all
			// means any domain might.
			if (baseObjectPathStr == null)
				return false;

			if (string.IsNullOrEmpty(baseObjectPathStr))
				return true;

			AdsPath baseObjectPath = TryCreatePath(baseObjectPathStr);
			if (baseObjectPath == null)
				return false;

			string baseObjectDomainInDomains;
			try
			{
				baseObjectDomainInDomains = AdsiHelper.GetObjectDomain(baseObjectPath);
			}
			catch (DirectoryComException e)
			{
				// These error codes mean the base object's domain cannot be determined here, and
				// they are answered with false instead of failing the whole check.
				if (e.ErrorCode == Interop.ComHresult.FromWin32(8240) ||
					e.ErrorCode == Interop.ComHresult.FromWin32(8250) ||
					e.ErrorCode == -2147463167) 
					//Private extension error code used by Adsi providers for everyting what is not
					//managed by Adaxes service
					return false;
				else
					throw;
			}

			return StringComparer.OrdinalIgnoreCase.Equals(baseObjectDomainInDomains, domainName);
		}

		/// <summary>
		/// <para>Adds all objects affected by this rule to the provided list builder.</para>
		/// </summary>
		/// <param name="builder">The object member builder (collection of objects in business unit).</param>
		/// <param name="options">Options to customize member search.</param>
		public override void IncludeMembers(IAdmBusinessUnitMemberListBuilder builder,
			BusinessUnitIncludeMembersOptions options, CancellationToken cancellationToken)
		{
			if (builder == null)
				throw new ArgumentNullException(nameof(builder));

			AdsPath baseObjectPath = null;

			string baseObjectPathVal = BaseObjectPath;
			if (baseObjectPathVal == null)
				return;

			if (!string.IsNullOrEmpty(baseObjectPathVal))
			{
				baseObjectPath = TryCreatePath(baseObjectPathVal);
				if (baseObjectPath == null)
					return;
			}

			Criteria searchCriteria = GetCriteriaForSearch();
			var objects = QueryResultMembershipHelper.GetMembers(baseObjectPath,
				searchCriteria, Scope, cancellationToken);
			// The concrete builder accepts the AdsPath object directly, while the interface takes
			// only its string form.
			var bookBuilder = builder as BusinessUnitMemberListBuilder;
			foreach (var pair in objects)
			{
				cancellationToken.ThrowIfCancellationRequested();

				if (Exclude)
				{
					// An exclude rule removes found objects unless the caller asks for exclude
					// rules to be treated as include rules.
					if (!(options?.TreatExcludeRulesAsInclude == true))
					{
						builder.Exclude(pair.Key);
						continue;
					}
				}

				if (bookBuilder != null)
					bookBuilder.IncludeWithAdsPath(pair.Key, pair.Value);
				else
					builder.Include(pair.Key, pair.Value.ToString());
			}
		}

		/// <summary>
		/// <para>Resolves value references in the business unit rule,
		/// returning a copy of the business unit rule, with all the value
		/// references parts resolved.</para>
		/// </summary>
		/// <param name="warningsArg">A collection of warnings.</param>
		/// <returns>
		/// <para>A new business unit rule with the resolved value references.</para>
		/// </returns>
		public override IAdmBusinessUnitMembershipRule ResolveValueReferences(out string[] warningsArg)
		{
			warningsArg = null;

			var warnings = new List<string>();
			// The clone's resolved criteria is set to its criteria, so GetCriteriaForSearch on the
			// result never resolves a second time against ObjectToResolveValueReferences.
			var result = (BusinessUnitQueryRule)MemberwiseClone(false);

			if (!string.IsNullOrEmpty(BaseObjectDnTemplate))
				result.BaseObjectDnTemplate = ResolveDnValueReferences(BaseObjectDnTemplate, warnings);
			result.criteria = ResolveCriteriaValueReferences(criteria, warnings);
			result.criteriaValRefsResolved = result.criteria;

			if (warnings.Count > 0)
			{
				warningsArg = warnings.ToArray();
			}

			return result;
		}

		//-------------------- Serialization ---------------

		public override void ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new System.ArgumentNullException(nameof(reader));

			// Attributes are read before base.ReadXml and ReadStartElement, because after the
			// reader enters the element the attributes of the rule element are no longer current.
			int scopeInt = XmlSerializationHelper.ReadIntAttribute(reader,
				attrScope, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADS_SCOPEENUM), scopeInt);
			Scope = (ADS_SCOPEENUM)scopeInt;

			string baseObjectDnTemplateTmp = XmlSerializationHelper.ReadStringAttribute(
				reader, attrBaseObjectDnTemplate, null, false);
			if (!string.IsNullOrEmpty(baseObjectDnTemplateTmp))
				BaseObjectDnTemplate = baseObjectDnTemplateTmp;

			string filterTemplateTmp = XmlSerializationHelper.ReadStringAttribute(
				reader, attrFilterTemplate, null, false);

			base.ReadXml(reader);

			reader.ReadStartElement();

			string basePathTmp = reader.ReadElementString(tagBaseObjectPath, xmlNamespace);
			// A non-empty template attribute takes precedence, and the baseObjectPath element is
			// then ignored even if present.
			if (string.IsNullOrEmpty(baseObjectDnTemplateTmp))
				BaseObjectPath = basePathTmp;

			string filterTmp = null;
			// The filter and criteria elements are optional. Newer XML carries a criteria element.
			// Older XML has a filter template attribute or a plain filter element, and the plain
			// filter is escaped so that its text is not read as value references.
			if (string.Equals(reader.Name, tagFilter, StringComparison.OrdinalIgnoreCase))
				filterTmp = reader.ReadElementString(tagFilter, xmlNamespace);

			Criteria criteriaTmp;
			if (string.Equals(reader.Name, "criteria", StringComparison.OrdinalIgnoreCase))
				criteriaTmp = CriteriaSerializer.Deserialize(reader, true, true);
			else
			{
				string filterTemplate = null;

				if (!string.IsNullOrEmpty(filterTemplateTmp))
					filterTemplate = filterTemplateTmp;
				else if (!string.IsNullOrEmpty(filterTmp))
					filterTemplate = AdmValueReferenceUtils.Instance.Escape(filterTmp);

				// The nested assignment also writes to the criteria field, but SetCriteria below
				// replaces it with a clone either way.
				criteriaTmp = string.IsNullOrEmpty(filterTemplate)
					? new Criteria()
					: criteria = CriteriaParser.ParseSafe(
						filterTemplate, new CriteriaParsingContext(false, true, ServiceContext.Instance));
			}

			SetCriteria(criteriaTmp);
		}

		public override void WriteXml(XmlWriter writer)
		{
			ExceptionHelper.ThrowIfNull(writer, nameof(writer));

			XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);

			WriteXmlInner(writer);
		}

		protected void WriteXmlInner(XmlWriter writer)
		{
			ExceptionHelper.ThrowIfNull(writer, nameof(writer));

			XmlSerializationHelper.WriteIntAttribute(writer,
				attrScope, null, (int)Scope);

			string baseObject = String.Empty;
			// Only one of the template attribute and the baseObjectPath element text is written
			// with content. With a template, the element is written empty, matching the precedence
			// in ReadXml.
			if (!string.IsNullOrEmpty(BaseObjectDnTemplate))
				writer.WriteAttributeString(attrBaseObjectDnTemplate, null, BaseObjectDnTemplate);
			else
				baseObject = BaseObjectPath;

			// Attributes must be written before base.WriteXml and before any child element, since
			// XmlWriter cannot add attributes after element content starts.
			base.WriteXml(writer);

			writer.WriteElementString(tagBaseObjectPath, xmlNamespace, baseObject);

			CriteriaSerializer.Serialize(writer, criteria, true, true);
		}

		//-------------------- General helpers ---------------

		/// <summary>
		/// <para>Tries to create <see cref="AdsPath"/> from the specified 
		/// path string. If the path string represents a microsoft:// like path without
		/// serverName, finds the server name and creates path with the server name included.
		/// If the object is not found, returns <b>null</b>.</para>
		/// </summary>
		static AdsPath TryCreatePath(string path)
		{
			AdsPath result;

			try
			{
				result = new AdsPath(path);
			}
			catch (FormatException)
			{
				return null;
			}

			// A path without a server gets one: for linked paths, the replica server of its DN is
			// looked up. For other paths, binding to the object supplies the full path, and a
			// failed bind returns null.
			if (string.IsNullOrEmpty(result.Server))
			{
				if (result.PathType == AdsPathType.DN)
				{
					result = new AdsPath(AdsiHelper.GetObjectReplicaServerName(
						new DN(result.DN)), result.Path);
				}
				else
				{
					try
					{
						result = AdmObjectBinder.BindToObject(result, null, false, null).ObjectInfo.Path;
					}
					catch (COMException)
					{
						return null;
					}
				}
			}
			return result;
		}

		ISearchResultSource IBusinessUnitMembersSearchResultSourceProvider.GetMembersSearchResultSource(
			IAdmObject rulesHolder, HashSet<Guid> objectsToExclude, ClientContext clientContext)
		{
			string baseObjectPathVal = BaseObjectPath;
			if (baseObjectPathVal == null)
				return null;

			IAdmObject baseObjectForRootDse = null;
			SearchParameters searchParameters;
			if (!string.IsNullOrEmpty(baseObjectPathVal))
			{
				AdsPath baseObjectPath = TryCreatePath(baseObjectPathVal);
				if (baseObjectPath == null)
					return null;

				try
				{
					baseObjectForRootDse =
						AdmObjectBinder.BindToObject(baseObjectPath, clientContext, false, null);
				}
				catch (COMException)
				{
					return null;
				}
			}
			searchParameters = new SearchParameters
			{
				Criteria = GetCriteriaForSearch(),
				SearchScope = Scope,
			};

			// With no base object, the search runs from the virtual root, which corresponds to an
			// empty BaseObjectPath.
			if (baseObjectForRootDse != null)
			{
				searchParameters.BaseObjectPath = baseObjectForRootDse.ObjectInfo.Path;
				searchParameters.SearchScope = Scope;
			}
			else
			{
				searchParameters.VirtualRoot = true;
			}

			if (objectsToExclude != null && objectsToExclude.Count > 0)
			{
				// The post filter is set on a copy, so the cached resolved criteria stays without it.
				searchParameters.Criteria = searchParameters.Criteria.Clone();
				searchParameters.Criteria.PostFilter = new ExcludeObjectsCriteriaPostFilter(objectsToExclude);
			}

			return DefaultSearchResultSourceFactory.Instance.CreateSource(searchParameters, clientContext, false);
		}

		/// <summary>
		/// Gets the filter for this query rule, with all value references being resolved.
		/// </summary>
		public virtual Criteria GetCriteriaForSearch()
		{
			// Lazily resolved and cached until SetCriteria clears it. With no object for value
			// references, the criteria is only cloned.
			return criteriaValRefsResolved ?? (
				criteriaValRefsResolved = ResolveCriteriaValueReferences(criteria, null));
		}

		private Criteria ResolveCriteriaValueReferences(Criteria criteriaToResolve,
			IList<string> warnings)
		{
			if (criteriaToResolve == null)
				return new Criteria();
			if (ObjectToResolveValueReferences == null)
				return criteriaToResolve.Clone();

			var contextBuilder = new AdmObjectResolveValueReferenceContextBuilder(ObjectToResolveValueReferences);
			ResolveValueReferenceContext resolveValRefContext = contextBuilder.BuildResult();

			Criteria result = criteriaToResolve.ResolveValueReferences(resolveValRefContext,
				CriteriaResolveValueReferenceOptions.ResolveInPlace, out string[] warningsTmp);
			if (warnings != null && warningsTmp != null)
				foreach (string warning in warningsTmp)
					warnings.Add(warning);

			return result;
		}
	}
}
