using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
    /// <summary>
    /// Describes an object predefined inside of a parameter.
    /// </summary>
    public class PredefinedObject
    {
        private readonly string displayText;
        /// <summary>
        /// Stored as given; a null reference is accepted here without a check.
        /// </summary>
        private readonly DirectoryObjectReference objectReference;
        private readonly bool useByDefault;

        /// <summary>
        /// Initializes a new instance of the <see cref="PredefinedObject"/> class for an object.
        /// </summary>
        /// <param name="displayText">The user-facing name of the object.</param>
        /// <param name="objectReference">A reference to the object.</param>
        /// <param name="useByDefault">If <paramref name="objectReference"/> is shown in the picker,
        /// specifies whether the option should be default.</param>
        public PredefinedObject(string displayText, DirectoryObjectReference objectReference, bool useByDefault)
        {
            this.displayText = displayText;
            this.objectReference = objectReference;
            // Only applies when the reference is offered in the picker. Nothing here prevents
            // several objects in one parameter from all being marked default.
            this.useByDefault = useByDefault;
        }

        /// <summary>
        /// Gets the user-facing display text of the object.
        /// </summary>
        public string DisplayText
        {
            get { return this.displayText; }
        }

        /// <summary>
        /// Gets the reference to the object.
        /// </summary>
        public DirectoryObjectReference ObjectReference
        {
            get { return this.objectReference; }
        }

        /// <summary>
        /// Gets a value indicating whether <see cref="ObjectReference"/> should be used as default
        /// value of the object picker of this parameter.
        /// </summary>
        public bool UseByDefault
        {
            get { return this.useByDefault; }
        }
    }
}
