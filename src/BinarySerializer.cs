using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class BinarySerializer
{

    private static readonly BinaryFormatter BinaryFormatter = new BinaryFormatter();

    /// <summary>
    ///   Deserializes a base64 string to an object of type T.
    /// </summary>
    /// <typeparam name="T"> The type to convert to. </typeparam>
    /// <param name="value"> The string to convert. </param>
    /// <returns>
    ///   An object of type T based on the string value.
    /// </returns>
    public static T Deserialize<T>(string value)
    {
        var stream = new MemoryStream(Convert.FromBase64String(value));
        return (T)BinaryFormatter.Deserialize(stream);
    }

    /// <summary>
    ///   Serializes an object to a base64 string.
    /// </summary>
    /// <param name="value"> The object to convert. </param>
    /// <returns>
    ///   The object converted to a base64 string.
    /// </returns>
    public static string Serialize(object value)
    {
        var stream = new MemoryStream();
        BinaryFormatter.Serialize(stream, value);
        return Convert.ToBase64String(stream.ToArray());
    }
}
