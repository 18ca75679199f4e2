/*
 * Lists the platforms, each tagged through EnumStringValue with a display name that can differ
 * from its member name, such as Ios as "iOS".
 */
using Prinonor.Common.Attributes;

namespace Prinonor.Common.Types
{
  public enum Platforms
  {
    [EnumStringValue("Unknown")]
    Unknown,
    [EnumStringValue("Android")]
    Android,
    [EnumStringValue("iOS")]
    Ios,
    [EnumStringValue("Windows Phone")]
    WindowsPhone,
    [EnumStringValue("Windows Store")]
    WindowsStore,
    [EnumStringValue("Console")]
    Console
  }
}
