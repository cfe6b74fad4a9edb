/*
 * Exposes the raw object an adapter wraps, covariant in its type.
 */
namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
	internal interface IRawAdapteeProvider<out T>
        where T: class
	{
		T Adaptee { get; }
	}
}
