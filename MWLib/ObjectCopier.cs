using System.IO;
using System.Runtime.Serialization;

/// <summary>
/// Provides a method for performing a deep copy of an object.
/// Data contract serialization is used to perform the copy.
/// </summary>
public static class ObjectCopier
{
    /// <summary>
    /// Perform a deep copy of the object.
    /// </summary>
    /// <typeparam name="T">The type of object being copied.</typeparam>
    /// <param name="source">The object instance to copy.</param>
    /// <returns>The copied object.</returns>
    public static T Clone<T>(T source)
    {
        // This check runs before the null check, so a null source of a non-serializable type still
        // throws.
        if (!typeof(T).IsSerializable)
        {
            throw new System.ArgumentException("The type must be serializable.", "source");
        }

        // Don't serialize a null object, simply return the default for that object
        if (System.Object.ReferenceEquals(source, null))
        {
            return default(T);
        }

        // preserveObjectReferences is true, so shared references and cycles stay shared in the
        // copy.
        DataContractSerializer serializer = new DataContractSerializer(typeof(T), null, int.MaxValue, false, true, null);
        Stream stream = new MemoryStream();
        using (stream)
        {
            serializer.WriteObject(stream, source);
            // Without rewinding, ReadObject would start at the end of the written data.
            stream.Seek(0, SeekOrigin.Begin);
            return (T)serializer.ReadObject(stream);
        }
    }
}
