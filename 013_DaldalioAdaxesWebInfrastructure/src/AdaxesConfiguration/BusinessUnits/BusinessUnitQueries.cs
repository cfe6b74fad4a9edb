/*
 * Answers membership queries for a business unit identified by a DirectoryObjectKey. The key is
 * turned into an ADS path string and passed to the adaptee. One method returns the member GUIDs
 * directly. The other returns a searcher built by the context's SearcherCreator, and it works only
 * when the adaptee also implements IAdmBusinessUnitQueries2. Every adaptee call is traced on entry
 * and exit, and failures are traced and rethrown in normalized form.
 */
using System;
using System.Collections.Immutable;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using IAdmTop = Daldalio.Adaxes.Interop.Adsi.IAdmTop;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.BusinessUnits
{
    [ServiceRegistration(typeof(IBusinessUnitQueries))]
    public class BusinessUnitQueries : DirectoryObject<IAdmBusinessUnitQueries>, IBusinessUnitQueries
    {
        public BusinessUnitQueries(IAdmTop adaptee, AdmTopAdapterContext context) : base(adaptee, context)
        {
        }

        public Guid[] GetBusinessUnitMemberGuids(DirectoryObjectKey key)
        {
            // Checked before the try, so a null key surfaces as a plain ArgumentNullException
            // rather than going through NormalizeException.
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate,
                    "IAdmBusinessUnitQueries.GetBusinessUnitMembers");

                var members = Adaptee.GetBusinessUnitMembers(key.ToAdsPath().ToString());

                Context.Logger.Trace(LogStrings.ExitMethodTemplate,
                    "IAdmBusinessUnitQueries.GetBusinessUnitMembers");

                // The adaptee's array is returned without any change.
                return members;
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate,
                    "IAdmBusinessUnitQueries.GetBusinessUnitMembers", ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }

        public IDirectorySearcher FindBusinessMembers(DirectoryObjectKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            // Feature check made before any adaptee call or trace, so an unsupported adaptee fails
            // fast with ServiceNotSupportFeatureException.
            if (Adaptee is not IAdmBusinessUnitQueries2 queries2)
            {
                throw new ServiceNotSupportFeatureException();
            }

            // Declared outside the try so the searcher is still in scope for wrapping after the
            // block.
            IAdmDirectorySearcher? searcher;

            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate,
                    "IAdmBusinessUnitQueries.FindBusinessUnitMembers");

                // If the returned object is not an IAdmDirectorySearcher, the cast throws
                // InvalidCastException, which the catch below traces and normalizes.
                searcher = (IAdmDirectorySearcher) queries2.FindBusinessUnitMembers(key.ToAdsPath().ToString());

                Context.Logger.Trace(LogStrings.ExitMethodTemplate,
                    "IAdmBusinessUnitQueries.FindBusinessUnitMembers");
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate,
                    "IAdmBusinessUnitQueries.FindBusinessUnitMembers", ex);
                throw Context.AdsiConvert.NormalizeException(ex);
            }

            // Wrapping happens outside the try, so a failure in SearcherCreator is not normalized.
            return Context.SearcherCreator(searcher);
        }
    }
}
