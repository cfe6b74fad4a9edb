using System;
using System.Globalization;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.ScheduledTasks
{
	/// <summary>
	/// Represents an error indicating that a <see cref="ScheduledTask"/> with the
	/// specific ID does not exist.
	/// </summary>
	[Serializable]
	public class ScheduledTaskNotFoundException : InvalidOperationException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ScheduledTaskNotFoundException"/> class.
		/// </summary>
		public ScheduledTaskNotFoundException()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ScheduledTaskNotFoundException"/> class
		/// with the specified task ID.
		/// </summary>
		/// <param name="taskId">The ID of the non-existent scheduled task.</param>
		public ScheduledTaskNotFoundException(string taskId)
			: base(String.Format(CultureInfo.CurrentCulture, Adsi.Resources.Strings.ErrorScheduledTaskWithIdNotFoundTemplate, taskId))
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ScheduledTaskNotFoundException"/> class
		/// with the specified task ID and an inner exception.
		/// </summary>
		/// <param name="taskId">The ID of the non-existent scheduled task.</param>
		/// <param name="e">The exception that is the cause of the current exception.</param>
		public ScheduledTaskNotFoundException(string taskId, Exception e)
			: base(String.Format(CultureInfo.CurrentCulture, Adsi.Resources.Strings.ErrorScheduledTaskWithIdNotFoundTemplate, taskId), e)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ScheduledTaskNotFoundException"/> class with serialized data.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
		/// of the specific exception.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
		/// about the source or destination.</param>
		/// <exception cref="ArgumentNullException">The <paramref name="info"/> parameter is a null reference.</exception>
		/// <exception cref="SerializationException">The class name is a null reference or <see cref="Exception.HResult"/> is zero.</exception>
		protected ScheduledTaskNotFoundException(
			SerializationInfo info,
			StreamingContext context)
			: base(info, context)
		{ }
	}
}
