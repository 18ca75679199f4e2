using Prinonor.EntityModel.Synchronization.Services.Configuration;

namespace TalroVia.Core.Shared.Config;

public class DevConfig : DevConfiguration
{
	public override string BaseUrl => "https://backend-dev.example";
}
