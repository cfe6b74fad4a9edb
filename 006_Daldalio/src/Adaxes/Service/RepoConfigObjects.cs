/*
 * Serves as the base for repositories of configuration objects. Subclasses implement the read,
 * create, update, delete and restore members, and this class supplies binding and error handling.
 * Objects are bound in the caller's ClientContext, either by ADS path or by a backend container
 * alias. ExecuteOperation runs a change and returns the result of the object's last operation.
 * When the change fails, it collects the object's DN and last operation info and rethrows them
 * together as an OperationExecutionException.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Service;

internal abstract class RepoConfigObjects<TObj, TConfig>(ClientContext clientContext) : IRepoConfigObjects<TObj, TConfig>
    where TObj : DirectoryObjectDto
{
    private readonly ClientContext clientContext = clientContext;

    public abstract TObj Get(string id);

    public abstract TObj[] GetAll();

    public abstract TConfig GetConfig(string id);

    public abstract SuccessResultDto Create(TConfig config);

    public abstract SuccessResultDto Update(string id, TConfig config);

    public abstract SuccessResultDto Delete(string id);

    public abstract SuccessResultDto Restore(string id);

    protected ClientContext ClientContext
        => clientContext;

    protected IAdmObject BindToObject(AdsPath path)
        => AdmObjectBinder.BindToObject(path, clientContext);

    protected IAdmObject BindToObject(string alias)
    {
        // The alias is resolved to a container path through BackendInfo, then bound like any other
        // path.
        var path = BackendInfo.GetContainerPath(alias);
        return BindToObject(path);
    }

    protected SuccessResultDto ExecuteOperation(
        Action action,
        IAdmObject obj, Func<string>? actualDNProvider)
    {
        ExceptionHelper.ThrowIfNull(action, nameof(action));
        ExceptionHelper.ThrowIfNull(obj, nameof(obj));

        try
        {
            action();
            // The result comes from the object's last operation, so the action must have run that
            // operation on this same obj.
            return SuccessResultDto.CreateFromLastOperation((IAdmTop)obj, actualDNProvider);
        }
        catch (Exception e)
        {
            // Finding the DN is best effort: any failure here is swallowed, and dn stays null.
            string? dn = null;
            try
            {
                // Without a provider, the ADS path is refreshed, and the DN is used only when the
                // path is DN-based. A GUID-based path, for example, leaves dn null.
                if (actualDNProvider == null)
                {
                    ((IAdmTop)obj).UpdateAdsPath();
                    if (obj.ObjectInfo.Path.PathType == AdsPathType.DN)
                    {
                        dn = obj.ObjectInfo.Path.DN;
                    }
                }
                else
                {
                    dn = actualDNProvider();
                }
            }
            catch (Exception)
            {
            }

            IAdmOperationInfo2? operationInfo;
            try
            {
                // An InvalidOperationException is read as meaning no last operation info is
                // available, and the exception is then built with null.
                operationInfo = (IAdmOperationInfo2?)((IAdmLastOperationOps)obj).GetLastOperationInfo();
            }
            catch (InvalidOperationException)
            {
                operationInfo = null;
            }
            throw new OperationExecutionException(e, dn, operationInfo);
        }
    }
}
