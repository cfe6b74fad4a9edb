namespace Daldalio.Adaxes.Web.Common.Directory.PasswordSelfService
{
    /// <summary>
    /// Represents password self-service security question.
    /// </summary>
    public class PssQuestion
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PssQuestion"/> class.
        /// </summary>
        /// <param name="question">The content of the security question.</param>
        /// <param name="required">If it is set to true the user MUST answer this question when enrolling, otherwise - false.</param>
        public PssQuestion(string question, bool required)
        {
            // Both properties have public setters, so the values may be changed after
            // construction.
            Question = question;
            Required = required;
        }

        /// <summary>
        /// Gets or sets the content of the security question.
        /// </summary>
        public string Question { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether If it is set to true the user MUST answer this question when enrolling, otherwise - false.
        /// </summary>
        public bool Required { get; set; }
    }
}
