using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Unity's scenes, as plain placeholders: each scene that the game loads by name is built from
    /// an object definition file in Scenes/ holding only the objects that the code finds there.
    /// </summary>
    public static class Scenes
    {
        private static readonly Dictionary<string, string> Table = new Dictionary<string, string>
        {
            { "LoadingScene", "LoadingScene" },
        };

        public static void Register()
        {
            foreach (var entry in Table)
            {
                string path = Path.Combine(System.AppContext.BaseDirectory, "Scenes", entry.Value + ".json");
                SceneCatalog.Register(entry.Key, () => GameObjectDefinition.Build(File.ReadAllText(path)));
            }
        }
    }
}
