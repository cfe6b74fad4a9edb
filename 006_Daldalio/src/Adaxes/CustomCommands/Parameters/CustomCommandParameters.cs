/*
 * Builds parameter lists for custom commands. Each parameter it creates is the custom command
 * version of its type, so every parameter in the list can resolve value references against a
 * target object.
 */
using System;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Parameters;

namespace Daldalio.Adaxes.CustomCommands.Parameters
{
  /// <summary>
  /// Parameters for command.
  /// </summary>
  class CustomCommandParameters : AdmParameterList
  {
    #region extended list

    /// <summary>
    /// The instance override and the static Create use the same type mapping.
    /// </summary>
    public override IAdmParameter CreateParameter(ADM_PARAMETERTYPE_ENUM type)
    {
      return Create(type);
    }

    /// <summary>
    /// Maps each supported parameter type to its custom command class. TEXT and LOWERCASETEXT both
    /// produce a text parameter, and any type not listed throws ArgumentOutOfRangeException.
    /// </summary>
    public static IAdmParameter Create(ADM_PARAMETERTYPE_ENUM type)
    {
      switch (type)
      {
        case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECK:
          return new AdmCustomCommandParameterCheck();
        case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_TEXT:
        case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LOWERCASETEXT:
          return new AdmCustomCommandParameterText();
        case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATETIME:
          return new AdmCustomCommandParameterDateTime();
        case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_LIST:
          return new AdmCustomCommandParameterListOfValues();
        case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_CHECKLIST:
          return new AdmCustomCommandParameterCheckList();
        case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT:
          return new AdmCustomCommandParameterDirectoryObject();
        case ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_PROPERTYNAME:
          return new AdmCustomCommandParameterPropertyName();
        default:
          throw new ArgumentOutOfRangeException("type", ParameterStrings.ErrorNotSupportedParameterType);
      }
    }

    #endregion
  }
}
