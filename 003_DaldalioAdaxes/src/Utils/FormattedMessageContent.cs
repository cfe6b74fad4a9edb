namespace Daldalio.Adaxes.Utils {
	
    /// <summary>
    /// Defines a content of the formatted message XML.
    /// </summary>
    public enum FormattedMessageContent {
        /// <summary>
        /// Only a primary content.
        /// </summary>
        PrimaryOnly,
        /// <summary>
        /// Only a primary content with a first message context.
        /// </summary>
        PrimaryAndFirstInner,
        /// <summary>
        /// Only a primary content with all message context.
        /// </summary>
        PrimaryAndAllInner
    }
}//ns
