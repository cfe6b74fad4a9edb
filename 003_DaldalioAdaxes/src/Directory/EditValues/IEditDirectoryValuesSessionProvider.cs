namespace Daldalio.Adaxes.Directory.EditValues
{
    using System.Threading.Tasks;
    using Interop.Adsi;

    /// <summary>
    /// The service object that opens, finds and closes the sessions in which a client edits the
    /// property values of a directory object. A session belongs to the user who opened it.
    /// </summary>
    public interface IEditDirectoryValuesSessionProvider
    {
        Task<IEditDirectoryValuesSession> CreateSession(CreateSessionParams parameters);

        /// <summary>
        /// Throws <see cref="SessionNotFoundException"/> if the session does not exist, has expired
        /// or belongs to another user.
        /// </summary>
        Task<IEditDirectoryValuesSession> GetSession(string id, IAdmLogonSession logonSession);

        Task RemoveSession(string id, IAdmLogonSession logonSession);
    }
}
