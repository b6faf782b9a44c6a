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
            { "LevelScene", "LevelScene" },
            { "Level1", "Track" },
            { "Level2", "Track" },
            { "Level3", "Track" },
            { "Level4", "Track" },
            { "Level5", "Track" },
            { "Level6", "Track" },
            { "Level7", "Track" },
            { "Level8", "Track" },
            { "Level9", "Track" },
            { "LevelArena1", "Track" },
            { "Level0-a", "Level0-a" },
            { "Level0-b", "Level0-b" },
            { "Level0-c", "Level0-c" },
            { "Level0-d", "Level0-d" },
            { "Cemetary", "Cemetary" },
            { "MainMenu", "MainMenu" },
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
