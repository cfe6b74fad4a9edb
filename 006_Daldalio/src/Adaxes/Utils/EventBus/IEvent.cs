namespace Daldalio.Adaxes.Utils.EventBus
{
  /// <summary>
  /// Marks a domain event that <see cref="IEventBus"/> publishes to the handlers subscribed to its
  /// type. An event carries its data in its own members.
  /// </summary>
  public interface IEvent
  {
  }
}
