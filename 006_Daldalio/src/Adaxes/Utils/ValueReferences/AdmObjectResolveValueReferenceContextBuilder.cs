using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using ADSI = Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// A builder for <see cref="ResolveValueReferenceContext"/>.
	/// </summary>
	class AdmObjectResolveValueReferenceContextBuilder
	{
		/// <summary>
		/// Initializes a new instance of <see cref="AdmObjectResolveValueReferenceContextBuilder"/>.
		/// </summary>
		/// <param name="admObject">An Adaxes object.</param>
		public AdmObjectResolveValueReferenceContextBuilder(IAdmObject admObject)
		{
			this.admObject = admObject;
		}

		/// <summary>
		/// Specifies an object used to resolve attributes aliases.
		/// </summary>
		public AdmObjectResolveValueReferenceContextBuilder SetAliasResolver(IPropertyAliasResolver value)
		{
			aliasResolver = value;
			return this;
		}

		/// <summary>
		/// Specifies an object used to check whether a name is the name of property and not an alias.
		/// </summary>
		public AdmObjectResolveValueReferenceContextBuilder SetSyntaxDetector(IPropertySyntaxDetector value)
		{
			syntaxDetector = value;
			return this;
		}

		/// <summary>
		/// Specifies an object to retrieve property value.
		/// </summary>
		public AdmObjectResolveValueReferenceContextBuilder SetCustomValueRetriever(IPropertyValueRetriever value)
		{
			customValueRetriever = value;
			return this;
		}

		/// <summary>
		/// Specifies an object used to turn property values into strings; left null unless set.
		/// </summary>
		public AdmObjectResolveValueReferenceContextBuilder SetValueFormatter(IPropertyValueFormatter value)
		{
			valueFormatter = value;
			return this;
		}

		/// <summary>
		/// Creates <see cref="ResolveValueReferenceContext"/> instance based on the builder settings.
		/// </summary>
		public ResolveValueReferenceContext BuildResult()
		{
			// Without a custom retriever the object's own properties are the only source; with
			// one, both are passed to the composite with the custom retriever first.
			AdmObjectPropertyValueRetriever admObjectValueRetriever = new AdmObjectPropertyValueRetriever(admObject);
			IPropertyValueRetriever propertyValueRetriever;
			if (customValueRetriever == null)
			{
				propertyValueRetriever = admObjectValueRetriever;
			}
			else
			{
				propertyValueRetriever = new CompositePropertyValueRetriever(customValueRetriever, admObjectValueRetriever);
			}

			IPropertyAliasResolver propertyAliasResolver = aliasResolver;
			if (propertyAliasResolver == null)
			{
				// When no alias resolver was set, one is built from the object itself, so a null
				// object fails here.
				propertyAliasResolver = PropertyListAliasResolver.Create(admObject);
			}

			// The syntax detector falls back to the service schema when none was set, and the
			// formatter stays null unless set.
			return new ResolveValueReferenceContext(propertyAliasResolver, propertyValueRetriever, syntaxDetector ?? new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema))
			{
				ObjectClass = AdsiHelper.GetObjectClassName(admObject),
				DirectoryTypes = admObject != null ? (Directory.DirectoryTypes)((ADSI.IAdmTop)admObject).DirectoryType : default(Directory.DirectoryTypes),
				ValueFormatter = valueFormatter
			};
		}

		readonly IAdmObject admObject;
		IPropertyAliasResolver aliasResolver;
		IPropertySyntaxDetector syntaxDetector;
		IPropertyValueRetriever customValueRetriever;
		IPropertyValueFormatter valueFormatter;
	}
}
