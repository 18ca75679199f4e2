namespace Prinonor.Common.Serializing
{
  /// <summary>
  /// Interface for serializing the object into a string value using current project serialization options.
  /// </summary>
  public interface IValueSerializer
  {
    /// <summary>
    /// Serializes the value into a string using the valueSerializer method
    /// </summary>
    /// <param name="value">The object to be serialized into a string</param>
    /// <returns>The object's string representation</returns>
    string Serialize<T>(T value);

    /// <summary>
    /// Deserializes the value from a string using the valueSerializer method
    /// </summary>
    /// <param name="value">Serialized string representation of the object</param>
    /// <returns>The deserialized object</returns>
    T Deserialize<T>(string value);
  }
}
