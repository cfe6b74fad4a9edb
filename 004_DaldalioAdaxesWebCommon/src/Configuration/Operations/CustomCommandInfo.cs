/*
 * Describes one custom command as plain data: its id, name, description, icon index, disabled
 * flag, confirmation text, the object types it applies to, and its parameters. Every value is set
 * once in the constructor and read through properties. CustomCommandOperationConfiguration holds
 * one of these and gives it its own JSON name.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Operations
{
    using System;
    using System.Collections.ObjectModel;
    using Daldalio.Adaxes.Web.Common.Parameters;


    [Serializable]
    public class CustomCommandInfo
    {
        //  Fields

        private Guid id;
        private string name;
        private string description;
        private int iconIndex;
        private bool disabled;
        private string confirmation;
        private ReadOnlyCollection<string> objectTypes;
        private ReadOnlyCollection< ParameterInfo> parameters;
        

        // Constructors

        public CustomCommandInfo( Guid id, string name, string description, int iconIndex, bool disabled, string confirmation, string[] objectTypes, ParameterInfo[] parameters )
        {
            // The id and the strings are stored as passed. Null or empty text is not rejected, and
            // iconIndex has no range check.
            this.id = id;
            this.name = name;
            this.description = description;
            this.iconIndex = iconIndex;
            this.disabled = disabled;
            this.confirmation = confirmation;
            // Null object type and parameter arrays become empty collections, so ObjectTypes and
            // Parameters are never null. Non-null arrays are wrapped, not copied.
            this.objectTypes = new ReadOnlyCollection<string>( objectTypes ?? new string[] { } );
            this.parameters = new ReadOnlyCollection< ParameterInfo>( parameters ?? new ParameterInfo[] { } );
        }


        // Properties

        public Guid Id => this.id;

        public string Name => this.name;

        public string Description => this.description;

        public int IconIndex => this.iconIndex;

        public bool Disabled => this.disabled;

        public string Confirmation => this.confirmation;

        public ReadOnlyCollection< string> ObjectTypes => this.objectTypes;

        public ReadOnlyCollection< ParameterInfo> Parameters => this.parameters;
    }
}
