/*
 * Wraps a property pattern container object and exposes a single lookup: the constraints that
 * apply to a named property of a given directory object. The lookup is forwarded to the underlying
 * container with the target object's raw adaptee, traced on entry and exit, and any exception is
 * normalized through the context before it is rethrown.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.PropertyPatterns
{
    [ServiceRegistration(typeof(IPropertyPatternContainer))]
    public class PropertyPatternContainer : DirectoryObject<IAdmPropertyPatternContainer>, IPropertyPatternContainer
    {
        public PropertyPatternContainer(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
        }

        public IAdmPropertyPatternConstraint[] GetPropertyConstraints(IDirectoryObject obj, string propertyName)
        {
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmPropertyPatternContainer.GetPropertyConstraints");
            try
            {
                // The target object must expose its raw IAdmTop adaptee; otherwise this cast
                // throws, and the exception goes through the catch below.
                var result = Adaptee.GetPropertyConstraints(
                    ((IRawAdapteeProvider<IAdmTop>)obj).Adaptee,
                    propertyName);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmPropertyPatternContainer.GetPropertyConstraints");
                return result;
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmPropertyPatternContainer.GetPropertyConstraints", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }
        }
    }
}
