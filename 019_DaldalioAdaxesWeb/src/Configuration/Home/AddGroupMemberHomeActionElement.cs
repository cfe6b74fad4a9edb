namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// Configures the home action for adding a user to a group.
    /// </summary>
    public class AddGroupMemberHomeActionElement : ChangeGroupMemberHomeActionElement
    {
        #region HomeActionElement overrides

        /// <summary>
        /// Override this in a derived class to return the name of the XML element
        /// representing the particular home action.
        /// </summary>
        /// <returns>The name of the XML element corresponding to the home action.</returns>
        public override string ElementName
        {
            // Must match the XML element name of this action. The required groupSelection element
            // comes from the base class.
            get { return "addGroupMember"; }
        }

        #endregion 
    }
}
