/*
 * Configuration whose backend base URL is a fixed address, with no preference override.
 */
using Prinonor.EntityModel.Synchronization.Services.Configuration;

namespace TalroVia.Core.Shared.Config;

public class RCConfig : DevConfiguration
{
	public override string BaseUrl => "https://backend-rc.example";
}
