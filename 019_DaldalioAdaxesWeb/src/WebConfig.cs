/*
 * Reads the web settings section from XML into typed properties. ReadXml takes five mandatory
 * integers in fixed order, then the optional objectTypes, exportProviders, uiCultures and
 * possibleGridPageSizes elements in that order, then configurationSetId. Current fetches the
 * section once through ConfigurationManager and caches it statically for all requests. Bad
 * provider types, culture names and page sizes are logged as warnings and skipped rather than
 * failing the section.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml.Serialization;
using System.Configuration;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Export;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;


namespace Daldalio.Adaxes.Web
{
	/// <summary>
	/// Instances are produced only by ConfigurationManager reading the "daldalio.adaxes/web"
	/// section; WriteXml and the instance GetSchema throw NotSupportedException.
	/// </summary>
	[XmlRoot("web", Namespace=XmlSerializationInfo.AdaxesWebNS)]
	[XmlSchemaProvider("GetSchema")]
	public sealed class WebConfig : IXmlSerializable
	{
		#region Xsd Types

		private const string sectionName = "daldalio.adaxes/web";
		private const string xsdType = "WebConfigSection";

		/// <summary>
		/// Element local names; every read matches them together with the AdaxesWeb namespace, so
		/// an element in another namespace counts as absent or wrong.
		/// </summary>
		private const string elementConfigurationSetId = "configurationSetId";
		private const string elementGridPageSize = "gridPageSize";
		private const string elementGridPageCount = "gridPageCount";
		private const string elementGridPageSizePrintView = "gridPageSizePrintView";
		private const string elementTreeViewSubnodesSizeLimit = "treeViewSubnodesSizeLimit";
		private const string elementGridSizeLimit = "gridSizeLimit";
		private const string elementObjectTypes = "objectTypes";
		private const string elementObjectType = "objectType";
		private const string elementExportProviders = "exportProviders";
		private const string elementProvider = "provider";
		private const string elementUICultures = "uiCultures";
		private const string elementUICulture = "uiCulture";
		private const string elementPossibleGridPageSizes = "possibleGridPageSizes";

		#endregion

		#region Singleton

		/// <summary>
		/// Cached section instance, null until GetSection has returned one; all callers share it.
		/// </summary>
		private static WebConfig current;
		/// <summary>
		/// True only while GetSection runs inside the lock; because Monitor locks are re-entrant,
		/// only a call on the same thread during that read can see it true.
		/// </summary>
		private static bool isCurrentInstanceBeingCreated;
		private static readonly object currentSync = new object();

		#endregion

		#region Private Properties

		private string configurationSetId;
		private int gridPageSize;
		private int gridPageCount;
		private int gridPageSizePrintView;
		private int treeViewSubnodesSizeLimit;
		private int gridSizeLimit;
		/// <summary>
		/// Keyed case-insensitively by ReadObjectTypes; stays null when the section has no
		/// objectTypes element, as do the other list fields when their elements are missing.
		/// </summary>
		private Dictionary<string, DirectoryObjectType> objectTypes;
		/// <summary>
		/// Provider type names as written in the config; ExportProviders turns them into instances
		/// on first use.
		/// </summary>
		private List<string> exportProviderTypes;
		private List<IExportProvider> exportProviders;
		private List<CultureInfo> uiCultures;
		private List<int> possibleGridPageSizes;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the configuration set identifier.
		/// </summary>
		public string ConfigurationSetId
		{
			get { return configurationSetId; }
			set { configurationSetId = value; }
		}

		/// <summary>
		/// Gets the current <see cref="WebConfig"/> instance
		/// </summary>
		public static WebConfig Current
		{
			get
			{
				if (current == null)
				{
					lock (currentSync)
					{
						// A nested read on this thread while the section is still being built gets
						// null instead of starting GetSection again.
						if (isCurrentInstanceBeingCreated)
						{
							return null;
						}

						try
						{
							isCurrentInstanceBeingCreated = true;
							// If GetSection returns null the field stays null and the next read
							// tries again; a section of another type makes the cast throw
							// InvalidCastException.
							current = (WebConfig)ConfigurationManager.GetSection(sectionName);
						}
						finally
						{
							// Reset in finally so that a throwing GetSection does not leave every
							// later call returning null.
							isCurrentInstanceBeingCreated = false;
						}
					}
				}

				return current;
			}
		}		

		/// <summary>
		/// Gets the list of exprot providers
		/// </summary>
		public IList<IExportProvider> ExportProviders
		{
			get
			{
				if (exportProviders == null)
				{
					if (exportProviderTypes == null)
					{
						return null;
					}

					List<IExportProvider> providers = new List<IExportProvider>();

					// Each name is resolved on its own; AddProvider logs and skips any it cannot
					// create, so the list may be shorter than the names.
					foreach (string providerType in exportProviderTypes)
					{
						AddProvider(providerType, providers);
					}

					// Stores the list only if no other thread got there first; a thread that loses
					// the race drops its own list and instances, so all callers share one set.
					Interlocked.CompareExchange<List<IExportProvider>>(ref exportProviders, providers, null);
				}

				return exportProviders.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets a possible number of items to be displayed on the grid page.
		/// </summary>
		public int GridPageSize
		{
			get { return gridPageSize; }			
		}

		/// <summary>
		/// Gets a possible number of pages to be displayed on the grid control headers.
		/// </summary>
		public int GridPageCount
		{
			get { return gridPageCount; }
		}

		/// <summary>
		/// Gets a possible number of items to be displayed on print view
		/// </summary>
		public int GridPageSizePrintView
		{
			get { return gridPageSizePrintView;	}
		}

		/// <summary>
		/// Gets a number of "child" items to load if their number is not restricted.
		/// </summary>
		public int GridSizeLimit
		{
			get { return gridSizeLimit; }
		}

		/// <summary>
		/// Gets a list of known type names
		/// </summary>
		public ICollection<string> ObjectTypeNames
		{
			get { return objectTypes.Keys; }
		}

		/// <summary>
		/// Gets a list of possible page sizes for the grid.
		/// </summary>
		public IList<int> PossibleGridPageSizes
		{
			get { return possibleGridPageSizes.AsReadOnly(); }
		}

		/// <summary>
		/// Gets a list of UI cultures
		/// </summary>
		public ICollection<CultureInfo> UICultures
		{
			get { return uiCultures.AsReadOnly(); }
		}

		/// <summary>
		/// Gets a max size of a tree view child objects.
		/// </summary>
		public int TreeViewSubnodesSizeLimit
		{
			get { return treeViewSubnodesSizeLimit; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Resolves object type by its name
		/// </summary>
		/// <param name="name">the type name</param>
		/// <returns>the object type that have the specified name.</returns>
		/// <exception cref="ArgumentNullException">if <paramref name="name"/> is a null reference.</exception>
		public DirectoryObjectType GetObjectType(string name)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			DirectoryObjectType res;
			// Lookup uses the OrdinalIgnoreCase comparer, so "User" and "user" find the same
			// entry; an unknown name yields null rather than an exception.
			if (objectTypes.TryGetValue(name, out res))
			{
				return res;
			}
			return null;
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Gets the service pack from the operating system with service pack
		/// </summary>
		/// <param name="operationSystemWithServicePack">Operating system description string with service pack.</param>
		/// <returns>The service pack from the operating system description.</returns>
		/// <exception cref="ArgumentNullException">if <paramref name="operationSystemWithServicePack"/> is a null reference or empty string.</exception>
		public static string BuildOperationSystemServicePack(string operationSystemWithServicePack)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(operationSystemWithServicePack, "operationSystemWithServicePack");
			// The dash only signals that a service pack is present; its position plays no further
			// part.
			int index = operationSystemWithServicePack.IndexOf("-");
			if (index == -1)
			{
				//it does not contain service pack
				return null;
			}
			//trim last spaces
			operationSystemWithServicePack = operationSystemWithServicePack.TrimEnd();
			//gets last number
			string lastNumber = operationSystemWithServicePack.Substring(operationSystemWithServicePack.Length - 1);

			// Exactly one character is taken: "Server - SP2 " trims to "Server - SP2", whose last
			// character gives "Service Pack 2".
			return "Service Pack " + lastNumber;
		}

		#endregion

		#region Private methods

		private static void AddProvider(string providerType, List<IExportProvider> providers)
		{
			try
			{
				// throwOnError false makes an unknown name return null instead of throwing;
				// without an assembly-qualified name, only the calling assembly and mscorlib are
				// searched.
				Type type = Type.GetType(providerType, false);
				if (type == null)
				{
					string warning = ExceptionHelper.FormatMessage(Strings.ErrorExportProviderTypeNotFoundTemplate, providerType);
					LogReadingConfigWarning(warning, null);
					return;
				}

				// Needs a public parameterless constructor; the as-cast yields null for a type
				// that does not implement IExportProvider.
				IExportProvider provider = Activator.CreateInstance(type) as IExportProvider;
				if (provider == null)
				{
					string warnint = ExceptionHelper.FormatMessage(Strings.ErrorExportProviderNotImplementTemlate, providerType, typeof(IExportProvider).FullName);
					LogReadingConfigWarning(warnint, null);
					return;
				}
				providers.Add(provider);
			}
			catch (Exception e)
			{
				// Any other failure, such as a throwing constructor, is logged with the exception
				// attached and the provider skipped; nothing propagates to the caller.
				string warning = ExceptionHelper.FormatMessage(Strings.ErrorExportProviderNotLoadedTemplate, providerType);
				LogReadingConfigWarning(warning, e);
			}			
		}

		#endregion

		#region Private members for reading config

		private void ReadObjectTypes(XmlReader reader)
		{
			// Two objectType entries whose names differ only in case collide, and Add then throws
			// ArgumentException, which aborts ReadXml.
			objectTypes = new Dictionary<string, DirectoryObjectType>(StringComparer.OrdinalIgnoreCase);
			reader.ReadStartElement(); //objectTypes

			reader.MoveToContent();
			// Loops while the reader sits on an objectType element in the AdaxesWeb namespace; the
			// first other node ends the list.
			while ((reader.NodeType == XmlNodeType.Element) &&
				(reader.LocalName == elementObjectType) && (reader.NamespaceURI == XmlSerializationInfo.AdaxesWebNS))
			{
				DirectoryObjectType objectType = new DirectoryObjectType();
				// DirectoryObjectType.ReadXml must leave the reader on this objectType's end tag,
				// which the next call consumes.
				objectType.ReadXml(reader);
				objectTypes.Add(objectType.Name, objectType);
				reader.ReadEndElement();
				reader.MoveToContent();
			}
			reader.ReadEndElement();
			reader.MoveToContent();
		}

		private void ReadExportProviders(XmlReader reader)
		{
			exportProviderTypes = new List<string>();
			reader.ReadStartElement(); //exportProviders

			reader.MoveToContent();
			while ((reader.NodeType == XmlNodeType.Element) &&
				(reader.LocalName == elementProvider) && (reader.NamespaceURI == XmlSerializationInfo.AdaxesWebNS))
			{
				// Type names are stored exactly as written, without trimming; ReadElementString
				// also moves past the element's end tag.
				string reference = reader.ReadElementString();
				exportProviderTypes.Add(reference);
				reader.MoveToContent();
			}
			reader.ReadEndElement();
			reader.MoveToContent();
		}

		private void ReadUICultures(XmlReader reader)
		{
			uiCultures = new List<CultureInfo>();
			// Used as a set of accepted culture names, compared case-insensitively; the bool
			// values are never read.
			Dictionary<string, bool> differentCultures = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
			reader.ReadStartElement(); //uiCultuires

			reader.MoveToContent();
			while ((reader.NodeType == XmlNodeType.Element) &&
				(reader.LocalName == elementUICulture) && (reader.NamespaceURI == XmlSerializationInfo.AdaxesWebNS))
			{
				string cultureName = reader.ReadElementString().Trim();

				CultureInfo cultureInfo;
				try
				{
					// CreateSpecificCulture turns a neutral name into a specific culture, so "fr"
					// and "fr-FR" both yield fr-FR and the second is dropped as a duplicate.
					cultureInfo = CultureInfo.CreateSpecificCulture(cultureName);
				}
				catch (ArgumentException)
				{
					// An unknown culture name is logged and skipped; the reader has already moved
					// past the element before continue.
					string warning = ExceptionHelper.FormatMessage(Strings.CultureNameIsNotValidTemplate, cultureName);
					LogReadingConfigWarning(warning, null);
					continue;
				}

				if (!differentCultures.ContainsKey(cultureInfo.Name))
				{
					// A culture without loadable resources is dropped silently, with no warning
					// logged.
					if (DoesCultureResourcesExist(cultureInfo))
					{
						differentCultures.Add(cultureInfo.Name, false);
						uiCultures.Add(cultureInfo);
					}					
				}
			}
			reader.ReadEndElement();
			reader.MoveToContent();
		}

		private static bool DoesCultureResourcesExist(CultureInfo cultureInfo)
		{
			if (cultureInfo.Name == "en-US")
			{
				// for U.S. English culture, no satellite assembly is present, 
				// system will use main assembly resources
				return true;
			}

			try
			{
				// GetSatelliteAssembly throws FileNotFoundException when no satellite exists for
				// this culture; that case falls through to the parent check.
				System.Reflection.Assembly.GetExecutingAssembly().GetSatelliteAssembly(cultureInfo);
				return true;
			}
			catch (System.IO.FileNotFoundException)
			{
			}

			// The invariant culture has an empty name, so this step runs only for a culture with a
			// real parent, e.g. de-AT checks de. Exceptions other than FileNotFoundException are
			// not caught here.
			if (!string.IsNullOrEmpty(cultureInfo.Parent.Name))
			{
				try
				{
					System.Reflection.Assembly.GetExecutingAssembly().GetSatelliteAssembly(cultureInfo.Parent);
					return true;
				}
				catch (System.IO.FileNotFoundException)
				{
				}
			}

			return false;
		}

		private void ReadPossibleGridPageSizes(XmlReader reader)
		{
			// ReadElementString reads the text and moves past the element; StringArrayConverter
			// splits it at commas.
			string strValue = reader.ReadElementString();
			StringArrayConverter strArrayConverter = new StringArrayConverter();
			string[] strSizeArray = (string[])strArrayConverter.ConvertFrom(strValue);
			possibleGridPageSizes = new List<int>(strSizeArray.Length);
			foreach (string s in strSizeArray)
			{
				int val;
				// Parsing is invariant and allows surrounding white space; non-numbers, zero and
				// negatives are logged and skipped. "10, 20, abc, 0" keeps 10 and 20 and logs two
				// warnings.
				if (!Int32.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out val) || val <= 0)
				{
					string warning = ExceptionHelper.FormatMessage(Strings.PageSizeInvalidTemplate, s);
					LogReadingConfigWarning(warning, null);
				}
				else
				{
					possibleGridPageSizes.Add(val);
				}
			}
			reader.MoveToContent();
		}

		private static void LogReadingConfigWarning(string warning, Exception innerException)
		{
			// The ConfigurationErrorsException only carries the log entry and is never thrown, so
			// configuration reading continues.
			string errorMessage = ExceptionHelper.FormatMessage(Strings.ConfigReadingWarningTemplate, warning);
			errorMessage = FormattedMessageUtils.EnsureAccuracy(errorMessage);

			ConfigurationErrorsException exception;

			if (innerException == null)
			{
				exception = new ConfigurationErrorsException(errorMessage);
			}
			else
			{
				exception = new ConfigurationErrorsException(errorMessage, innerException);
			}

			Logger.Log(MessageType.Warning, exception);
		}

		#endregion

		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			throw new NotSupportedException();
		}

		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (reader.NodeType != XmlNodeType.Element)
			{
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			reader.ReadStartElement();
			reader.MoveToContent();			

			// gridPageSize
			string strGridPageSize = reader.ReadElementString(elementGridPageSize, XmlSerializationInfo.AdaxesWebNS);
			// Mandatory: ReadElementString throws XmlException if the next element is not
			// gridPageSize, and Int32.Parse throws on non-numeric or out-of-range text. No range
			// check follows, so zero or negative values are accepted.
			gridPageSize = Int32.Parse(strGridPageSize, CultureInfo.InvariantCulture);
			reader.MoveToContent();

			// gridPageCount
			string strGridPageCount = reader.ReadElementString(elementGridPageCount, XmlSerializationInfo.AdaxesWebNS);
			gridPageCount = Int32.Parse(strGridPageCount, CultureInfo.InvariantCulture);
			reader.MoveToContent();

			// gridPageSizePrintView
			string strGridPageSizePrintView = reader.ReadElementString(elementGridPageSizePrintView, XmlSerializationInfo.AdaxesWebNS);
			gridPageSizePrintView = Int32.Parse(strGridPageSizePrintView, CultureInfo.InvariantCulture);
			reader.MoveToContent();

			//treeViewSubnodesSizeLimit
			string strTreeViewSubnodesSizeLimit = reader.ReadElementString(elementTreeViewSubnodesSizeLimit, XmlSerializationInfo.AdaxesWebNS);
			treeViewSubnodesSizeLimit = Int32.Parse(strTreeViewSubnodesSizeLimit, CultureInfo.InvariantCulture);
			
			//gridSizeLimit 
			string strGridSizeLimit = reader.ReadElementString(elementGridSizeLimit, XmlSerializationInfo.AdaxesWebNS);
			gridSizeLimit = Int32.Parse(strGridSizeLimit, CultureInfo.InvariantCulture);
			reader.MoveToContent();

			//objectTypes
			if ((reader.NodeType == XmlNodeType.Element) && (reader.LocalName == elementObjectTypes) && 
				(reader.NamespaceURI == XmlSerializationInfo.AdaxesWebNS))
			{
				// Each optional list is read only when the reader stands on it, so any may be
				// omitted; one placed out of order is not read here and is then met by the
				// configurationSetId step.
				ReadObjectTypes(reader);
			}
			
			//exportProviders
			if ((reader.NodeType == XmlNodeType.Element) && (reader.LocalName == elementExportProviders) && 
				(reader.NamespaceURI == XmlSerializationInfo.AdaxesWebNS))
			{
				ReadExportProviders(reader);
			}

			//uiCultures
			if ((reader.NodeType == XmlNodeType.Element) && (reader.LocalName == elementUICultures) &&
				(reader.NamespaceURI == XmlSerializationInfo.AdaxesWebNS))
			{
				ReadUICultures(reader);
			}

			//possibleGridPageSizes
			if ((reader.NodeType == XmlNodeType.Element) && (reader.LocalName == elementPossibleGridPageSizes) &&
				(reader.NamespaceURI == XmlSerializationInfo.AdaxesWebNS))
			{
				ReadPossibleGridPageSizes(reader);
			}

			// configurationSetId
			reader.MoveToContent();
            // A non-empty element supplies the identifier; the element is required, since
            // ReadElementString throws if the reader is on the closing root tag instead.
            if (!reader.IsEmptyElement)
			{
				configurationSetId = reader.ReadElementString(elementConfigurationSetId, XmlSerializationInfo.AdaxesWebNS);
			}
			else
			{
				// An empty element is consumed and the identifier falls back to Guid.Empty in the
				// default format.
				reader.ReadStartElement();
				configurationSetId = Guid.Empty.ToString("", CultureInfo.InvariantCulture);
			}
		}

		public void WriteXml(XmlWriter writer)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region XmlSchemaProvider members

		/// <summary>
		/// Add the schema for the WebConfig type to the schemas 
		/// param.
		/// </summary>
		/// <param name="schemas"></param>
		/// <returns>
		/// WebConfig XmlQualifiedName
		/// </returns>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
			{
				throw new ArgumentNullException("schemas");
			}

			// Adds the shared schema object, loading the XSD on first use; the returned name tells
			// the serializer which schema type describes this class.
			schemas.Add(XmlSerializationInfo.AdaxesWebSchema);
			return new XmlQualifiedName(xsdType, XmlSerializationInfo.AdaxesWebNS);
		}

		#endregion
	}
}
