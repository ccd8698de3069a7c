using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Solvera.Licensing.Client.Api
{
	/// <summary>
	/// This file defines an override for our generated API client, to allow us to test code behaviour that would not
	/// otherwise be possible to test by just changing API behaviour.
	/// </summary>
	class CustomLicensingApiClient : LicensingApiClient
	{
		public CustomLicensingApiClient(LicensingApiOptions configuration, HttpClient httpClient) : base(configuration, httpClient)
		{
		}

		public override async Task<ActivationStateAndTokenModel> Activate_ActivateAsync(ActivateEntitlementApiRequest model)
		{
			var response = await base.Activate_ActivateAsync(model);

			// Every activation result reports this fixed product ID, whatever the server returned,
			// so tests can check handling of a mismatched product.
			response.Activation.ProductId = "CustomProductId";
			return response;
		}
	}
}
