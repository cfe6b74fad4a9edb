/*
 * Event data that carries one proposed new value of type T, set once in the constructor and only
 * readable afterwards.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;
	
	internal class PropertyChangingEventArgs<T> : EventArgs
	{
		private readonly T newValue;

		public PropertyChangingEventArgs(T newValue)
		{
			this.newValue = newValue;
		}

		public T NewValue
		{
			get
			{
				return this.newValue;
			}
		}
	}
}
