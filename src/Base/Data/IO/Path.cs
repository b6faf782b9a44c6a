/*
 * Builds and inspects Resources-style paths with forward slashes, without using System.IO.
 */
namespace Base.Data.IO
{
    public sealed class Path
    {
        private static readonly string FORMAT = "{0}/{1}";

        /// <summary>
        /// The parts are joined with a single "/" and nothing is trimmed, so Combine("Config", "a")
        /// gives "Config/a".
        /// </summary>
        public static string Combine( string parentFolder , string childFolder )
        {
            return string.Format( FORMAT , parentFolder, childFolder );
        }

        public static string GetExtension(string source)
        {
            // For null or empty input this returns null, not string.Empty.
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            var resultExtension = string.Empty;

            char[] word = source.ToCharArray();

            // The scan runs from the end, so only the last dot counts: "a.b.json" gives ".json",
            // and the dot is included.
            for (int index = word.Length - 1 ; index >= 0 ; --index)
            {
                if (word[index] == '.')
                {
                    resultExtension = source.Substring(index, word.Length - index);
                    break;
                }
            }

            // A name that is nothing but its extension, such as ".json", reports no extension. A
            // string with no dot also ends up returning string.Empty.
            return source.Equals(resultExtension) ? string.Empty : resultExtension;
        }
    }
}
