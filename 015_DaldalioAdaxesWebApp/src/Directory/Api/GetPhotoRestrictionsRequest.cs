/*
 * Reports how long a directory object's photo value may be. It combines the schema's upper range
 * for the configured image attribute with any value-length constraint from the effective property
 * pattern for that object. The handler resolves the schema attribute first. It then loads the
 * object and asks the pattern provider for the merged pattern item. Failures in that second step
 * are swallowed, so the schema limit still comes back. The request type adds nothing to the object
 * key carried by its base.
 */
using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Directory.Dto;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.Common.Errors;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
    public class GetPhotoRestrictionsRequest : Web.Core.Directory.Api.DirectoryObjectRequestBase, IRequest<DirectoryPhotoRestrictionsDto>
    {
    }

    [ServiceRegistration(typeof(IRequestHandler<GetPhotoRestrictionsRequest, DirectoryPhotoRestrictionsDto>))]
    public class GetPhotoRestrictionsRequestHandler : DirectoryObjectRequestHandlerBase, IRequestHandler<GetPhotoRestrictionsRequest, DirectoryPhotoRestrictionsDto>
    {
        private readonly IEffectivePropertyPatternProvider propertyPatternProvider;
        private readonly UserImagePropertySettings imagePropsSettings;

        public GetPhotoRestrictionsRequestHandler(IDirectoryObjectRequestHandlerContext context, IEffectivePropertyPatternProvider propertyPatternProvider, UserImagePropertySettings imagePropsSettings) : base(context)
        {
            this.propertyPatternProvider = propertyPatternProvider;
            this.imagePropsSettings = imagePropsSettings;
        }

        public async Task<DirectoryPhotoRestrictionsDto> Handle(GetPhotoRestrictionsRequest request, CancellationToken cancellationToken)
        {
            // A null request throws before any schema or directory lookup.
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var result = new DirectoryPhotoRestrictionsDto();

            // 1. Get AD schema property length restriction
            var photoProperty = this.Context.SchemaOps.GetAttribute(this.imagePropsSettings.PropertyName);
            // If the schema defines no upper range, SchemaMaxLength stays at its default of 0.
            if (photoProperty.RangeUpper.HasValue)
            {
                result.SchemaMaxLength = photoProperty.RangeUpper.Value;
            }

            // Any exception from here to the end of the try block is swallowed and leaves
            // PropertyPatternRestriction null. This covers loading the object, querying the
            // provider and the cast below.
            try
            {
                // 2. Get pattern length restrictions
                var directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject);
                var mergeResult = await this.propertyPatternProvider.GetEffectivePropertyPatternItemAsync(directoryObject, photoProperty.Name);
                // A null merge result means no pattern applies, and the restriction stays null.
                if (mergeResult != null)
                {
                    // The merged item is cast to DefaultPropertyPatternItemDto. If it has another
                    // type, the cast throws and falls into the catch below.
                    result.PropertyPatternRestriction = GetValueLengthConstraintInfo(((DefaultPropertyPatternItemDto)mergeResult.MergedItem).Constraints);
                }
            }
            catch (Exception)
            {
                // ignore if there are no property pattern defined although this is not a scenario
            }

            return result;
        }

        private static Web.Core.AdaxesConfiguration.PropertyPatterns.ValueLengthConstraintInfo GetValueLengthConstraintInfo(IList<PropertyPatternConstraintInfo> constraintList)
        {
            // Returns the first value-length constraint in list order. The result is null when the
            // list has none, or when that constraint is not the Core ValueLengthConstraintInfo
            // type, because the `as` cast yields null then.
            foreach (var constraint in constraintList)
            {
                if (constraint.ConstraintType == Interop.Adsi.PropertyPatterns.ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH)
                {
                    return constraint as Web.Core.AdaxesConfiguration.PropertyPatterns.ValueLengthConstraintInfo;
                }
            }

            return null;
        }
    }
}
