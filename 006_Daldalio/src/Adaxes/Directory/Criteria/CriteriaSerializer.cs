/*
 * Converts criteria to and from XML through CriteriaXmlModel. It can also swap DN-valued
 * conditions for object GUIDs, so that saved criteria keep pointing at the same objects after a
 * rename or move. On writing, a visitor collects the DN values of DN-syntax properties, the
 * objects are bound, and a second visitor rewrites those DNs on a clone as GUID strings,
 * optionally tagged with a domain. On reading, a visitor gathers the GUID strings, directory
 * searches map them back to DNs, and a last visitor writes the DNs into the criteria. Lookup
 * failures are caught, so values are then left as they were or reduced to bare GUIDs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.ValueReferences;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Directory.Criteria
{
    internal static class CriteriaSerializer
    {
        /// <summary>
        /// The "B" format is the 32 hex digits in hyphenated groups wrapped in braces. Both writing
        /// and the fallback for unresolved GUIDs use it.
        /// </summary>
        internal const string GuidFormat = "B";

        /// <summary>
        /// A null criteria is rejected inside CreateXmlModel. The writer is checked here because it
        /// is used only after the model is built.
        /// </summary>
        public static void Serialize(
            XmlWriter writer, 
            Daldalio.Adaxes.Directory.Criteria.Criteria criteria,
            bool replaceDNs,
            bool valRefsAllowed)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            CriteriaXmlModel model = CreateXmlModel(criteria, replaceDNs, valRefsAllowed);

            var serializer = new XmlSerializer(model.GetType());
            // A list holding only the empty name stops XmlSerializer from adding its default xsi
            // and xsd namespace declarations to the root element.
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces(
                new[] { XmlQualifiedName.Empty });

            serializer.Serialize(writer, model, ns);
        }

        public static 
            Daldalio.Adaxes.Directory.Criteria.Criteria
            Deserialize(
                XmlReader reader, 
                bool replaceDNs, 
                bool valRefsAllowed)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            var serializer = new XmlSerializer(typeof(CriteriaXmlModel));

            // XmlSerializer throws InvalidOperationException when the root is not the criteria
            // element, so the cast receives only a CriteriaXmlModel.
            return ConvertToCriteria((CriteriaXmlModel)serializer.Deserialize(reader), replaceDNs, valRefsAllowed);
        }

        internal static CriteriaXmlModel CreateXmlModel(
            Daldalio.Adaxes.Directory.Criteria.Criteria criteria,
            bool replaceDNs,
            bool valRefsAllowed)
        {
            if (criteria == null)
            {
                throw new ArgumentNullException(nameof(criteria));
            }

            // DN replacement runs only when some value is a valid DN and at least one object could
            // be bound. Otherwise the criteria are wrapped unchanged.
            if (replaceDNs)
            {
                DN[] objectDNs = GetDNs(criteria, valRefsAllowed);

                if (!objectDNs.IsNullOrEmpty())
                {
                    ICollection<IAdmObject> objects = null;

                    // A failed bind leaves objects null, which skips the replacement instead of
                    // failing serialization.
                    try
                    {
                        objects = FindObjects(objectDNs);
                    }
                    catch (Exception) { }

                    if (!objects.IsNullOrEmpty())
                    {
                        criteria = ReplaceDNs(criteria, objects, valRefsAllowed);
                    }
                }
            }

            return new CriteriaXmlModel(criteria);
        }

        internal static Daldalio.Adaxes.Directory.Criteria.Criteria ConvertToCriteria(
            CriteriaXmlModel model, 
            bool replaceDNs, 
            bool valRefsAllowed)
        {
            if (model  == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // The model builds new Criteria here, so the GUID replacement below can change it in
            // place without touching anything the caller holds.
            var criteria = model.GetCriteria();

            if (replaceDNs)
            {
                // A null result means no DN-syntax value was in GUID form, so there is nothing to
                // resolve.
                CollectedGuidsResult guidsResult = GetGuids(criteria);

                if (guidsResult != null)
                {
                    IReadOnlyDictionary<Guid, string> guidToDnMap;

                    try
                    {
                        guidToDnMap = guidsResult.ResolveObjectGuids();
                    }
                    catch (Exception)
                    {
                        // With an empty map, every GUID value still passes through ReplaceGuids
                        // and ends up in plain braced form.
                        guidToDnMap = new Dictionary<Guid, string>();
                    }

                    ReplaceGuids(criteria, guidToDnMap, valRefsAllowed);
                }
            }

            return criteria;
        }        

        private static DN[] GetDNs(
            Daldalio.Adaxes.Directory.Criteria.Criteria criteria,
            bool valRefsAllowed)
        {
            var visitor = new CollectDNsVisitor(valRefsAllowed);
            criteria.AcceptVisitor(visitor);

            return visitor.GetResult();
        }

        private static CollectedGuidsResult GetGuids(Daldalio.Adaxes.Directory.Criteria.Criteria criteria)
        {
            var visitor = new CollectGuidsVisitor();
            criteria.AcceptVisitor(visitor);

            return visitor.GetResult();
        }

        private static Daldalio.Adaxes.Directory.Criteria.Criteria ReplaceDNs(
            Daldalio.Adaxes.Directory.Criteria.Criteria criteria,
            ICollection<IAdmObject> objects,
            bool valRefsAllowed)
        {
            // The visitor writes into the cloned object, and that clone is what gets serialized.
            criteria = (Daldalio.Adaxes.Directory.Criteria.Criteria)criteria.Clone();
            var visitor = new ReplaceDNsVisitor(objects, valRefsAllowed);
            criteria.AcceptVisitor(visitor);

            return criteria;
        }

        private static void ReplaceGuids(
            Daldalio.Adaxes.Directory.Criteria.Criteria criteria,
            IReadOnlyDictionary<Guid, string> map,
            bool valRefsAllowed)
        {
            var visitor = new ReplaceGuidsVisitor(map, valRefsAllowed);
            criteria.AcceptVisitor(visitor);
        }

        /// <summary>
        /// A property the schema does not know counts as non-DN, so its values are never collected
        /// or rewritten. The first call here triggers the lazy schema initialisation.
        /// </summary>
        private static bool IsDNSyntax(SimpleCriteriaItem item)
        {
            CriteriaProperty p = CriteriaSchema.Value.GetProperty(item.Property);

            return p != null && p.Syntax == Schema.SyntaxType.DN;
        }

        /// <summary>
        /// Returns a DN only for a non-empty string that parses as one. For example, a non-string
        /// value, an empty string or a string holding value references each give null and are
        /// skipped by both DN visitors.
        /// </summary>
        private static DN GetDN(object value, bool valRefsAllowed)
        {
            string valueString = value as string;

            if (String.IsNullOrEmpty(valueString))
            {
                return null;
            }

            if (valRefsAllowed)
            {
                if (ValueReferenceExpression.ContainsValueReferences(valueString))
                {
                    // value references are not supported here            
                    return null;
                }

                // ADMValueReference should be already replaced with GUID at this point
                // thus this unescaping doesn't make sense. However, to be on the safe side...
                valueString = AdmValueReferenceUtils.Instance.Unescape(valueString);
            }

            bool isValidDN = DN.IsValid(valueString);

            return isValidDN ? new DN(valueString) : null;
        }        

        private static ICollection<IAdmObject> FindObjects(DN[] objectDNs)
        {
            // Each DN is bound through an AdsPath whose server part is the domain name taken from
            // that DN.
            return AdmObjectBinder.BindToObjects(
                Array.ConvertAll(objectDNs, dn => new AdsPath(Transform.ExtractDomainNameFromDN(dn), dn.ToString())),
                       null, false, null);
        }

        /// <summary>
        /// Lazy&lt;T&gt; with this constructor initialises once even when threads race, so the
        /// schema is built on first use and then shared.
        /// </summary>
        public static Lazy<CriteriaSchema> CriteriaSchema = new Lazy<CriteriaSchema>(() =>
        { 
            var schema = new CriteriaSchema();

            schema.Init(Adaxes.Adsi.Utils.ServiceContext.Instance);

            return schema;
        });

        /// <summary>
        /// Walks the criteria and gathers the distinct DN values of DN-syntax simple items. The set
        /// collapses repeats by DN equality.
        /// </summary>
        private class CollectDNsVisitor : CriteriaVisitor
        {
            public CollectDNsVisitor(bool valRefsAllowed)
            {
                this.valRefsAllowed = valRefsAllowed;
            }

            public override void Visit(SimpleCriteriaItem item)
            {
                base.Visit(item);

                if (!CriteriaSerializer.IsDNSyntax(item))
                    return;

                foreach (object v in item.Values)
                {
                    DN dn = CriteriaSerializer.GetDN(v, valRefsAllowed);

                    if (dn != null)
                    {
                        // The set is created only when a first DN appears, and GetResult turns
                        // "none found" into an empty array.
                        if (result == null)
                        {
                            result = new HashSet<DN>();
                        }

                        result.Add(dn);
                    }
                }
            }

            public DN[] GetResult()
            {
                return result?.ToArray() ?? Array.Empty<DN>();
            }

            readonly bool valRefsAllowed;
            HashSet<DN> result;
        }

        private class ReplaceDNsVisitor : CriteriaVisitor
        {
            public ReplaceDNsVisitor(ICollection<IAdmObject> objects, bool valRefsAllowed)
            {
                this.valRefsAllowed = valRefsAllowed;

                // The bound objects are keyed by their own DN, so the objects must have distinct
                // DNs or ToDictionary throws.
                dn2GuidPathMap = objects.ToDictionary(
                    obj => obj.ObjectInfo.DN,
                    obj => obj.ObjectInfo.ObjectGuid);
            }

            public override void Visit(SimpleCriteriaItem item)
            {
                base.Visit(item);

                if (!CriteriaSerializer.IsDNSyntax(item))
                    return;

                for (int i = 0; i < item.Values.Count; ++i)
                {
                    DN dn = CriteriaSerializer.GetDN(item.Values[i], valRefsAllowed);

                    // A DN that matched no bound object keeps its original string.
                    if (dn != null && dn2GuidPathMap.TryGetValue(dn, out Guid guid))
                    {
                        // The domain taken from the DN is kept with the GUID, so reading can
                        // search that domain first.
                        var domain = Adsi.Utils.AdsiHelper.GetObjectDomain(dn);

                        item.Values[i] =
                            new GuidWithDomainValue(guid, domain).ToString();
                    }
                }
            }

            readonly bool valRefsAllowed;
            readonly Dictionary<DN, Guid> dn2GuidPathMap;
        }

        /// <summary>
        /// Gathers every DN-syntax value that is in GUID form. GetResult stays null when none is
        /// found.
        /// </summary>
        private class CollectGuidsVisitor : CriteriaVisitor
        {
            public override void Visit(SimpleCriteriaItem item)
            {
                base.Visit(item);

                if (!CriteriaSerializer.IsDNSyntax(item))
                    return;

                foreach (object v in item.Values)
                {
                    if (GuidWithDomainValue.TryExtract(v, out GuidWithDomainValue guidValue))
                    {
                        if (result == null)
                        {
                            result = new CollectedGuidsResult();
                        }

                        result.AddValue(guidValue);
                    }
                }
            }

            public CollectedGuidsResult GetResult()
            {
                return result;
            }

            CollectedGuidsResult result;
        }

        /// <summary>
        /// Holds a GUID and where to look it up. A null Domain marks a bare GUID, an empty one a
        /// GUID path without a server, and any other value a named domain.
        /// </summary>
        private readonly struct GuidWithDomainValue
        {
            public GuidWithDomainValue(Guid guid, string domain)
            {
                this.Guid = guid;
                this.Domain = domain;
            }

            public override string ToString()
            {
                // A bare GUID is written in braces, and a domain-tagged one as a GUID AdsPath,
                // which TryExtract reads back.
                return Domain == null
                    ? Guid.ToString(GuidFormat, System.Globalization.CultureInfo.InvariantCulture)
                    : new AdsPath(Domain, Guid).ToString();
            }

            public Guid Guid { get; }

            public string Domain { get; }

            public static bool TryExtract(object value, out GuidWithDomainValue result)
            {
                result = default;

                // Non-string values are never GUID values, so they stay untouched when reading.
                if (!(value is string s))
                {
                    return false;
                }

                // The plain GUID form is tried first, and an AdsPath of GUID type second. Anything
                // else, such as an ordinary DN string, is rejected.
                if (Guid.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, out Guid g))
                {
                    result = new GuidWithDomainValue(g, null);
                    return true;
                }

                if (AdsPath.TryParse(s, out AdsPath path) && path.PathType == AdsPathType.Guid)
                {
                    // A missing server becomes an empty string rather than null, which sends this
                    // GUID to the configuration container search instead of the search everywhere.
                    result = new GuidWithDomainValue(path.Guid, path.Server ?? String.Empty);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Records which GUIDs were seen and which domain search, if any, should resolve each one.
        /// </summary>
        private class CollectedGuidsResult
        {
            /// <summary>
            /// Each GUID is put on at most one domain list. For example, a bare {g} followed by a
            /// domain-tagged g first stores false, then sets it to true and queues g for that
            /// domain. In the reverse order the bare copy is ignored. A second domain for an
            /// already tagged GUID is also ignored, so the first domain wins.
            /// </summary>
            public void AddValue(GuidWithDomainValue value)
            {
                if (guids.TryGetValue(value.Guid, out bool hasDomain))
                {
                    if (hasDomain || value.Domain == null)
                    {
                        return;
                    }

                    guids[value.Guid] = true;
                }
                else
                {
                    guids.Add(value.Guid, value.Domain != null);
                }

                if (value.Domain != null)
                {
                    if (!domain2GuidsMap.TryGetValue(value.Domain, out List<Guid> domainGuids))
                    {
                        domainGuids = new List<Guid>();
                        domain2GuidsMap.Add(value.Domain, domainGuids);
                    }

                    domainGuids.Add(value.Guid);
                }
            }

            /// <summary>
            /// Searches each domain for its queued GUIDs, then searches everywhere for whatever is
            /// still missing. That covers both bare GUIDs and GUIDs that a domain search did not
            /// find.
            /// </summary>
            public Dictionary<Guid, string> ResolveObjectGuids()
            {
                var result = new Dictionary<Guid, string>(guids.Count);

                foreach (var e in domain2GuidsMap)
                {
                    if (e.Value.Count == 0)
                    {
                        continue;
                    }

                    ResolveObjectGuids(
                        e.Key,
                        e.Value,
                        result);
                }

                // The result only holds requested GUIDs, so fewer entries than seen GUIDs means
                // some are still unresolved.
                if (result.Count < guids.Count) // non-maching GUIDs without Domain present
                {
                    // Collect GUIDs that has not been resolved
                    var guidsToResolve = new List<Guid>(guids.Count - result.Count);
                    foreach (var e in guids)
                    {
                        if (!result.ContainsKey(e.Key))
                        {
                            guidsToResolve.Add(e.Key);
                        }
                    }

                    if (guidsToResolve.Count > 0)
                    {
                        ResolveObjectGuids(null, guidsToResolve, result);
                    }

                    return result;
                }
                else
                {
                    return result;
                }
            }

            /// <summary>
            /// A null domain searches everywhere, an empty one searches the configuration
            /// container, and a named one searches that managed domain. Results are added to the
            /// shared dictionary.
            /// </summary>
            private void ResolveObjectGuids(
                string domainName,
                IEnumerable<Guid> guidsToResolve,
                Dictionary<Guid, string> result)
            {
                DirectorySearcherBuilder builder;

                if (domainName != null)
                {
                    if (domainName == String.Empty)
                    {
                        builder = DirectorySearcherBuilder.Default(Adaxes.Backend.BackendInfo.Instance.ConfigurationContainerPath);
                    }
                    else
                    {
                        if (!ManagedDomainServices.TryGetManagedDomain(domainName, out ManagedDomain domain))
                        {
                            // A domain that is not managed is skipped. Its GUIDs stay unresolved
                            // here and fall through to the search everywhere.
                            return;
                        }

                        builder = DirectorySearcherBuilder.Default(domain);
                    }
                }
                else
                {
                    builder = DirectorySearcherBuilder.Everywhere(null as ClientContext, false);
                }

                var searcher = builder
                    .AddPropertiesToLoad("objectGuid")
                    .Criteria(Adaxes.Directory.Criteria.Criteria.Create(guidsToResolve, "*"))
                    .Build();

                try
                {
                    foreach (AdmSearchResult searchResult in searcher)
                    {
                        Guid? resultGuid = searchResult.GetObjectGuid();

                        // Only the first DN found for a GUID is kept. Results with a non-DN path
                        // are ignored because they carry no DN to substitute.
                        if (resultGuid.HasValue &&
                            !result.ContainsKey(resultGuid.Value) &&
                            searchResult.AdsPath.PathType == AdsPathType.DN) // other path type cannot have a GUID
                        {
                            result.Add(resultGuid.Value, searchResult.AdsPath.DN);
                        }
                    }
                }
                catch (Exception) { }
            }

            /// <summary>
            /// Maps each seen GUID to whether some occurrence carried a domain.
            /// </summary>
            readonly Dictionary<Guid, bool> guids = new Dictionary<Guid, bool>();
            /// <summary>
            /// Domain names are compared without regard to case, so differently cased names share
            /// one search.
            /// </summary>
            readonly Dictionary<string, List<Guid>> domain2GuidsMap = new Dictionary<string, List<Guid>>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Puts resolved DNs back in place of GUID values. Values not in GUID form are left as they
        /// are.
        /// </summary>
        private class ReplaceGuidsVisitor : CriteriaVisitor
        {
            public ReplaceGuidsVisitor(
                IReadOnlyDictionary<Guid, string> guid2DnMap,
                bool valRefsAllowed)
            {
                this.guid2DnMap = guid2DnMap;
                this.valRefsAllowed = valRefsAllowed;
            }

            public override void Visit(SimpleCriteriaItem item)
            {
                base.Visit(item);

                if (!CriteriaSerializer.IsDNSyntax(item))
                    return;

                for (int i = 0; i < item.Values.Count; ++i)
                {
                    if (GuidWithDomainValue.TryExtract(item.Values[i], out GuidWithDomainValue objValue))
                    {
                        if (guid2DnMap.TryGetValue(objValue.Guid, out string dn))
                        {
                            if (valRefsAllowed)
                            {
                                // With value references allowed, the DN is escaped so that later
                                // value-reference processing reads it as literal text.
                                item.Values[i] = AdmValueReferenceUtils.Instance.Escape(dn);
                            }
                            else
                            {
                                item.Values[i] = dn;
                            }
                        }
                        else
                        {
                            // An unresolved GUID is reduced to the bare braced form, and any
                            // domain part is dropped.
                            item.Values[i] = objValue.Guid.ToString(GuidFormat, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }
            }

            readonly IReadOnlyDictionary<Guid, string> guid2DnMap;
            readonly bool valRefsAllowed;
        }
    }    
}
