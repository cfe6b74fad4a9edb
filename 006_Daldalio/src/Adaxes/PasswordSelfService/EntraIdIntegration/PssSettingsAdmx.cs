/*
 * Reads an embedded Group Policy administrative template (ADMX) and its English, German and French
 * language files (ADML), and translates between policy names, element ids and their localized
 * display names and labels. One process-wide instance is created on first use. The parsed template
 * is held only through a weak reference, and it is rebuilt from the resources whenever the garbage
 * collector has reclaimed it. Building parses the ADMX into categories, policies and element ids,
 * then applies each ADML in turn, adding that language's names and labels to case-insensitive
 * sets. Lookups by display name or label therefore accept any of the three languages and return
 * the language-neutral policy name or element id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration
{
    /// <summary>
    /// The public methods forward to the cached template; callers reach them through Instance.
    /// </summary>
    internal class PssSettingsAdmx
    {

        public static PssSettingsAdmx Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Lazy's parameterless constructor builds the instance with the implicit default
        /// constructor on the first read of Instance, and its default mode lets only one thread
        /// create it.
        /// </summary>
        private static readonly Lazy<PssSettingsAdmx> instance = new Lazy<PssSettingsAdmx>();
        /// <summary>
        /// Null until Admx is first read; the weak reference lets the garbage collector drop the
        /// parsed template when no caller holds it.
        /// </summary>
        private WeakReference<AdministrativeTemplate> admx;

        #region Resources

        /// <summary>
        /// Manifest resource names are the namespace-style prefix plus the file name; a const may
        /// use pathPrefix even though it is declared below.
        /// </summary>
        private const string pathTemplate = pathPrefix + "AdaxesSelfServiceClient.admx";
        private const string pathLangEN = pathPrefix + "en.AdaxesSelfServiceClient.adml";
        private const string pathLangDE = pathPrefix + "de.AdaxesSelfServiceClient.adml";
        private const string pathLangFR = pathPrefix + "fr.AdaxesSelfServiceClient.adml";
        private const string pathPrefix = "Daldalio.Adaxes.Resources.Admx.";

        #endregion

        private AdministrativeTemplate Admx
        {
            get
            {
                AdministrativeTemplate template;
                // TryGetTarget fails once the template has been collected, so this branch runs on
                // first use and again after every collection, reparsing all four resources.
                if (admx == null || !admx.TryGetTarget(out template))
                {
                    template = LoadAdmx(pathTemplate);
                    // Each language pass adds to the existing name and label sets instead of
                    // replacing them, so after three calls a policy can hold up to three display
                    // names, one per language, with equal names merged ignoring case.
                    template.ApplyLocalization(LoadAdml(pathLangEN));
                    template.ApplyLocalization(LoadAdml(pathLangDE));
                    template.ApplyLocalization(LoadAdml(pathLangFR));
                    this.admx = new WeakReference<AdministrativeTemplate>(template);
                }

                // Returning the local strong reference keeps the template alive for the caller
                // even if the weak reference is cleared right afterwards.
                return template;
            }
        }

        public List<string> GetCategoriesDisplayNames()
        {
            return Admx.GetCategoriesDisplayNames();
        }

        public string GetPolicyNameByDisplayName(string displayName)
        {
            // Returns null when no policy has that display name in any loaded language.
            return Admx.GetPolicyNameByDisplayName(displayName);
        }

        /// <summary>
        /// Policy names match ignoring case; an unknown name makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public HashSet<string> GetPolicyDisplayNames(string policyName)
        {
            return Admx.GetPolicyDisplayNames(policyName);
        }

        /// <summary>
        /// Returns null when the policy has no element with that label; an unknown policy name
        /// throws KeyNotFoundException.
        /// </summary>
        public string GetPolicyElementIdByLabel(string policyName, string label)
        {
            return Admx.GetPolicyElementIdByLabel(policyName, label);
        }

        /// <summary>
        /// The policy name matches ignoring case, but the element id must match exactly, because
        /// the elements dictionary uses the default comparer.
        /// </summary>
        public HashSet<string> GetPolicyElementLabels(string policyName, string element)
        {
            return Admx.GetPolicyElementLabels(policyName, element);
        }

        /// <summary>
        /// GetManifestResourceStream returns null for a name that is not embedded, and
        /// XmlReader.Create then throws ArgumentNullException; the stream is disposed only after
        /// Load has finished parsing it.
        /// </summary>
        private static AdministrativeTemplate LoadAdmx(string path)
        {
            using (var stream = typeof(PssSettingsAdmx).Assembly.GetManifestResourceStream(path))
            {
                return AdministrativeTemplate.Load(stream);
            }
        }

        private static AdministrativeTemplateLanguage LoadAdml(string path)
        {
            using (var stream = typeof(PssSettingsAdmx).Assembly.GetManifestResourceStream(path))
            {
                return AdministrativeTemplateLanguage.Load(stream);
            }
        }

        /// <summary>
        /// In-memory model of the ADMX: categories with display names, and policies keyed by name,
        /// each with its element ids and labels. Parsing stores only the raw references; the name
        /// and label sets stay empty until ApplyLocalization fills them.
        /// </summary>
        private class AdministrativeTemplate
        {
            /// <summary>
            /// Flattens the display names of all categories in category-list order; a name that
            /// appears in two categories is listed twice.
            /// </summary>
            public List<string> GetCategoriesDisplayNames()
            {
                List<string> displayNames = new List<string>();
                foreach (Category category in categories)
                {
                    foreach (string displayName in category.DisplayNames)
                    {
                        displayNames.Add(displayName);
                    }
                }

                return displayNames;
            }

            /// <summary>
            /// Linear scan over every policy, with a case-insensitive set lookup; if two policies
            /// share a display name, whichever the dictionary enumerates first is returned.
            /// </summary>
            public string GetPolicyNameByDisplayName(string displayName)
            {
                foreach (Policy policy in policies.Values)
                {
                    if (policy.DisplayNames.Contains(displayName))
                    {
                        return policy.Name;
                    }
                }

                return null;
            }

            public HashSet<string> GetPolicyDisplayNames(string policyName)
            {
                return policies[policyName].DisplayNames;
            }

            public HashSet<string> GetPolicyElementLabels(string policyName, string element)
            {
                return policies[policyName].Elements[element].Labels;
            }

            /// <summary>
            /// Returns the id of the first element whose label set contains the label, ignoring
            /// case.
            /// </summary>
            public string GetPolicyElementIdByLabel(string policyName, string label)
            {
                foreach (PolicyElement element in policies[policyName].Elements.Values)
                {
                    if (element.Labels.Contains(label))
                    {
                        return element.Id;
                    }
                }

                return null;
            }

            /// <summary>
            /// Must run after Load, because it only adds names to categories and policies that have
            /// already been parsed; each call covers one language.
            /// </summary>
            public void ApplyLocalization(AdministrativeTemplateLanguage adml)
            {
                foreach (Category category in categories)
                {
                    category.ApplyLocalization(adml);
                }

                foreach (Policy policy in policies.Values)
                {
                    policy.ApplyLocalization(adml);
                }
            }

            public static AdministrativeTemplate Load(Stream stream)
            {
                return Deserializer.Load(stream);
            }

            private List<Category> categories { get; } = new List<Category>();
            /// <summary>
            /// A nested class such as Deserializer may fill these private members directly;
            /// policies are keyed by the name attribute, ignoring case.
            /// </summary>
            private Dictionary<string, Policy> policies { get; } = new Dictionary<string, Policy>(StringComparer.OrdinalIgnoreCase);
            private class Category
            {
                public HashSet<string> DisplayNames { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                /// <summary>
                /// Raw displayName attribute: either a string-table reference in the form
                /// "$(string.Key)" or literal text.
                /// </summary>
                public string DisplayNameRef { get; set; }

                public void ApplyLocalization(AdministrativeTemplateLanguage adml)
                {
                    // A category without a displayName attribute keeps an empty name set.
                    if (string.IsNullOrEmpty(DisplayNameRef))
                    {
                        return;
                    }

                    // For "$(string.Cat_Main)" the key is "Cat_Main". A key missing from this
                    // language's string table makes GetString throw KeyNotFoundException; only an
                    // empty translation is skipped.
                    if (DisplayNameRef.StartsWith(Utils.StringKey.StartPart, StringComparison.OrdinalIgnoreCase))
                    {
                        string key = Utils.StringKey.Find(DisplayNameRef);
                        string localized = adml.GetString(key);
                        if (!string.IsNullOrEmpty(localized))
                        {
                            DisplayNames.Add(localized);
                        }
                    }
                    else
                    {
                        // Literal text is added on every language pass, and the set keeps a single
                        // copy.
                        DisplayNames.Add(DisplayNameRef);
                    }
                }
            }

            private class Policy
            {
                /// <summary>
                /// Language-neutral name from the name attribute, also used as this policy's key in
                /// the template's dictionary.
                /// </summary>
                public string Name { get; set; }
                public HashSet<string> DisplayNames { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                public string DisplayNameRef { get; set; }

                /// <summary>
                /// Keyed by element id with exact-case matching, and filled from the policy's
                /// elements block.
                /// </summary>
                public Dictionary<string, PolicyElement> Elements { get; } = new Dictionary<string, PolicyElement>();

                /// <summary>
                /// Raw presentation attribute, expected as "$(presentation.Key)" naming an entry in
                /// each language's presentation table.
                /// </summary>
                public string PresentationRef { get; set; }

                public void ApplyLocalization(AdministrativeTemplateLanguage adml)
                {
                    // The two steps are independent: display names come from the string table and
                    // element labels come from the presentation table.
                    ApplyDisplayNameLocalization(adml);
                    ApplyPresentationsLocalization(adml);
                }

                private void ApplyDisplayNameLocalization(AdministrativeTemplateLanguage adml)
                {
                    // Same rule as for categories: a displayName of "$(string.Pol_A)" adds the
                    // translation of key "Pol_A" for each language, and literal text is added as
                    // written.
                    if (DisplayNameRef.StartsWith(Utils.StringKey.StartPart, StringComparison.OrdinalIgnoreCase))
                    {
                        string key = Utils.StringKey.Find(DisplayNameRef);
                        string localized = adml.GetString(key);
                        if (!string.IsNullOrEmpty(localized))
                        {
                            DisplayNames.Add(localized);
                        }
                    }
                    else
                    {
                        DisplayNames.Add(DisplayNameRef);
                    }
                }

                private void ApplyPresentationsLocalization(AdministrativeTemplateLanguage adml)
                {
                    // Only references of the form "$(presentation.Key)" add labels; a policy with
                    // any other presentation value, or none at all, gets no element labels.
                    if (PresentationRef != null && PresentationRef.StartsWith(Utils.PresentationKey.StartPart, StringComparison.OrdinalIgnoreCase))
                    {
                        // For "$(presentation.Pol_Pres)" (24 characters), the key is the 8
                        // characters after the 15-character prefix, which gives "Pol_Pres".
                        string key = Utils.PresentationKey.Find(PresentationRef);
                        // A bare "$(presentation.)" gives length 16 - 15 - 1 = 0, an empty key, so
                        // it is skipped.
                        if (!string.IsNullOrEmpty(key))
                        {
                            foreach (PolicyElement element in Elements.Values)
                            {
                                // Element ids are matched to presentation refIds ignoring case. A
                                // presentation key or element id missing from this language's
                                // table throws KeyNotFoundException, while an element that has no
                                // label text returns null and is skipped.
                                string localized = adml.GetPresentationElementLabel(key, element.Id);
                                if (!string.IsNullOrEmpty(localized))
                                {
                                    element.Labels.Add(localized);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// One input element of a policy, identified by its id attribute; Labels collects its
            /// presentation label from each applied language.
            /// </summary>
            private class PolicyElement
            {
                public string Id { get; set; }

                public HashSet<string> Labels { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Forward-only XmlReader parser that keeps only what the lookups need: category
            /// display names and, for each policy, its name, display name, presentation reference
            /// and element ids. Everything else in the ADMX is read past.
            /// </summary>
            private static class Deserializer
            {
                public static AdministrativeTemplate Load(Stream stream)
                {
                    // Comments and insignificant whitespace are dropped so the loops below see
                    // only elements and text, and a DTD, if present, is ignored instead of
                    // processed.
                    XmlReaderSettings settings = new XmlReaderSettings
                    {
                        IgnoreComments = true,
                        IgnoreWhitespace = true,
                        DtdProcessing = DtdProcessing.Ignore
                    };

                    using (XmlReader xmlReader = XmlReader.Create(stream, settings))
                    {
                        AdministrativeTemplate doc = new AdministrativeTemplate();
                        // The helpers leave the reader on the closing tag of the section they
                        // read, so this loop resumes right after it.
                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case categoriesTag:
                                        ReadCategories(xmlReader, doc);
                                        break;

                                    case policiesTag:
                                        ReadPolicies(xmlReader, doc);
                                        break;
                                }
                            }
                        }

                        return doc;
                    }
                }

                /// <summary>
                /// Reads until the reader is again on a node named categories, which is the closing
                /// tag. An empty &lt;categories/&gt; has no closing tag and is skipped; otherwise
                /// the loop would run on into the rest of the document.
                /// </summary>
                private static void ReadCategories(XmlReader reader, AdministrativeTemplate doc)
                {
                    if (!reader.IsEmptyElement)
                    {
                        while (reader.Read() && reader.LocalName != categoriesTag)
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == categoryTag)
                            {
                                Category category = new Category();
                                // Only the displayName attribute is read; the category's child
                                // elements have other names, so the loop passes over them.
                                ReadCategory(reader, category);
                                doc.categories.Add(category);
                            }
                        }
                    }
                }

                private static void ReadCategory(XmlReader reader, Category category)
                {
                    category.DisplayNameRef = reader.GetAttribute("displayName");
                }

                private static void ReadPolicies(XmlReader reader, AdministrativeTemplate doc)
                {
                    if (!reader.IsEmptyElement)
                    {
                        while (reader.Read() && reader.LocalName != policiesTag)
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == policyTag)
                            {
                                Policy policy = new Policy();
                                ReadPolicy(reader, policy, policyTag);
                                // A later policy with the same name, ignoring case, replaces an
                                // earlier one; a policy without a name attribute gives a null key,
                                // which the dictionary indexer rejects with ArgumentNullException.
                                doc.policies[policy.Name] = policy;
                            }
                        }
                    }
                }

                /// <summary>
                /// The attributes are read while the reader is still on the policy start tag, and
                /// only then are the children walked.
                /// </summary>
                private static void ReadPolicy(XmlReader reader, Policy policy, string endTag)
                {
                    policy.Name = reader.GetAttribute("name");
                    policy.DisplayNameRef = reader.GetAttribute("displayName");
                    policy.PresentationRef = reader.GetAttribute("presentation");

                    if (!reader.IsEmptyElement)
                    {
                        // The endTag parameter stops the walk at the policy's closing tag; only
                        // the elements block is handled and other children are read past.
                        while (reader.Read() && reader.LocalName != endTag)
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementsTag)
                            {
                                ReadPolicyElements(reader, policy, elementsTag);
                            }
                        }
                    }
                }

                /// <summary>
                /// Every element node inside elements becomes a PolicyElement, but only those with
                /// an id attribute are kept; nested nodes without an id are created and dropped.
                /// </summary>
                private static void ReadPolicyElements(XmlReader reader, Policy policy, string endTag)
                {
                    if (!reader.IsEmptyElement)
                    {
                        while (reader.Read() && reader.LocalName != endTag)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                PolicyElement element = new PolicyElement();
                                ReadPolicyElement(reader, element);
                                if (!string.IsNullOrEmpty(element.Id))
                                {
                                    // A repeated id keeps the last element read.
                                    policy.Elements[element.Id] = element;
                                }
                            }
                        }
                    }
                }

                private static void ReadPolicyElement(XmlReader reader, PolicyElement element)
                {
                    element.Id = reader.GetAttribute("id");
                }

                private const string categoriesTag = "categories";
                private const string categoryTag = "category";
                private const string policiesTag = "policies";
                private const string policyTag = "policy";
                private const string elementsTag = "elements";
            }

            /// <summary>
            /// Both helpers extract a key by cutting off a fixed prefix and the final character.
            /// The caller checks the prefix, but the last character is dropped whatever it is.
            /// </summary>
            private static class Utils
            {
                public static class StringKey
                {
                    public const string StartPart = "$(string.";
                    public const string EndPart = ")";

                    public static string Find(string str)
                    {
                        int startIndex = StartPart.Length;
                        // For "$(string.Cat_Main)" (18 characters): start 9, length 18 - 9 - 1 =
                        // 8, which gives "Cat_Main". Any input shorter than 10 characters gives a
                        // negative length, and Substring throws ArgumentOutOfRangeException.
                        int length = str.Length - StartPart.Length - EndPart.Length;

                        return str.Substring(startIndex, length);
                    }
                }

                public static class PresentationKey
                {
                    public const string StartPart = "$(presentation.";
                    public const string EndPart = ")";

                    public static string Find(string str)
                    {
                        int startIndex = StartPart.Length;
                        // Same arithmetic with the 15-character prefix, so a 16-character
                        // reference yields an empty key.
                        int length = str.Length - StartPart.Length - EndPart.Length;

                        return str.Substring(startIndex, length);
                    }
                }
            }
        }

        /// <summary>
        /// One parsed ADML: its string table keyed by id and its presentation table keyed by
        /// presentation id, both ignoring case.
        /// </summary>
        private class AdministrativeTemplateLanguage
        {
            public string GetString(string key)
            {
                // Throws KeyNotFoundException for a key the table lacks; nothing here falls back
                // to another language.
                return strings[key];
            }

            public string GetPresentationElementLabel(string presentationKey, string elementId)
            {
                // Two lookups: the presentation by key, then its element by refId. Either missing
                // throws KeyNotFoundException, and an element without a label returns null.
                return presentations[presentationKey].GetElementLabel(elementId);
            }

            public static AdministrativeTemplateLanguage Load(Stream stream)
            {
                return Deserializer.Load(stream);
            }

            private Dictionary<string, string> strings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            private Dictionary<string, PolicyPresentation> presentations = new Dictionary<string, PolicyPresentation>(StringComparer.OrdinalIgnoreCase);
            private class PolicyPresentation
            {
                public string Id { get; set; }

                /// <summary>
                /// Keyed by each child's refId, ignoring case.
                /// </summary>
                public Dictionary<string, PresentationElement> Elements { get; } = new Dictionary<string, PresentationElement>(StringComparer.OrdinalIgnoreCase);

                public string GetElementLabel(string refId)
                {
                    return Elements[refId].Label;
                }
            }

            private class PresentationElement
            {
                public string RefId { get; set; }
                /// <summary>
                /// Stays null when the element was empty or held neither direct text nor a label
                /// child.
                /// </summary>
                public string Label { get; set; }
            }

            /// <summary>
            /// Parses only the stringTable and presentationTable sections of the ADML.
            /// </summary>
            private static class Deserializer
            {
                public static AdministrativeTemplateLanguage Load(Stream stream)
                {
                    XmlReaderSettings settings = new XmlReaderSettings
                    {
                        IgnoreComments = true,
                        IgnoreWhitespace = true,
                        DtdProcessing = DtdProcessing.Ignore
                    };

                    using (XmlReader xmlReader = XmlReader.Create(stream, settings))
                    {
                        AdministrativeTemplateLanguage doc = new AdministrativeTemplateLanguage();
                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                switch (xmlReader.LocalName)
                                {
                                    case stringTableTag:
                                        ReadStringTable(xmlReader, doc);
                                        break;

                                    case presentationTableTag:
                                        ReadPresentationTable(xmlReader, doc);
                                        break;
                                }
                            }
                        }

                        return doc;
                    }
                }

                /// <summary>
                /// ReadElementContentAsString already moves the reader past the string's closing
                /// tag onto the next node, so this loop reads by hand. After storing a string it
                /// continues without another Read, which would otherwise skip the following string
                /// element.
                /// </summary>
                private static void ReadStringTable(XmlReader reader, AdministrativeTemplateLanguage doc)
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.Read();
                        // Stops on the closing stringTable tag or at the end of the input.
                        while (!reader.EOF && reader.LocalName != stringTableTag)
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == stringTag)
                            {
                                string key = reader.GetAttribute("id");
                                if (!string.IsNullOrEmpty(key))
                                {
                                    // A repeated id, ignoring case, keeps the last text read; a
                                    // string without an id is stepped over.
                                    doc.strings[key] = reader.ReadElementContentAsString();
                                    continue;
                                }
                            }

                            reader.Read();
                        }
                    }
                }

                /// <summary>
                /// Stops at the closing presentationTable tag; an empty table element is skipped so
                /// the loop cannot run past it.
                /// </summary>
                private static void ReadPresentationTable(XmlReader reader, AdministrativeTemplateLanguage doc)
                {
                    if (!reader.IsEmptyElement)
                    {
                        while (reader.Read() && reader.LocalName != presentationTableTag)
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == presentationTag)
                            {
                                PolicyPresentation presentation = new PolicyPresentation();
                                ReadPresentation(reader, presentation, presentationTag);
                                // A later presentation with the same id, ignoring case, replaces
                                // an earlier one.
                                doc.presentations[presentation.Id] = presentation;
                            }
                        }
                    }
                }

                /// <summary>
                /// Each direct child element is passed to ReadPresentationElement with its own name
                /// as the end tag. That call consumes the child up to its closing tag, so nested
                /// label nodes never reach this loop.
                /// </summary>
                private static void ReadPresentation(XmlReader reader, PolicyPresentation presentation, string endTag)
                {
                    presentation.Id = reader.GetAttribute("id");

                    if (!reader.IsEmptyElement)
                    {
                        while (reader.Read() && reader.LocalName != endTag)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                PresentationElement element = new PresentationElement();
                                ReadPresentationElement(reader, element, reader.LocalName);
                                // A child without refId is skipped; a repeated
                                // refId keeps the last one read.
                                if (element.RefId != null)
                                {
                                    presentation.Elements[element.RefId] = element;
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Handles two label shapes: text directly inside the element, as in &lt;checkBox
                /// refId="Flag"&gt;Turn on&lt;/checkBox&gt;, or a label child, as in &lt;textBox
                /// refId="Url"&gt;&lt;label&gt;Address&lt;/label&gt;&lt;/textBox&gt;.
                /// </summary>
                private static void ReadPresentationElement(XmlReader reader, PresentationElement element, string endTag)
                {
                    element.RefId = reader.GetAttribute("refId");

                    if (!reader.IsEmptyElement)
                    {
                        reader.Read();
                        // With whitespace ignored, a Text node first means the label is the
                        // element's own text; ReadContentAsString leaves the reader on the closing
                        // tag, which the caller's next Read steps over.
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            element.Label = reader.ReadContentAsString();
                        }
                        else
                        {
                            // Walks to this element's closing tag and reads past other children;
                            // if several label children occur, the last one wins.
                            while (!reader.EOF && reader.LocalName != endTag)
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == labelTag)
                                {
                                    // ReadElementContentAsString moves past the closing label tag
                                    // itself, so this branch does no extra Read.
                                    element.Label = reader.ReadElementContentAsString();
                                }
                                else
                                {
                                    reader.Read();
                                }
                            }
                        }
                    }
                }

                private const string stringTableTag = "stringTable";
                private const string stringTag = "string";
                private const string presentationTableTag = "presentationTable";
                private const string presentationTag = "presentation";
                private const string labelTag = "label";
            }
        }
    }
}
