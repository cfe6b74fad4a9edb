using System;

using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Criteria
{
  /// <summary>
  /// Represents criteria parameter property.
  /// </summary>
  public class ParameterCriteriaProperty : CriteriaProperty
  {
    /// <summary>
    /// Describes a criteria property backed by a parameter. It has unknown syntax, is multi-valued,
    /// has no directory type, and always takes its name from the parameter.
    /// </summary>
    private readonly ADM_PARAMETERTYPE_ENUM parameterType;
    private readonly string displayName;

    /// <summary>
    /// The parameter ID serves as the property name.
    /// </summary>
    internal ParameterCriteriaProperty(IAdmParameter parameter, IAdmServiceContext context) 
      : base(parameter.ID, SyntaxType.Unknown, multiValued: true, directoryType: DirectoryTypes.None, context: context)
    {
      this.parameterType = parameter.Type;
      this.displayName = parameter.DisplayName;
    }

    /// <summary>
    /// Returns <see langword="true"/>.
    /// </summary>
    public override bool IsParameter => true;

    /// <summary>
    /// Returns custom display name for the parameter.
    /// </summary>
    /// <param name="objectType">
    /// An object type name.
    /// </param>
    public override string GetDisplayName(string objectType)
    {
      // The parameter's display name is used for every object type.
      return this.displayName;
    }

    /// <summary>
    /// Returns custom display name for the parameter.
    /// </summary>
    /// <param name="objectTypes">
    /// An array of object type names.
    /// </param>
    public override string GetDisplayName(string[] objectTypes)
    {
      return this.displayName;
    }

    /// <summary>
    /// Returns <see langword="true"/>.
    /// </summary>
    public override bool CanBeEmpty(string objectType)
    {
      // A parameter may always be left empty, whatever the object type.
      return true;
    }

    /// <summary>
    /// Gets the parameter type.
    /// </summary>
    public ADM_PARAMETERTYPE_ENUM ParameterType => this.parameterType;
  }
}
