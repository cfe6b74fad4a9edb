/*
 * Exposes the server's directory value-editing sessions to the web layer by forwarding calls to a
 * provider fetched lazily from the Adaxes service. Creating a session translates the web-layer
 * parameters into the server's own parameter type. Looking up or removing a session needs the
 * current request's principal, whose logon session is passed along with the session id.
 */
namespace Daldalio.Adaxes.Web.Infrastructure.Directory.PropertyValues
{
    using System;
    using System.Threading.Tasks;
    using Core.Common;
    using Core.Directory.PropertyValues;
    using Core.Http;
    using Core.Utils.DI;
    using Interop.Adsi;
    using Common;
    using IEditDirectoryValuesSession = Daldalio.Adaxes.Directory.EditValues.IEditDirectoryValuesSession;

    [ServiceRegistration(typeof(Core.Directory.PropertyValues.IEditDirectoryValuesSessionProvider))]
    public class EditDirectoryValuesSessionProvider
        : BaseAdsiAdapter<Daldalio.Adaxes.Directory.EditValues.IEditDirectoryValuesSessionProvider>, Core.Directory.PropertyValues.IEditDirectoryValuesSessionProvider
    {
        /// <summary>
        /// This field is read on each GetSession and RemoveSession call, so the principal is taken
        /// as it stands at that call rather than at construction.
        /// </summary>
        private readonly HttpRequestState requestState;

        public EditDirectoryValuesSessionProvider(AdsiAdapterContext context, IAdaxesService service, HttpRequestState requestState)
            : base(CreateLazyAdaptee(service), context)
        {
            this.requestState = requestState;
        }

        public Task<IEditDirectoryValuesSession> CreateSession(CreateSessionParams parameters)
        {
            // The web-layer directory object must implement IRawAdapteeProvider<IAdmTop> so that
            // its underlying ADSI object can be unwrapped; otherwise the cast throws
            // InvalidCastException. A null CopyFrom stays null, and any other value is turned into
            // an ADS path.
            var adapteeParams = new Daldalio.Adaxes.Directory.EditValues.CreateSessionParams
            {
                DirectoryObject = ((IRawAdapteeProvider<IAdmTop>)parameters.DirectoryObject).Adaptee,
                Mode = parameters.Mode,
                Properties = parameters.Properties,
                InitialValues = parameters.InitialValues,
                CopyFrom = parameters.CopyFrom?.ToAdsPath(),
                AllowNonSuitableProperties = parameters.AllowNonSuitableProperties
            };

            return Adaptee.CreateSession(adapteeParams);
        }

        public Task<IEditDirectoryValuesSession> GetSession(string id)
        {
            // Without a principal there is no logon session to scope the lookup by. The call fails
            // with UnauthorizedAccessException before it reaches the server provider.
            if (this.requestState.Principal == null)
            {
                throw new UnauthorizedAccessException();
            }

            return Adaptee.GetSession(id, this.requestState.Principal.LogonSession);
        }

        public Task RemoveSession(string id)
        {
            if (this.requestState.Principal == null)
            {
                throw new UnauthorizedAccessException();
            }

            return Adaptee.RemoveSession(id, this.requestState.Principal.LogonSession);
        }

        /// <summary>
        /// The service's GetEditValuesSessionProvider runs only when the Lazy is first evaluated,
        /// and its result is reused afterwards.
        /// </summary>
        private static Lazy<Daldalio.Adaxes.Directory.EditValues.IEditDirectoryValuesSessionProvider> CreateLazyAdaptee(IAdaxesService adaxesService) =>
            new Lazy<Daldalio.Adaxes.Directory.EditValues.IEditDirectoryValuesSessionProvider>(() => adaxesService.GetEditValuesSessionProvider());
    }
}
