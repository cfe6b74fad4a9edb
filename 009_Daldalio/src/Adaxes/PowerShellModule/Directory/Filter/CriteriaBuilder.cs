using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.PSExpressionParser;
using Daldalio.Adaxes.PowerShellModule.Core;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory.Filter;

/// <summary>
/// Builds search criteria for the cmdlets and the provider: from object types and a criteria item,
/// or from a PowerShell-style filter such as <c>name -like 'J*'</c>.
/// </summary>
internal static class CriteriaBuilder
{
    /// <summary>
    /// Every object type gets the same conditions.
    /// </summary>
    public static Criteria CreateCriteria(IEnumerable<string> objectTypes, CriteriaItem criteriaItem)
    {
        var criteria = new Criteria();
        foreach (string objectType in objectTypes)
        {
            criteria.AddType(objectType, criteriaItem == null ? null : criteriaItem.Clone());
        }
        return criteria;
    }

    /// <summary>
    /// Parses the filter for the object types of the descriptor; variables in the filter are read
    /// through <paramref name="variableResolver"/>, and without one only the well-known names
    /// ($true, $false, $null) resolve. A filter that is not valid PowerShell syntax throws
    /// <see cref="Daldalio.Adaxes.Adsi.Exceptions.InvalidFilterException"/>.
    /// </summary>
    public static Criteria ConvertPowerShellFilterToCriteria(string filter, ADEntityTypeDescriptor typeDescriptor,
        IPowerShellVariableResolver variableResolver)
    {
        IVariableValueResolver resolver = variableResolver == null
            ? new VariableValueResolver()
            : new VariableValueResolver(variableResolver.GetVariableValue);
        CriteriaItem criteriaItem = new PSExpressionLanguageCriteriaItemParser(resolver).Parse(filter);

        // "top" is the class of every object, so the plain object descriptor searches all types.
        List<string> objectTypes = typeDescriptor.FetchObjectTypes;
        if (objectTypes.Count == 1 && objectTypes[0] == "top")
        {
            objectTypes = new List<string> { "*" };
        }
        return CreateCriteria(objectTypes, criteriaItem);
    }
}
