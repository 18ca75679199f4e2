/*
 * Converts values to and from fixed-width strings, with flags saying which directions are
 * supported.
 */
namespace Prinonor.Common.Parser.Converters
{
  public interface IFixedWidthConverter
  {
    bool CanConvertFrom { get; }
    bool CanConvertTo { get; }
  }

  public interface IFixedWidthConverter<T> : IFixedWidthConverter
  {
    T From(string input);
    string To(T output, int width);
  }
}
