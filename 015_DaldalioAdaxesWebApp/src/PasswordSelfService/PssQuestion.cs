namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    /// <summary>
    /// Represents a question and a boolean value indicating if the user is 
    /// required to answer the question.
    /// </summary>
    public class PssQuestion
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PssQuestion"/> class.
        /// </summary>
        /// <param name="question">The question.</param>
        /// <param name="required">If set to <c>true</c> the user should provide an answer to the question.</param>
        public PssQuestion(string question, bool required)
        {
            // No validation takes place here, so Question may be null or empty and both properties
            // can be changed after construction.
            Question = question;
            Required = required;
        }


        /// <summary>
        /// Gets or sets the question.
        /// </summary>
        /// <value>
        /// The question.
        /// </value>
        public string Question { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user should 
        /// provide an answer to the question.
        /// </summary>
        /// <value>
        ///   <c>true</c> if required; otherwise, <c>false</c>.
        /// </value>
        public bool Required { get; set; }
    }
}
