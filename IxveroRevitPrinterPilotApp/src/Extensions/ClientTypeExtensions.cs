/*
 * Maps a Pilot client type to a small number: five named types get 1 to 5, and any other type gets
 * a random value of 6, 7, 8, 9 or 0.
 */
using System;

using Ascon.Pilot.SDK;

namespace Ixvero.RevitPrinter.PilotApp.Extensions
{
	public static class ClientTypeExtensions
	{
		#region Methods

		#region Public

		public static int GetClientNumber(this ClientType clientType)
		{
			return clientType switch
			{
				ClientType.ArchiveClient => 1,
				ClientType.WebClient => 2,
				ClientType.LongtermClient => 3,
				ClientType.AutomationClient => 4,
				ClientType.ExternalClient => 5,
				_ => new Random().Next(6, 11) % 10
			};
		}

		#endregion Public

		#endregion Methods
	}
}
