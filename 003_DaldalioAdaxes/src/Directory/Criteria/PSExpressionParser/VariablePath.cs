using System;

namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    /// <summary>
    /// The path of a variable as written after '$': an optional scope or drive qualifier
    /// ("global:", "script:", "env:", ...) and the name itself.
    /// </summary>
    internal class VariablePath
    {
        public VariablePath(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            UserPath = path;
            Flags = VariablePathFlags.Unqualified;
            UnqualifiedPath = path;

            int colon = path.IndexOf(':');
            if (colon > 0)
            {
                string qualifier = path.Substring(0, colon);
                VariablePathFlags scope = GetScopeFlag(qualifier);
                Flags = scope != VariablePathFlags.None ? scope : VariablePathFlags.DriveQualified;
                DriveName = scope == VariablePathFlags.None ? qualifier : null;
                UnqualifiedPath = path.Substring(colon + 1);
            }
        }

        /// <summary>
        /// The path as written.
        /// </summary>
        public string UserPath { get; }

        /// <summary>
        /// The path without its scope or drive qualifier.
        /// </summary>
        public string UnqualifiedPath { get; }

        /// <summary>
        /// The drive of a drive-qualified path ("env" in "env:Path"), otherwise null.
        /// </summary>
        public string DriveName { get; }

        internal VariablePathFlags Flags { get; }

        public bool IsGlobal => (Flags & VariablePathFlags.Global) != 0;

        public bool IsLocal => (Flags & VariablePathFlags.Local) != 0;

        public bool IsScript => (Flags & VariablePathFlags.Script) != 0;

        public bool IsPrivate => (Flags & VariablePathFlags.Private) != 0;

        public bool IsDriveQualified => (Flags & VariablePathFlags.DriveQualified) != 0;

        public override string ToString()
        {
            return UserPath;
        }

        private static VariablePathFlags GetScopeFlag(string qualifier)
        {
            if (string.Equals(qualifier, "global", StringComparison.OrdinalIgnoreCase))
                return VariablePathFlags.Global;
            if (string.Equals(qualifier, "local", StringComparison.OrdinalIgnoreCase))
                return VariablePathFlags.Local;
            if (string.Equals(qualifier, "script", StringComparison.OrdinalIgnoreCase))
                return VariablePathFlags.Script;
            if (string.Equals(qualifier, "private", StringComparison.OrdinalIgnoreCase))
                return VariablePathFlags.Private;
            if (string.Equals(qualifier, "variable", StringComparison.OrdinalIgnoreCase))
                return VariablePathFlags.Variable;
            return VariablePathFlags.None;
        }
    }
}
