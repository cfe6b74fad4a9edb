using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Reports
{
    /// <summary>
	/// Exception explaining why scheduled report could not be processed.  Should be thrown from implementations of the <see cref="IReportItemProcessor.ProcessItem"/>
	/// </summary>
#pragma warning disable CA1032 //implement standard exception constructors
	[Serializable]
#pragma warning disable CA1064 //exceptions should be public
    public class ReportItemProcessingException : Exception
    {
        /// <summary>
        /// Initializes an instance of the <see cref="ReportItemProcessingException"/>
        /// </summary>
        public ReportItemProcessingException()
			: base()
		{
        }

        /// <summary>
        /// Initializes an instance of the <see cref="ReportItemProcessingException"/>
        /// </summary>
        /// <param name="message">Describes why exception was thrown.</param>
        public ReportItemProcessingException(string message)
			: base(message)
		{
        }

        /// <summary>
        /// Initializes an instance of the <see cref="ReportItemProcessingException"/>
        /// </summary>
        /// <param name="message">Describes why exception was thrown.</param>
        /// <param name="innerException">An inner exception that was the cause of this exception</param>
        public ReportItemProcessingException(string message, Exception innerException)
			: base(message, innerException)
		{
        }

	    /// <summary>
		/// Initializes an instance of the <see cref="ReportItemProcessingException"/>
		/// </summary>
		/// <param name="info">Serialization data</param>
		/// <param name="context">Serialization source</param>
	    protected ReportItemProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
    }
#pragma warning restore
}
