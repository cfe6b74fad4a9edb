/*
 * Resolves value references in any custom command parameter against the command's target object,
 * and checks that the result is still a custom command parameter.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.CustomCommands.Parameters
{
  public static class CustomCommandParameterHelper
  {
    internal static IAdmCustomCommandParameter ResolveValueReferences(AdmParameterBase param, Interop.Adsi.IAdmTop targetObject, out string[] warnings)
    {
      if (param == null)
      {
        throw new ArgumentNullException("param");
      }

      // A null targetObject is passed on unchanged, and the factory then reports that it cannot
      // resolve references.
      IResolveValueReferenceContextFactory factory = new ResolveCommandValueReferenceContextFactory(targetObject);
      IAdmCustomCommandParameter result = param.ResolveValueReferences(factory, out warnings) as IAdmCustomCommandParameter;

      // A result that is null or of another type is turned into an InvalidCastException instead of
      // being returned as null.
      if (result == null)
      {
        throw new InvalidCastException(
          String.Format(CultureInfo.CurrentCulture, ParameterStrings.ErrorCantCastParamTemplate, typeof(IAdmCustomCommandParameter)));
      }

      return result;
    }
  }
}
