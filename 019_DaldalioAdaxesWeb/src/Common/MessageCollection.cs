namespace Daldalio.Adaxes.Web.Common
{
	using System.Collections.ObjectModel;

	/// <summary>
	/// Collection of <see cref="Message"/> objects.
	/// </summary>
	public class MessageCollection : Collection<Message>
	{
		/// <summary>
		/// Counts all inner messages of specified type.
		/// </summary>
		/// <param name="messageType">Specifies the type of messages to count.</param>
		/// <returns>Number of all messages of the specified type in the hierarchy.</returns>
		public int CalculateMessageCount(MessageType messageType)
		{
			// Counts recursively: a message is counted when its type matches, and its inner
			// messages are counted whether or not it matches.
			int count = 0;
			foreach (Message message in this)
			{
				if (message.MessageType == messageType)
				{
					count++;
				}

				// Assumes InnerMessages is never null; a null collection here would throw.
				count += message.InnerMessages.CalculateMessageCount(messageType);
			}

			return count;
		}
	}
}
