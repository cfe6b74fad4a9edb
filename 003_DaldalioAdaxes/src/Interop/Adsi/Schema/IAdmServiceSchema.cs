/*
 * Gives access to a service schema through collections of syntaxes, properties, classes and
 * matching rules. It also offers name-based queries that return IADsCollection, and single-object
 * lookups that return IADsClass or IADsProperty within a context name. Beyond enumeration, it
 * picks an instantiated object class from a list of class names and reports a property's
 * DirectoryTypes value for a given class. It also says whether a name is a known Azure AD property
 * or object class.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Interop.Adsi.Schema
{
    [ComVisible(true)]  
	[Guid("34D4D467-56EE-4480-8485-AEA1D5234826")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmServiceSchema
	{
		DateTime LastModificationTime{get;}

		Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection Syntaxes{get; }
	
		Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection Properties{get;}
	
		Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection Classes{get;}

        Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection MatchingRules { get; }
	
		Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection GetClassesByName(string objectClassName);
	
		Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection GetPropertiesByName(string propName);

		Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection QueryProperties(string[] objectClassNames, int queryCriteria, bool sharedOnly);

		IADsClass LookupClass(string objectClassName, string contextName);

		IADsProperty LookupProperty(string propName, string contextName);

		void ResetLoaderTimer();

        //query schema

		string GetInstantiatedObjectClass(string[] objectClassNames);

		DirectoryTypes GetPropertyDirectoryType(string propertyNameArg, string objectClassNameArg);

		bool IsKnownAzureADProperty(string nameArg);
		
		bool IsKnownAzureADObjectClass(string nameArg);
	}
}
