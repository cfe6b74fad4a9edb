using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Read-only description of a custom command, taken from one search result of the custom
    /// commands cache; only <see cref="Parameters"/> is set afterwards (from the command's
    /// adm-CustomCommandParameters).
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public class AdmCustomCommandInfo : IAdmCustomCommandInfo
    {
        /// <summary>
        /// The attributes the search must load for the constructor.
        /// </summary>
        public static readonly string[] PropertiesToLoad =
        {
            "adm-CustomCommandID",
            "description",
            "adm-CustomCommandIcon",
            "adm-Enabled",
            "adm-CustomCommandConfirmation",
            "adm-ObjectType",
            "adm-AdditionalObjectType",
        };

        private readonly string name;
        private readonly string dn;
        private readonly string description;
        private readonly object icon;
        private readonly bool disabled;
        private readonly string id;
        private readonly string confirmation;
        private readonly string[] objectTypes;
        private IAdmParameter[] parameters;

        /// <summary>
        /// Reads the command from a search result of the container <paramref name="containerPath"/>.
        /// A command in a sub-container is named by its path below that container, e.g.
        /// "Folder\Command"; a command right in the container by its own name.
        /// </summary>
        public AdmCustomCommandInfo(AdmSearchResult result, string containerPath)
        {
            ExceptionHelper.ThrowIfNull(result, nameof(result));
            ExceptionHelper.ThrowIfNullOrEmpty(containerPath, nameof(containerPath));

            this.dn = result.AdsPath.DN;
            this.name = GetRelativeName(new DN(this.dn), new DN(new AdsPath(containerPath).DN));

            // The id uses the braced "B" format, like AdmCustomCommand.CommandID.
            Guid? commandId = result.GetGuidValue("adm-CustomCommandID");
            this.id = commandId.HasValue ? commandId.Value.ToString("B") : null;

            this.description = result.GetValue<string>("description");
            this.confirmation = result.GetValue<string>("adm-CustomCommandConfirmation");

            // The attribute holds a 4-byte icon index or the image bytes (see AdmCustomCommandHelper.GetIcon).
            byte[] iconValue = result.GetValue<byte[]>("adm-CustomCommandIcon");
            if (iconValue != null)
            {
                this.icon = iconValue.Length == 4 ? (object)BitConverter.ToInt32(iconValue, 0) : iconValue;
            }

            // The directory keeps the opposite flag: a command is disabled only where adm-Enabled is false.
            this.disabled = result.ContainsProperty("adm-Enabled") && !result.GetValue<bool>("adm-Enabled");

            var types = new List<string>();
            foreach (string propertyName in new[] { "adm-ObjectType", "adm-AdditionalObjectType" })
            {
                if (result.ContainsProperty(propertyName))
                {
                    types.AddRange(result.GetValues<string>(propertyName));
                }
            }
            this.objectTypes = types.ToArray();
        }

        public string Name
        {
            get { return name; }
        }

        public string DN
        {
            get { return dn; }
        }

        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// The icon index; null when the command has an image of its own or no icon.
        /// </summary>
        public int? Icon
        {
            get { return icon as int?; }
        }

        /// <summary>
        /// The icon index or the image bytes, as the directory keeps them.
        /// </summary>
        object IAdmCustomCommandInfo.Icon
        {
            get { return icon; }
        }

        public bool Disabled
        {
            get { return disabled; }
        }

        public string Id
        {
            get { return id; }
        }

        public string Confirmation
        {
            get { return confirmation; }
        }

        public IAdmParameter[] Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        public string[] GetObjectTypes()
        {
            return (string[])objectTypes.Clone();
        }

        private static string GetRelativeName(DN commandDN, DN containerDN)
        {
            string result = commandDN.Leaf.Value;
            for (DN parent = commandDN.Parent; parent != null && parent.Leaf != null && !parent.Equals(containerDN); parent = parent.Parent)
            {
                result = parent.Leaf.Value + "\\" + result;
            }
            return result;
        }
    }
}
