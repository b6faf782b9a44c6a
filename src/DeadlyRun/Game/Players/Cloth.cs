/*
 * A bone attachment that also carries clothing data and an id, and ToString shows both.
 */
using System;
using DeadlyRun.Configs;
using UnityEngine;

namespace DeadlyRun.Game.Players
{
    public class Cloth : BoneAttachment
    {
        public ClothData data;
        public int id;
        public override string ToString()
        {
            return String.Format("Cloth, Data: {0}, Id: {1}", data, id);
        }
    }
}
