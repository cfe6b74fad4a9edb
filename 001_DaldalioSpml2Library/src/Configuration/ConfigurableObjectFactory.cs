/*
 * Builds an object from a configuration element by invoking the public parameterless constructor
 * of its Type, requiring the result to implement IConfigurableObject, and then passing the same
 * element to Configure before returning it. A missing constructor or interface raises
 * ConfigurationErrorsException with a message naming the type.
 */
using System;
using System.Configuration;
using Daldalio.Spml2Library.Resources;

namespace Daldalio.Spml2Library.Configuration
{
    /// <summary>Factory for configurable and not configurable objects.</summary>
	public static class ConfigurableObjectFactory
	{
        /// <summary>Creates an instace of object specified by <paramref name="configurationElement"/>.<see cref="InitObjectElement.Type"/>.</summary>
        /// <param name="configurationElement">Configuration of object.</param>
        /// <returns>Instance of object.</returns>
		/// <exception cref="ArgumentNullException"><c>configurationElement</c> is a <c>null</c> reference.</exception>
		public static object CreateObject(InitObjectElement configurationElement) {
			if (configurationElement == null) {
				throw new ArgumentNullException("configurationElement");
            }

		    // GetConstructor with Type.EmptyTypes matches only a public instance constructor
		    // taking no arguments, so a type with only parameterized or non-public constructors
		    // yields null here.
		    var constructor = configurationElement.Type.GetConstructor(Type.EmptyTypes);
		    if (constructor == null) {
		        var messageTemplate = Strings.ErrorTypeWithoutDefaultConstructorTemplate;
		        var message = String.Format(System.Globalization.CultureInfo.CurrentCulture, messageTemplate,
		            configurationElement.Type.AssemblyQualifiedName);
                throw new ConfigurationErrorsException(message);
		    }

		    var result = constructor.Invoke(null);
            
			// The interface check runs after construction, so the constructor of a non-conforming
			// type has already run before the error is thrown.
			var configurableObject = result as IConfigurableObject;
			if (configurableObject == null) {
			    var messageTemplate = Strings.ErrorTypeNotImplementInterfaceTemplate;
                var message = String.Format(System.Globalization.CultureInfo.CurrentCulture, messageTemplate,
                    configurationElement.Type.AssemblyQualifiedName, typeof(IConfigurableObject).AssemblyQualifiedName);
				throw new ConfigurationErrorsException(message);
		    }

			// Configure runs before returning, so callers always receive an already configured
			// instance.
			configurableObject.Configure(configurationElement);
			return result;
		}
	}
}
