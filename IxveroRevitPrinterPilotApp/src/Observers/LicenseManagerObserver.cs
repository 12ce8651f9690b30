/*
 * Adapts the boolean license stream to callbacks: each OnNext forwards its value to the action,
 * and OnCompleted runs the optional completion callback. On error it loads license info for its
 * own product id through a LicenseInfoLoader, then reports false to the action on every path.
 */
using System;

using Ixvero.RevitPrinter.PilotApp.License;

using Ascon.Pilot.SDK;

namespace Ixvero.RevitPrinter.PilotApp.Observers
{
	internal class LicenseManagerObserver : IObserver<bool>
	{
		#region Fields

		private const int ProductId = 1661271765;
		private readonly Action<bool> _action;
		private readonly LicenseInfoLoader _licenseInfoLoader;
		private readonly Action _onCompleted;

		#endregion Fields

		#region Constructors

		public LicenseManagerObserver(Action<bool> action, Action onCompleted, ILicenseManager licenseManager)
		{
			_action = action;
			_onCompleted = onCompleted;
			_licenseInfoLoader = new LicenseInfoLoader(licenseManager);
		}

		/// <summary>
		/// This constructor leaves the completion callback null, so OnCompleted does nothing for
		/// such instances.
		/// </summary>
		public LicenseManagerObserver(Action<bool> action, LicenseInfoLoader licenseInfoLoader)
		{
			_action = action;
			_licenseInfoLoader = licenseInfoLoader;
		}

		#endregion Constructors

		#region Methods

		#region Public

		public void OnCompleted()
		{
			_onCompleted?.Invoke();
		}

		public async void OnError(Exception error)
		{
			// ConfigureAwait(false) means the checks and the action run on whichever thread the
			// loader's task completes on.
			ILicenseInfo licenseInfo = await _licenseInfoLoader.LoadLicenseInfoAsync(ProductId).ConfigureAwait(false);

			if (licenseInfo == null)
			{
				_action?.Invoke(false);
				return;
			}

			if (licenseInfo.IsCheated)
			{
				_action?.Invoke(false);
				return;
			}

			if (licenseInfo.IsExpired)
			{
				_action?.Invoke(false);
				return;
			}

			if (licenseInfo.MaxLicensesCount == 0)
			{
				_action?.Invoke(false);
				return;
			}

			_action?.Invoke(false);
		}

		public void OnNext(bool value)
		{
			_action?.Invoke(value);
		}

		#endregion Public

		#endregion Methods
	}
}
