/*
 * Turns web criteria settings into a directory Criteria and resolves its value references against
 * the authenticated user. Default mode applies one item to all object types. Specific mode ANDs
 * each enabled type's own item with an optional common item. It returns null when the settings are
 * null, when default mode is disabled, or when specific mode has no type list.
 */
using System;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Core.Directory.Search;

[ServiceRegistration(typeof(ICriteriaUtils))]
public class CriteriaUtils : ICriteriaUtils
{
    private readonly IValueReferenceUtils valueReferenceUtils;
    
    public CriteriaUtils(IValueReferenceUtils valueReferenceUtils)
    {
        ExceptionHelper.ThrowIfNull(valueReferenceUtils, nameof(valueReferenceUtils));
        this.valueReferenceUtils = valueReferenceUtils;
    }
    
    public Adaxes.Directory.Criteria.Criteria ToCriteria(CriteriaSettingsDto criteriaSettings)
    {
        if (criteriaSettings == null)
            return null;

        if (criteriaSettings.Mode == CriteriaSettingsMode.Default)
        {
            if (!criteriaSettings.Default.Enabled)
                return null;
            
            var criteria = new Adaxes.Directory.Criteria.Criteria().AddType("*", CriteriaItem.CreateFromDto(criteriaSettings.Default.Item));
            return valueReferenceUtils.ResolveOnAuthUser(criteria, out _);
        }

        CriteriaItem commonCriteria = null;
        // Built once and added to the AND of every enabled type.
        if (criteriaSettings.Specific.CommonCriteria.Enabled)
            commonCriteria = CriteriaItem.CreateFromDto(criteriaSettings.Specific.CommonCriteria.Item);

        var resultCriteria = new Adaxes.Directory.Criteria.Criteria();
            
        if (criteriaSettings.Specific.ObjectTypes == null)
            return null;

        foreach (var objectTypeSettings in criteriaSettings.Specific.ObjectTypes)
        {
            if (!objectTypeSettings.Enabled)
                continue;
                
            var andItem = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,
            };

            if (objectTypeSettings.Criteria.Enabled)
                andItem.Items.Add(CriteriaItem.CreateFromDto(objectTypeSettings.Criteria.Item));
            if (commonCriteria != null)
                andItem.Items.Add(commonCriteria);
                    
            resultCriteria.AddType(objectTypeSettings.Type, andItem);
        }

        // When no type is enabled, a void criteria is returned as it is, without value resolution.
        if (resultCriteria.ObjectTypes.Length == 0)
            return Adaxes.Directory.Criteria.Criteria.CreateVoid();
        
        return valueReferenceUtils.ResolveOnAuthUser(resultCriteria, out _);
    }
}
