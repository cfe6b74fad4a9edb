/*
 * Declares a publish/subscribe contract: Subscribe registers one to three typed event handlers and
 * returns a single IDisposable per call, and Publish sends an IEvent.
 */
namespace Daldalio.Adaxes.Utils.EventBus;

public interface IEventBus {
	IDisposable Subscribe<T>(Action<T> handler) where T : IEvent;
	IDisposable Subscribe<T1, T2>(Action<T1> handler1, Action<T2> handler2) where T1 : IEvent where T2 : IEvent;
	IDisposable Subscribe<T1, T2, T3>(Action<T1> handler1, Action<T2> handler2, Action<T3> handler3) where T1 : IEvent where T2 : IEvent where T3 : IEvent;

	void Publish<T>(T @event) where T : IEvent;
}
