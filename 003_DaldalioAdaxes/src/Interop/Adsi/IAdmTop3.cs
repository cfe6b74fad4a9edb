namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Directory object operations of a service that supports value references on save and custom
    /// commands (the web interface's AdsiHelper checks for it and pings it before use).
    /// </summary>
    public interface IAdmTop3
    {
        void PingIAdmTop3();

        /// <summary>
        /// Saves the given properties of the object with the given save options.
        /// </summary>
        void SetInfoEx2(object propsArg, ADM_SETINFOPARAMS_ENUM paramsArg);

        /// <summary>
        /// Runs the custom command with the given identifier on the object.
        /// </summary>
        void ExecuteCustomCommand(string commandIdArg);
    }
}
