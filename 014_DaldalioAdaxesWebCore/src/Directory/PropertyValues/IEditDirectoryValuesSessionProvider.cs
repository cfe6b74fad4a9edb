/*
 * Asynchronous lifecycle of edit-values sessions: create one from parameters, then fetch or remove
 * it by a string id.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Directory.EditValues;

namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues
{
    public interface IEditDirectoryValuesSessionProvider
    {
        Task<IEditDirectoryValuesSession> CreateSession(CreateSessionParams parameters);
        Task<IEditDirectoryValuesSession> GetSession(string id);
        Task RemoveSession(string id);
    }
}
