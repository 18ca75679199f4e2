/*
 * A dev configuration that only changes the long variant label.
 */
namespace Prinonor.EntityModel.Synchronization.Services.Configuration
{
    public class DebugConfiguration : DevConfiguration
    {
        public override string VersionVariantString => "Debug Version";
    }
}
