using System;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.CriteriaParsing;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
    /// <summary>
    /// Writes and reads select-object parameters as XML rooted at "selectObjectParams".
    /// </summary>
    internal static class SelectObjectParametersSerializer
    {
        #region METHODS

        public static void Serialize(XmlWriter writer, IAdmSelectObjectParameters parameters)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            var model = new SelectObjectParametersXmlModel(parameters);

            XmlSerializer serializer = new XmlSerializer(model.GetType());
            var namespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps XmlSerializer from adding xsi
            // and xsd namespace declarations to the root.
            namespaces.Add(string.Empty, string.Empty);
            serializer.Serialize(writer, model, namespaces);
        }

        public static AdmSelectObjectParameters Deserialize(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            try
            {
                // The first attempt reads without a namespace. An InvalidOperationException from
                // it triggers the fallback below.
                return DeserializeImpl(reader, null);
            }
            catch (InvalidOperationException)
            {
                // ...try the default namespace again: previous code generated qualified node names with namespace
                return DeserializeImpl(reader,
                    "http://daldalio.com/adaxes");
            }
        }

        private static AdmSelectObjectParameters DeserializeImpl(XmlReader reader, string defaultNamespace)
        {
            XmlSerializer serializer = new XmlSerializer(
                typeof(SelectObjectParametersXmlModel), defaultNamespace);

            var model = (SelectObjectParametersXmlModel)serializer.Deserialize(reader);
            return model.GetParameters();
        }

        #endregion
    }

    /// <summary>
    /// This is the XML shape of the parameters. The constructor never sets Filter, so serialized
    /// output has no filter attribute. Filter only arrives from XML being read.
    /// </summary>
    [XmlRoot(SelectObjectParametersXmlModel.XmlRoot)]
    public class SelectObjectParametersXmlModel
    {
        #region CONSTS

        public const string XmlRoot = "selectObjectParams";

        #endregion

        #region FIELDS

        private CriteriaXmlModel criteriaModel;
        private string filter;
        private bool allowMultipleSelection;
        /// <summary>
        /// These defaults apply when XML being read omits the attribute: no base object and a
        /// subtree scope.
        /// </summary>
        private string baseObjectIdentifier = String.Empty;
        private ADS_SCOPEENUM scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

        #endregion

        #region LIFECYCLE

        public SelectObjectParametersXmlModel()
        {
        }

        public SelectObjectParametersXmlModel(IAdmSelectObjectParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            // A missing base object becomes null here. GetParameters treats both null and empty as
            // "no base object".
            this.baseObjectIdentifier = parameters.BaseObject?.Identifier;
            var criteria = (Criteria)parameters.GetCriteria();
            this.criteriaModel = CriteriaSerializer.CreateXmlModel(criteria,
                true, true);
            this.scope = parameters.Scope;

            this.allowMultipleSelection = parameters.AllowMultipleSelection;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets or sets the identifier of a base object.
        /// Base object, when specified, is an object, from which the search needs to be started.
        /// </summary>
        /// <value>The identifier of a base object.</value>
        [XmlAttribute("baseObject")]
        public string BaseObject
        {
            get
            {
                return this.baseObjectIdentifier;
            }
            set
            {
                this.baseObjectIdentifier = value;
            }
        }

        /// <summary>
        /// Gets or sets a criteria, which should be used to search and show filtered items.
        /// </summary>
        /// <value>A criteria, which should be used to filter shown items.</value>
        [XmlElement("criteria")]
        public CriteriaXmlModel Criteria
        {
            get
            {
                return this.criteriaModel;
            }
            set
            {
                this.criteriaModel = value;
            }
        }

        /// <summary>
        /// Gets or sets a filter.
        /// </summary>
        /// <value>A filter, which was typed by the user.</value>
        [XmlAttribute("filter")]
        public string Filter
        {
            get
            {
                return this.filter;
            }
            set
            {
                this.filter = value;
            }
        }

        /// <summary>
        /// Gets or sets a search scope.
        /// </summary>
        [XmlAttribute("scope")]
        public int Scope
        {
            get
            {
                return (int)this.scope;
            }
            set
            {
                this.scope = (ADS_SCOPEENUM)value;
            }
        }

        /// <summary>
        /// Determines whether only a single item or multiple items could be selected.
        /// </summary>
        /// <value>If it is allowed to select multiple items, then true; otherwise, false.</value>
        [XmlAttribute("allowMultiSel")]
        public bool AllowMultipleSelection
        {
            get
            {
                return this.allowMultipleSelection;
            }
            set
            {
                this.allowMultipleSelection = value;
            }
        }

        #endregion

        #region METHODS

        public AdmSelectObjectParameters GetParameters()
        {
            AdmSelectObjectParameters result = new AdmSelectObjectParameters
            {
                BaseObject = string.IsNullOrEmpty(this.baseObjectIdentifier)
                    ? null
                    : new AdmObjectReference(this.baseObjectIdentifier),
                Scope = this.scope,
                AllowMultipleSelection = this.allowMultipleSelection
            };

            Criteria criteria;
            // The typed filter is parsed only when there is no criteria model or the model has no
            // types. Otherwise the model wins and the filter is ignored.
            if (!string.IsNullOrEmpty(this.filter) &&
                (this.criteriaModel == null || this.criteriaModel.Types.IsNullOrEmpty()))
            {
                criteria = CriteriaParser.ParseSafe(this.filter,
                    new CriteriaParsingContext(false, true, ServiceContext.Instance));
            }
            else
            {
                // With neither a filter nor a model, the result is an empty Criteria.
                criteria = this.criteriaModel != null
                    ? CriteriaSerializer.ConvertToCriteria(this.criteriaModel, true, true)
                    : new Criteria();
            }

            result.SetCriteria(criteria);

            return result;
        }

        #endregion
    }
}
