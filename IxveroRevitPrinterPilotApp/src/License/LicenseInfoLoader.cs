/*
 * Turns the license manager's license-info stream into a Task. LoadLicenseInfoAsync creates a
 * fresh completion source and subscribes this object. The first OnNext completes the task with
 * that info, while OnError completes it with null instead of faulting. OnCompleted disposes the
 * subscription.
 */
using System;
using System.Threading.Tasks;

using Ascon.Pilot.SDK;

namespace Ixvero.RevitPrinter.PilotApp.License
{
	internal class LicenseInfoLoader : IObserver<ILicenseInfo>
	{
		#region Fields

		private readonly ILicenseManager _licenseManager;
		private IDisposable _licenseInfoObserver;
		private TaskCompletionSource<ILicenseInfo> _taskCompletion;

		#endregion Fields

		#region Constructors

		public LicenseInfoLoader(ILicenseManager licenseManager)
		{
			_licenseManager = licenseManager;
		}

		#endregion Constructors

		#region Methods

		#region Public

		public void OnCompleted()
		{
			_licenseInfoObserver.Dispose();
		}

		public void OnError(Exception error)
		{
			_taskCompletion.TrySetResult(null);
		}

		public void OnNext(ILicenseInfo value)
		{
			_taskCompletion.TrySetResult(value);
		}

		public Task<ILicenseInfo> LoadLicenseInfoAsync(int productId)
		{
			// Each call replaces the previous completion source, so a second load started before
			// the first finishes orphans the earlier task.
			_taskCompletion = new TaskCompletionSource<ILicenseInfo>();
			_licenseInfoObserver = _licenseManager.LoadLicenseInfo(productId).Subscribe(this);
			return _taskCompletion.Task;
		}

		#endregion Public

		#endregion Methods
	}
}
