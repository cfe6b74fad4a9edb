namespace Daldalio.Adaxes.Ldap
{
    public static class ActiveDirectoryConst
    {
        /// <summary>
        /// Size in bytes of a GUID value (the range of GUID-valued octet string attributes).
        /// </summary>
        public const int GuidSize = 16;
    }
}
