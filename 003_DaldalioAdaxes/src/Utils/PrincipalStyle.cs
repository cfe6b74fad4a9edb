namespace Daldalio.Adaxes.Utils {

    /// <summary>
    /// Specifies the possible principal styles.
    /// </summary>
    public enum PrincipalStyle {

        /// <summary>
        /// Specifies the principal style as Unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Specifies the NTLM principal style.
        /// </summary>
        Ntlm = 1,

        /// <summary>
        /// Specifies the Kerberos principal style.
        /// </summary>
        Kerberos = 2
    }//enum
}//ns
