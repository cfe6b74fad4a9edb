/*
 * Turns one data record into a T; the out modifier makes it covariant.
 */
using System.Data;

namespace Daldalio.Adaxes.Logging;

public interface IDataRecordConverter<out T>
{
	T Convert(IDataRecord dataRecord);
}
