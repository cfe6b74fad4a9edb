using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory;

/// <summary>
/// Represents a wrapper for the <see cref="IAdmTop"/> interface.
/// </summary>
[ServiceRegistration(typeof(IDirectoryDomainDns))]
public class DirectoryDomainDns : DirectoryObject<Interop.Adsi.IAdmTop>, IDirectoryDomainDns
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DirectoryDomainDns"/> class.
    /// </summary>
    /// <param name="admTop">The wrapped object.</param>
    /// <param name="context">The context.</param>
    public DirectoryDomainDns(Interop.Adsi.IAdmTop admTop,
        AdmTopAdapterContext context)
        : base(admTop, context)
    {
    }

    #region IDirectoryDomainDns

    /// <inheritdoc />
    public bool TryGetForestMode(out ADM_FOREST_FUNCTIONAL_LEVEL_ENUM result)
    {
        // The wrapped object must be a domain; this cast is not inside the try, so its failure
        // propagates instead of returning false.
        var admDomain = GetAdapteeAs<IAdmDomain>();
        try
        {
            // Reading the forest level may fail with a COM error, for example when the
            // cross-reference container cannot be read.
            ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode = admDomain.ForestCrossRefContainer.ForestFunctionalLevel;
            result = forestMode;
            return true;
        }
        catch (COMException)
        {
            // On failure the out value is set to the none level so callers always receive a
            // defined value alongside false.
            result = ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_NONE;
            return false;
        }
    }

    #endregion
}
