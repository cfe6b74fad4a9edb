/*
 * Base for the requirements factories, holding the criteria helper and two shared routines. One
 * merges a request's own criteria with its criteria settings, or returns null when nothing
 * restricts. The other reads typed values from the request's additional data and turns
 * missing-but-required, misshaped or unconvertible values into an invalid-request error.
 * Subclasses supply Create and call these helpers.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Api;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Models.Directory.Criteria;

namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements
{
    using Criteria = Daldalio.Adaxes.Directory.Criteria;
    public abstract class DirectoryObjectRequirementsFactory : IDirectoryObjectRequirementsFactory
    {
        private ICriteriaUtils criteriaUtils;


        protected DirectoryObjectRequirementsFactory(ICriteriaUtils criteriaUtils)
        {
            ExceptionHelper.ThrowIfNull(criteriaUtils, "criteriaUtils");
            this.criteriaUtils = criteriaUtils;
        }

        protected ICriteriaUtils CriteriaUtils => criteriaUtils;


        public abstract DirectoryObjectRequirementsDto Create(GetDirectoryObjectRequirementsRequest request);


        protected Criteria.Criteria MergeCriteriaWithSettings(CriteriaDto criteria, CriteriaSettingsDto criteriaSettings)
        {
            // Starts empty, so a null criteria DTO adds nothing and only the settings apply.
            Criteria.Criteria result = new Criteria.Criteria();

            if (criteria != null)
            {
                result.FromDto(criteria);
            }

            //When shared criteria is used, the result criteria must base both on shared criteria settings and
            //passed to request specific criteria.
            if (criteriaSettings != null)
            {
                Criteria.Criteria criteriaFromShared = criteriaUtils.ToCriteria(criteriaSettings);
                // The settings criteria is ANDed in, so an object must satisfy both the request
                // criteria and the shared settings.
                result = result.MergeWith(criteriaFromShared, LogicalOperator.And);
            }

            // Null tells callers there is no restriction; they then leave criteria unset or pass
            // other criteria through unchanged.
            if (result.HasNoRestriction() == false)
                return result;
            else
                return null;
        }


        protected static T GetAdditionalDataParameter<T>(GetDirectoryObjectRequirementsRequest request, string name, bool required = false)
        {
            ExceptionHelper.ThrowIfNull(request, "request");
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            if (request.AdditionalData == null)
            {
                if (required)
                    throw new InvalidRequestException();
                else
                    return default(T);
            }

            // Additional data must be a string-keyed dictionary; any other shape is rejected, even
            // for optional parameters.
            IDictionary<string, object> additionalData = request.AdditionalData as IDictionary<string, object>;
            if (additionalData == null)
                throw new InvalidRequestException();
            object value;
            if (!additionalData.TryGetValue(name, out value))
            {
                if (required)
                    throw new InvalidRequestException();
                else
                    return default(T);
            }

            try
            {
                Type tType = typeof(T);
                // Enums accept either a name, parsed ignoring case, or a number converted to Int32
                // first, so a boxed long 2 becomes int 2 before the cast.
                if (tType.IsEnum)
                {
                    string str = value as string;
                    if (str != null)
                        return (T)Enum.Parse(tType, str, true);
                    value = Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
                }

                // A non-enum T must already be stored as that type; a failed cast, like a failed
                // parse, becomes InvalidRequestException with the original message.
                return (T)value;
            }
            catch (Exception ex)
            {
                throw new InvalidRequestException(ex.Message);
            }
        }
    }
}
