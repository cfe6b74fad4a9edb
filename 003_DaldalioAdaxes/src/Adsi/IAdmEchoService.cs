/*
 * Echoes an int or string back; strings can also be echoed asynchronously.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Adsi
{
    public interface IAdmEchoService
    {
        int Echo(int value);

        string Echo(string value);

        Task<string> EchoAsync(string value);
    }
}
