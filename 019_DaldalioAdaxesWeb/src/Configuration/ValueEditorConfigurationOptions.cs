/*
 * Base class for an editor's configuration options. Its static helpers read named entries from a
 * KeyValueConfigurationCollection and fall back to a default or null when an entry is missing or
 * unusable. Derived classes call these helpers in their constructors and may override the two
 * virtual hooks, which do nothing by default.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Configuration
{
   public abstract class ValueEditorConfigurationOptions
   {
      protected static T GetEnumValue<T>(
         string parameterName,
         KeyValueConfigurationCollection parameters,
         T defaultValue
         )
      {
         if (parameters == null)
         {
            throw new ArgumentNullException("parameters");
         }

         ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");

         // T carries no enum constraint, so the check is made at run time.
         if (!typeof(T).IsEnum)
         {
            throw new ArgumentException("Type given must be an Enum");
         }

         KeyValueConfigurationElement val = parameters[parameterName];

         if (val == null)
         {
            return defaultValue;
         }

         // An entry that is present but empty falls back to the default, just like a missing one.
         if (string.IsNullOrEmpty(val.Value))
         {
            return defaultValue;
         }

         try
         {
            // Enum.Parse matches names case-sensitively, accepts comma-separated names for flag
            // enums, and accepts numeric text. Any text it rejects falls back to the default
            // instead of failing.
            return (T)Enum.Parse(typeof(T), val.Value);
         }
         catch (ArgumentException)
         {
            return defaultValue;
         }
      }

      protected static string GetStringValue(
         string parameterName,
         KeyValueConfigurationCollection parameters,
         string defaultValue
         )
      {
         if (parameters == null)
         {
            throw new ArgumentNullException("parameters");
         }
         ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");

         KeyValueConfigurationElement val = parameters[parameterName];

         if (val == null)
         {
            return defaultValue;
         }

         // Unlike the enum and array helpers, an empty value is returned as is rather than
         // replaced.
         return val.Value;
      }

      protected static bool GetBooleanValue(
         string parameterName,
         KeyValueConfigurationCollection parameters,
         bool defaultValue
         )
      {
         if (parameters == null)
         {
            throw new ArgumentNullException("parameters");
         }
         ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");

         KeyValueConfigurationElement val = parameters[parameterName];

         if (val == null)
         {
            return defaultValue;
         }

         bool result;

         // bool.TryParse accepts only "true" or "false", in any casing. Anything else, including
         // an empty value, yields the default.
         if (bool.TryParse(val.Value, out result))
         {
            return result;
         }

         return defaultValue;
      }

      protected static string[] GetStringArrayValue(
         string parameterName,
         KeyValueConfigurationCollection parameters
         )
      {
         if (parameters == null)
         {
            throw new ArgumentNullException("parameters");
         }
         ExceptionHelper.ThrowIfNullOrEmpty(parameterName, "parameterName");

         KeyValueConfigurationElement val = parameters[parameterName];

         if (val == null)
         {
            return null;
         }

         if (string.IsNullOrEmpty(val.Value))
         {
            // Both missing and empty entries give null rather than an empty array, so callers must
            // check for null.
            return null;
         }

         StringArrayConverter converter = new StringArrayConverter();

         // StringArrayConverter splits the comma-separated value into separate strings.
         return (string[])(converter.ConvertFrom(val.Value));
      }
     
      /// <summary>
      /// Does nothing by default. Derived options override this to resolve references against the
      /// current request context.
      /// </summary>
      public virtual void ResolveValueReferences(IHttpContext context)
      {

      }

      public virtual Dictionary<string, object> GetUrlEncodedParams()
      {
         // Returns null by default, so callers must handle having no parameters.
         return null;
      }
   }
}
