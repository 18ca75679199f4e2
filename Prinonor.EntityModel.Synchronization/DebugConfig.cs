namespace Prinonor.EntityModel.Synchronization {
  /// <summary>
  /// Simple class containing debug flags to turn on and off for specific environments
  /// </summary>
  public static class DebugConfig {
    /// <summary>
    /// Const: assemblies that read this keep the old value until they are rebuilt.
    /// </summary>
    public const bool LogAllHttpTraffic = false;
  }
}
