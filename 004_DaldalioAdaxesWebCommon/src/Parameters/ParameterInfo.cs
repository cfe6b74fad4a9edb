using JetBrains.Annotations;
using Daldalio.Adaxes.Interop.Adsi.Parameters;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
    /// <summary>
    /// Provides information about a dialog's parameter.
    /// </summary>
    public abstract class ParameterInfo
    {
        private readonly string id;
        private readonly string name;
        private readonly string displayName;
        private readonly object defaultValue;
        private readonly string hint;
        private readonly string helpText;
        /// <summary>
        /// Not set by the constructor, so it stays null until assigned; readers must treat null as
        /// no warnings.
        /// </summary>
        private string[] warnings;

        /// <summary>
        /// Only id is annotated as non-null; every other argument, including defaultValue, may be
        /// null.
        /// </summary>
        protected ParameterInfo([NotNull] string id, string name, string displayName, object defaultValue,
            string hint, string helpText)
        {
            this.id = id;
            this.name = name;
            this.displayName = displayName;
            this.defaultValue = defaultValue;
            this.hint = hint;
            this.helpText = helpText;
        }

        /// <summary>
        /// Gets the parameter type.
        /// </summary>
        public abstract ADM_PARAMETERTYPE_ENUM Type { get; }

        /// <summary>
        /// Gets the unique parameter ID.
        /// </summary>
        public string ID
        {
            get { return this.id; }
        }

        /// <summary>
        /// Gets the administrative name of the parameter.
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Gets a user-friendly name of the parameter (UI label).
        /// </summary>
        public string DisplayName
        {
            get { return this.displayName; }
        }

        /// <summary>
        /// Gets a default value for the parameter or <see langword="null"/>.
        /// </summary>
        public object DefaultValue
        {
            get { return this.defaultValue; }
        }

        /// <summary>
        /// Gets an additional informational text for the parameter displayed below the field.
        /// </summary>
        public string Hint
        {
            get { return this.hint; }
        }

        /// <summary>
        /// Gets additional help for the parameter provided as a hint accessible via an icon after the parameter name.
        /// </summary>
        public string HelpText
        {
            get { return this.helpText; }
        }

        /// <summary>
        /// Gets or sets warnings about the parameter.
        /// </summary>
        public string[] Warnings
        {
            get { return this.warnings; }
            set { this.warnings = value; }
        }
    }
}
