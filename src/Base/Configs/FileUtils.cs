/*
 * Loads text assets from Unity Resources and turns them into objects. ReadFileFromResources
 * returns the raw text of an asset. LoadFromResources<T> prefixes the "Config" folder, removes the
 * extension and passes the text to a shared JSON serializer. Both return null when no asset exists
 * at the path.
 */
using Base.Data;
using Base.Data.IO;
using UnityEngine;
using ISerializer = Base.Data.ISerializer;

namespace Base.Configs
{
    public abstract class FileUtils
    {
        private static string Folder = "Config";
        private static ISerializer serializer = new JsonSerializer();

        public static string ReadFileFromResources(string name)
        {
           // The "as" cast yields null both when nothing is found and when the asset is not a
           // TextAsset.
           var textAsset = Resources.Load(name) as TextAsset;
           return textAsset == null ? null : textAsset.text;
        }

        public static T LoadFromResources<T>(string name) where T : class
        {
            // Path.Combine joins with "/", so "levels.json" becomes "Config/levels.json".
            var filePath = Path.Combine(Folder, name);
            var extension = Path.GetExtension(filePath);
            if (!string.IsNullOrEmpty(extension))
            {
                // Resources.Load expects paths without the extension; only the last one is cut,
                // so "x.json.json" keeps "x.json".
                filePath = filePath.Substring(0, filePath.Length - extension.Length);
            }
          
            var file = Resources.Load(filePath);
            if (file == null)
            {
                return null;
            }
            // This cast is explicit, so an asset that is not a TextAsset throws instead of
            // returning null.
            return serializer.RestoreFromString<T>(((TextAsset)file).text);
        }
    }
}
