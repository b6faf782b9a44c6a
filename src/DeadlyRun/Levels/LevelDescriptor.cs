/*
 * Holds a level's floor and ceiling borders and its location, and checks whether an object is
 * below the floor.
 */
using DeadlyRun.Tools;
using UnityEngine;

namespace DeadlyRun.Levels
{
    public class LevelDescriptor : MonoBehaviour
    {
        public LevelBorder LevelFloor;
        public LevelBorder LevelCeil;

        public Location Location;

        public bool IsUnderTheLevelFloor(GameObject obj)
        {
            return obj.transform.position.y < LevelFloor.Y;
        }
    }
}
