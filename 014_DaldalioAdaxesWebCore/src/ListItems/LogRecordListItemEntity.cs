/*
 * Mutable entity for log record list items. ListItemEqualityComparer.ByEntity identifies these
 * items only by OperationId, compared ordinally, so the other properties never affect equality.
 */
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.ListItems
{
    /// <summary>
    /// Сущность <see cref="ListItem" /> для <see cref="ListItemEntityType.LogRecord" />.
    /// </summary>
    public class LogRecordListItemEntity
	{
		public string OperationId { get; set; }

		public OperationResultType ResultType { get; set; }

		public string Description { get; set; }

		public string DescriptionXml { get; set; }

		public string TargetObjectGuid { get; set; }

		public string TargetObjectName { get; set; }

		public string TargetObjectType { get; set; }
	}
}
