/*
 * Converts objects to and from JSON text or streams with Newtonsoft.Json. All four methods use
 * TypeNameHandling.Auto, which writes a "$type" entry when a value's runtime type differs from its
 * declared type and reads it back on restore. Text written by either store method can therefore be
 * read by either restore method.
 */
using System.IO;
using Newtonsoft.Json;

namespace Base.Data
{
    public class JsonSerializer : ISerializer
    {
        public void Store<T>(T item, Stream stream)
        {
            // The writer is flushed but not disposed, so the caller's stream stays open.
            var writer = new StreamWriter(stream);
            writer.Write( StoreToString( item ) );
            // Without Flush, the buffered text might never reach the stream.
            writer.Flush();
        }

        public T Restore<T>(Stream stream)
        {
            // Reads from the stream's current position to its end.
            var objectData = new StreamReader(stream).ReadToEnd();
            var setting = new JsonSerializerSettings();
            setting.TypeNameHandling = TypeNameHandling.Auto;
            return  JsonConvert.DeserializeObject<T>( objectData , setting );
        }

        public string StoreToString<T>(T item)
        {
            // Formatting.None writes compact single-line JSON with no indentation.
            Formatting formatting = Formatting.None;
            var setting = new JsonSerializerSettings();
            setting.TypeNameHandling = TypeNameHandling.Auto;
            return JsonConvert.SerializeObject(item , formatting , setting);
        }

        public T RestoreFromString<T>(string objectData)
        {
            var setting = new JsonSerializerSettings();
            setting.TypeNameHandling = TypeNameHandling.Auto;
            return JsonConvert.DeserializeObject<T>( objectData, setting );
        }
    }
}
