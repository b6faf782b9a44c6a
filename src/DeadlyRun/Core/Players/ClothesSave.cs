/*
 * Tracks which clothing items the player has unlocked and which are still locked, and builds the
 * starting state from the clothes config. GetDefaultClothesSave splits every configured cloth by
 * its isDefault flag. It then moves any locked cloth whose id is listed in
 * AppConfig.DefaultClothes into the unlocked list. Only OpenedClothes goes into the JSON.
 */
using DeadlyRun.Configs;
using DeadlyRun.Core.Players.Saves;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeadlyRun.Core.Players
{
    [Serializable]
    public class ClothesSave : ISaveable<ClothesSave>
    {
        public List<ClothModel> OpenedClothes;

        /// <summary>
        /// This list is left out of JSON, so loading a save does not restore it from the stored
        /// data.
        /// </summary>
        [JsonIgnore]
        public List<ClothModel> ClosedClothes;

        public ISaveable ForCloud()
        {
            return this;
        }

        public ClothesSave(List<ClothModel> openedClothes, List<ClothModel> closedClothes)
        {
            OpenedClothes = openedClothes;
            ClosedClothes = closedClothes;
        }

        public ClothesSave()
        {
            OpenedClothes = new List<ClothModel>();
            ClosedClothes = new List<ClothModel>();
        }

        public static ClothesSave GetDefaultClothesSave()
        {
            ClothesSave clothesSave = new ClothesSave();
            clothesSave.OpenedClothes = AppConfig.ClothesConfig.clothes
                .Where(cloth => cloth.isDefault)
                .Select(cloth => new ClothModel(cloth.id, cloth.clothType, cloth.price, cloth.premium, true, true))
                .ToList();

            clothesSave.ClosedClothes = AppConfig.ClothesConfig.clothes
                .Where(cloth => !cloth.isDefault)
                .Select(cloth => new ClothModel(cloth.id, cloth.clothType, cloth.price, cloth.premium, false, false))
                .ToList();

            int[] defaultIds = AppConfig.DefaultClothes;

            // Example: if DefaultClothes holds 5 and cloth 5 is not isDefault, it moves from
            // closed to opened and keeps its false, false flags. An id that is already opened or
            // is unknown makes FirstOrDefault return null, so it is skipped.
            foreach (int id in defaultIds)
            {
                ClothModel modelById = clothesSave.ClosedClothes.FirstOrDefault(model => model.Id == id);
                if (modelById != null)
                {
                    clothesSave.ClosedClothes.Remove(modelById);
                    clothesSave.OpenedClothes.Add(modelById);
                }
            }

            return clothesSave;
        }

        public SaveType Type => SaveType.Clothes;
    }
}
