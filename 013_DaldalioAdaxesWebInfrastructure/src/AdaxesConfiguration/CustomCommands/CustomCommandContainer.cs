/*
 * Locates a custom command under this container by its command GUID. It runs a directory search
 * limited to one result, then loads the matching object through the shared directory object
 * provider as an ICustomCommand. A missing command either yields null or throws
 * DirectoryObjectNotFoundException, depending on the caller's flag.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using System;
using System.Globalization;


namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.CustomCommands
{
    [ServiceRegistration(typeof(ICustomCommandContainer))]
    public class CustomCommandContainer : DirectoryContainer, ICustomCommandContainer
    {
        public CustomCommandContainer(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
        }

        #region ICustomCommandContainer Members

        public ICustomCommand GetCustomCommand(Guid id, bool suppressNotFoundException)
        {
            var searcher = this.FindChildObject(true);
            // Matches objects of type adm-CustomCommand whose adm-CustomCommandID equals the given
            // id; with SizeLimit 1, at most one hit is returned.
            searcher.Criteria = Criteria.Create("adm-CustomCommandID", [id], "adm-CustomCommand");
            searcher.SizeLimit = 1;
            var searchResult = searcher.ExecuteAsSearchResults(["1.1"]);

            // suppressNotFoundException only affects the not-found case; errors from the search
            // itself still propagate.
            if (searchResult.Length == 0)
            {
                if (suppressNotFoundException)
                    return null;
                else
                    throw new DirectoryObjectNotFoundException(string.Format(
                        CultureInfo.CurrentCulture, Resources.Strings.ErrorNoCustomCommandFoundTemplate, id));
            }

            // The hit supplies only its DN; the command is then fetched again by that DN so the
            // caller gets a fully wrapped ICustomCommand.
            DNDirectoryObjectKey objKey = new(searchResult[0].AdsPath.DN);
            return Context.DirectoryObjectProvider.GetObject<ICustomCommand>(objKey);
        }

        #endregion
    }
}
