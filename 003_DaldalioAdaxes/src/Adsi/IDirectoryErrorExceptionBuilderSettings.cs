/*
 * Holds one setting: whether directory error messages include the server.
 */
namespace Daldalio.Adaxes.Adsi
{
    internal interface IDirectoryErrorExceptionBuilderSettings
    {
        bool IncludeServerInErrorMessage { get; }
    }
}
