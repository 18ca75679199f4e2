/*
 * Supplies the backend base URL from stored preferences under baseUrlKey, falling back to a fixed
 * development address.
 */
using Prinonor.EntityModel.Synchronization.Services.Configuration;

namespace TalroVia.Core.Shared.Config;

public class DevConfig : DevConfiguration
{
	public override string BaseUrl => Xamarin.Essentials.Preferences.Get(baseUrlKey, "https://backend-dev.example");
}
