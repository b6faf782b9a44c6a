/*
 * Maps component types to prefab paths and spawns those prefabs over the Photon network. The
 * static constructor fills the tables once, before first use. CreateNetworkInstance looks up the
 * path for T and passes it to PhotonNetwork.Instantiate. It returns the T component on the spawned
 * object and throws if T has no entry. A second table maps a location name to a path.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Items.Weapons;
using DeadlyRun.Game.Players.Networking;
using UnityEngine;

namespace DeadlyRun.UI
{
    public static class PrefabFactory
    {
        /// <summary>
        /// Suffix that Unity appends to the names of instantiated objects.
        /// </summary>
        public static readonly string CLONE_KEY;
        private static Dictionary<Type, string> _prefabMap;
        private static Dictionary<String, String> _nameToPrefabMap;

        static PrefabFactory()
        {
            CLONE_KEY = "(Clone)";
            _prefabMap = new Dictionary<Type, string>();
            _nameToPrefabMap = new Dictionary<String, String>();

            // Keys are exact types, so a subclass of a mapped type finds no entry.
            _prefabMap.Add(typeof(NetworkPlayerHandler), "Prefabs/Game/Player/NetworkPlayerController");
            _prefabMap.Add(typeof(GameNetworkController), "Prefabs/Utils/GameNetworkController");

            _prefabMap.Add(typeof(FishWeapon), "Prefabs/Game/Items/SingleUse/Fish");
            _prefabMap.Add(typeof(LegoWeapon), "Prefabs/Game/Items/SingleUse/Lego");
            _prefabMap.Add(typeof(MissileWeapon), "Prefabs/Game/Items/SingleUse/Missile");
            _prefabMap.Add(typeof(TobascoWeapon), "Prefabs/Game/Items/SingleUse/Tobasco");
            _prefabMap.Add(typeof(UfoWeapon), "Prefabs/Game/Items/SingleUse/ufo");
            _prefabMap.Add(typeof(AngelWings), "Prefabs/Game/Items/SingleUse/AngelWings");
            _prefabMap.Add(typeof(VacuumCleanerItem), "Prefabs/Game/Items/SingleUse/VacuumCleaner");
            _prefabMap.Add(typeof(ProximityMine), "Prefabs/Game/Items/SingleUse/ProximityMine");
            _prefabMap.Add(typeof(DiscoBall), "Prefabs/Game/Items/SingleUse/DiscoBall");
            _prefabMap.Add(typeof(ProtectiveHeadphones), "Prefabs/Game/Items/SingleUse/ProtectiveHeadphones");

            _nameToPrefabMap.Add("Cemetary", "Prefabs/Game/Locations/Cemetary");
        }

        /// <summary>
        /// group is passed straight to PhotonNetwork.Instantiate and defaults to 0.
        /// </summary>
        public static T CreateNetworkInstance<T>(Vector3 position, Quaternion rotation, int group = 0)
            where T: UnityEngine.Object
        {
            if(_prefabMap.ContainsKey(typeof(T)))
            {
                // GetComponent<T> returns null if the spawned prefab has no T component.
                return PhotonNetwork.Instantiate(_prefabMap[typeof(T)], position, rotation, group).GetComponent<T>();
            } else
            {
                throw new Exception(string.Format("Prefab map doesn't contain type {0}", typeof(T).ToString()));
            }
        }
    }
}
