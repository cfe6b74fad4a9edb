using System;

namespace Daldalio.Adaxes.Utils {

    /// <summary>
    /// Represents the flags which specifies format of the object name string, 
    /// constructed in Daldalio.Adaxes.AdmObject
    /// from several <see cref="System.String"/> parts.
    /// </summary>
    [Flags]
    public enum ObjectNameFormattingOptions {

        /// <summary>
        /// Represents the default name format of the object: "Object name".
        /// </summary>
        None = 0,

        /// <summary>
        /// Represents the "Container\Object name" format of the object name.
        /// </summary>
        IncludeParentPath = 1,

        /// <summary>
        /// Represents the "[Object name]" format of the object name.
        /// </summary>
        SurroundWithEnclosingSymbols = 2,

        /// <summary>
        /// If written together with a local object type name is added 
        /// in the middle of the object name string.
        /// </summary>
        UseObjectTypeName = 4,

        /// <summary>
        /// Object type name will be not localized.
        /// If written together with the UseObjectTypeName flag.
        /// </summary>
        TypeNameOfSpecificObject = 8,
        
        /// <summary>
        /// The formatted message context for the object name putting.
        /// </summary>
        FormattedMessageXml = 64,
    }//enum
}//ns
