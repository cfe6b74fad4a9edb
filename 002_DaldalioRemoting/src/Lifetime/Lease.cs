using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Remoting.Resources;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Lifetime {
	/// <summary>
	/// Аренда объекта.
	/// </summary>
	internal class Lease : ILease {
		/// <summary>
		/// Время аренды по умолчанию.
		/// </summary>
		public static readonly TimeSpan InitialLeaseTimeDefault = TimeSpan.FromMinutes(5);

		/// <summary>
		/// Время, на которое следует продлить аренду.
		/// </summary>
		public static readonly TimeSpan RenewOnCallTimeDefault = TimeSpan.FromMinutes(2);

		private readonly MarshalByRefObjectBase managedObject;

		private DateTime leaseTime;
		private TimeSpan initialLeaseTime;
		private TimeSpan renewOnCallTime;
		private LeaseState currentState;
		private List<ISponsor> sponsors;

		internal Lease(TimeSpan initialLeaseTime, TimeSpan renewOnCallTime, MarshalByRefObjectBase managedObject) {
			currentState = LeaseState.Initial;

			this.initialLeaseTime = initialLeaseTime;
			this.renewOnCallTime = renewOnCallTime;
			this.managedObject = managedObject;
		}

		/// <summary>
		/// Событие при изменении состояния.
		/// </summary>
		public event EventHandler<LeaseStateChangeEventArgs> StateChange;

		/// <summary>
		/// Текущее время жизни.
		/// </summary>
		public TimeSpan CurrentLeaseTime {
			get {
				// All mutable state is guarded by this lock; sponsors and StateChange handlers are
				// always called outside it.
				lock (this) {
					// Before activation zero is reported; after expiry the value is negative.
					if (currentState == LeaseState.Initial)
						return TimeSpan.Zero;

					return leaseTime.Subtract(DateTime.UtcNow);
				}
			}
		}

		/// <summary>
		/// Начальное время жизни.
		/// </summary>
		public TimeSpan InitialLeaseTime {
			get {
				lock (this) {
					return initialLeaseTime;
				}
			}
			set {
				// Negative values are rejected; zero is allowed.
				if (TimeSpan.Zero > value) {
					throw new ArgumentOutOfRangeException("value");
				}
				lock (this) {
					// Lease times can be changed only before activation.
					if (currentState != LeaseState.Initial) {
						throw new InvalidOperationException(
							string.Format(CultureInfo.CurrentCulture, Strings.ErrorPropertyCannotBeSetBecauseStateTemplate, "InitialLeaseTime", currentState)
							);
					}
					initialLeaseTime = value;
				}
			}
		}

		/// <summary>
		/// Время жизни при вызове.
		/// </summary>
		public TimeSpan RenewOnCallTime {
			get {
				lock (this) {
					return renewOnCallTime;
				}
			}
			set {
				if (TimeSpan.Zero > value) {
					throw new ArgumentOutOfRangeException("value");
				}
				lock (this) {
					if (currentState != LeaseState.Initial) {
						throw new InvalidOperationException(
							string.Format(CultureInfo.CurrentCulture, Strings.ErrorPropertyCannotBeSetBecauseStateTemplate, "RenewOnCallTime", currentState)
						);
					}
					renewOnCallTime = value;
				}
			}
		}

		/// <summary>
		/// Текущее состояние.
		/// </summary>
		public LeaseState CurrentState { get { return currentState; } }

		/// <summary>
		/// Регистрация спонсора.
		/// </summary>
		/// <param name="sponsor">Регистрируемый спонсор.</param>
		public void Register(ISponsor sponsor) {
			ExceptionHelper.ThrowIfNull(sponsor, "sponsor");

			lock (this) {
				// A sponsor registered after expiry is ignored without error. The same sponsor can
				// be added more than once.
				if (currentState == LeaseState.Expired)
					return;

				if (sponsors == null) {
					sponsors = new List<ISponsor>(2);
				}

				sponsors.Add(sponsor);
			}
		}

		/// <summary>
		/// Отмена регистрации спонсора.
		/// </summary>
		/// <param name="sponsor">Спонсор, регистрация которого будет отменена.</param>
		public void Unregister(ISponsor sponsor) {
			ExceptionHelper.ThrowIfNull(sponsor, "sponsor");

			lock (this) {
				if (sponsors == null)
					return;

				sponsors.Remove(sponsor);
			}
		}

		/// <summary>
		/// Обновление времени жизни аренды.
		/// </summary>
		/// <param name="renewalTime">Время, на которое следует продлить аренду. Значение устанавливается только если превышает текущее время аренды.</param>
		/// <returns>Текущее время жизни аренды по окончании выполнения функции.</returns>
		public TimeSpan Renew(TimeSpan renewalTime) {
			lock (this) {
				// An expired lease is never extended and reports zero.
				if (currentState == LeaseState.Expired)
					return TimeSpan.Zero;

				DateTime now = DateTime.UtcNow;

				DateTime requestedLeaseTime = now.Add(renewalTime);
				// Renew never shortens: with 5 minutes left, Renew of 2 minutes keeps 5 and
				// returns 5.
				if (leaseTime.CompareTo(requestedLeaseTime) < 0) {
					//продлеваем, только если запрошенное время позже текущего
					leaseTime = requestedLeaseTime;
				}

				return leaseTime.Subtract(now);
			}
		}

		/// <summary>
		/// Обслуживаемый аренду объект.
		/// </summary>
		public MarshalByRefObjectBase ManagedObject { get { return managedObject; } }

		/// <summary>
		/// Активация объекта.
		/// </summary>
		internal void ActivateLease() {
			LeaseState prevState;
			lock (this) {
				// The expiry is reset even if the lease is already active. The event fires only on
				// a change of state, including reactivation from Expired.
				leaseTime = DateTime.UtcNow.Add(initialLeaseTime);
				if (currentState == LeaseState.Active)
					return;
				prevState = currentState;
				currentState = LeaseState.Active;
			}
			OnStateChange(new LeaseStateChangeEventArgs(prevState, LeaseState.Active));
		}

		/// <summary>
		/// Обновить состояние объекта с учетом спонсора аренды.
		/// </summary>
		/// <returns>Текущее обновленное состояние аренды.</returns>
		internal LeaseState UpdateState() {
			DateTime utcNow = DateTime.UtcNow;
			ISponsor[] items;
			lock (this) {
				if (currentState == LeaseState.Expired) {
					return LeaseState.Expired;
				}
				if (currentState == LeaseState.Initial) {
					return LeaseState.Initial;
				}
				if (utcNow < leaseTime) {
					return LeaseState.Active;
				}

				// A snapshot is taken so that sponsors are called without holding the lock.
				items = sponsors?.ToArray();
			}

			if (items != null) {
				foreach (var sponsor in items) {
					try {
						// The first sponsor returning a positive time wins; zero asks for InitialLeaseTime.
						// Negative is skipped, and a sponsor that throws is unregistered.
						TimeSpan ts = sponsor.Renewal(this);
						if (ts == TimeSpan.Zero)
							ts = InitialLeaseTime;
						if (ts > TimeSpan.Zero) {
							Renew(ts);
							break;
						}
					} catch (Exception) {
						Unregister(sponsor);
					}
				}
			}

			// The check uses the time captured at the start; a sponsor renewal sets the expiry
			// from a later now, so it keeps the lease active.
			if (CancelIfExpired(utcNow) == LeaseState.Active) {
				return LeaseState.Active;
			}

			return LeaseState.Expired;
		}

		/// <summary>
		/// Завершить срок жизни объекта, если необходимо.
		/// </summary>
		/// <param name="utcNow">Текущее время.</param>
		/// <returns>Актуальное на момент запроса состояние объекта.</returns>
		private LeaseState CancelIfExpired(DateTime utcNow) {
			lock (this) {
				if (currentState == LeaseState.Initial)
					return LeaseState.Initial;

				if (currentState == LeaseState.Expired) {
					return LeaseState.Expired;
				}
				if (utcNow <= leaseTime) {
					return LeaseState.Active;
				}

				currentState = LeaseState.Expired;
			}

			// Only one caller can move the state to Expired, so the event fires at most once per
			// expiry.
			OnStateChange(new LeaseStateChangeEventArgs(LeaseState.Active, LeaseState.Expired));

			return LeaseState.Expired;
		}

		private void OnStateChange(LeaseStateChangeEventArgs args) {
			// A local copy keeps a concurrent unsubscribe from nulling the handler between the
			// check and the call.
			var evt = StateChange;
			if (evt != null) {
				evt(this, args);
			}
		}
	}
}
