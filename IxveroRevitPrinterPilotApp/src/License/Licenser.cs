/*
 * Exported license gate that tracks whether license 617 is captured. At construction, and on each
 * online event while not captured, it consumes the license and subscribes a
 * LicenseManagerObserver. The observer's results set the flag that GetLicense returns, and
 * completion of the stream disposes the stored subscription. On unload the license is released and
 * the event aggregator subscription dropped.
 */
using System;
using System.ComponentModel.Composition;

using Ixvero.RevitPrinter.PilotApp.Interfaces;
using Ixvero.RevitPrinter.PilotApp.Observers;

using Ascon.Pilot.SDK;

namespace Ixvero.RevitPrinter.PilotApp.License
{
	[Export(typeof(ILicenser))]
	public class Licenser : ILicenser, IHandle<UnloadedEventArgs>, IHandle, IHandle<OnlineEventArgs>
	{
		#region Fields

		private const int ProductId = 617;
		private readonly IEventAggregator _eventAggregator;
		private readonly LicenseInfoLoader _licenseInfoLoader;
		private readonly ILicenseManager _licenseManager;
		private bool _isLicenseCaptured;
		private IDisposable _licenseObserver;
		#endregion Fields

		#region Constructors

		[ImportingConstructor]
		public Licenser(ILicenseManager licenseManager, IEventAggregator eventAggregator)
		{
			_licenseManager = licenseManager;
			_licenseInfoLoader = new LicenseInfoLoader(_licenseManager);
			// The observer reports through LicenseObserver and OnCompleted, both of which touch
			// this object's fields.
			_licenseObserver = _licenseManager.Consume(ProductId).Subscribe(
					new LicenseManagerObserver(LicenseObserver,
						OnCompleted,
						_licenseManager));

			_eventAggregator = eventAggregator;
			_eventAggregator.Subscribe(this);
		}

		#endregion Constructors

		#region Methods

		#region Public

		public void Handle(OnlineEventArgs message)
		{
			// Re-consumes only while the last reported result is false or none has arrived; the
			// stored subscription is overwritten with the new one.
			if (!_isLicenseCaptured)
				_licenseObserver = _licenseManager.Consume(ProductId).Subscribe(
					new LicenseManagerObserver(LicenseObserver,
						OnCompleted,
						_licenseManager));
		}

		public void Handle(UnloadedEventArgs message)
		{
			_licenseManager.Release(ProductId);
			_eventAggregator.Unsubscribe(this);
		}

		public bool GetLicense()
		{
			return _isLicenseCaptured;
		}

		#endregion Public

		#region Private

		private void LicenseObserver(bool licenseResult)
		{
			_isLicenseCaptured = licenseResult;
		}

		private void OnCompleted()
		{
			// If completion arrives during Subscribe, before the field is assigned, the field is
			// still null, hence the null check.
			_licenseObserver?.Dispose();
		}

		#endregion Private

		#endregion Methods
	}
}
