using System;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Services.Services.Ble
{
	/// <summary>
	/// Presents the password once per instance. Dispose must always run, since it tells the gateway
	/// to close the NFC session.
	/// </summary>
	public class NfcTransaction : INfcTransaction, IDisposable
	{
		private const string Pass = "NFC";
		private IBleMessagingService _messagingService;

		internal NfcTransaction(IBleMessagingService messagingService)
		{
			_messagingService = messagingService;
		}

		public bool PasswordHasBeenPresented { get; set; }
		public async Task PresentPassword()
		{
			if (!PasswordHasBeenPresented)
			{
				await _messagingService.PresentPasswordNfc(Pass);
				PasswordHasBeenPresented = true;
			}
		}



		/// <summary>
		/// End the NFC session with not awaiting a lock to be released
		/// This is a very important command that release the lock on gateway side.
		/// </summary>
		public void Dispose()
		{
			// CloseNfcSession is not awaited, so Dispose returns before the gateway has
			// acknowledged the close.
			TellTheGatewayItCanCloseTheNfcTranspilerForPowerManagementIssue();
		}

		private void TellTheGatewayItCanCloseTheNfcTranspilerForPowerManagementIssue()
		{
			_messagingService.CloseNfcSession();
		}
	}
}
