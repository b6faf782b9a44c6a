/*
 * Holds economy tuning numbers as public fields with no logic of their own; GameConfig exposes one
 * instance through its Balance field.
 */
namespace DeadlyRun.Configs
{
    public class Balance
    {
        public float SRC;
        public float ERC;
        public float RSPPercent;
        public float ChestPercent;
        public float ClothesPercent;
        public float SBase;
        public float SCLFactor;
        public float SFactor;
		/// <summary>
		/// The reward formulas read this by place minus one, so place 1 uses element 0, and fewer
		/// entries than places throws an index error.
		/// </summary>
		public float[] PlacesCoefficients;
        public float[] BankCoefficients;
        public float RespinCap;
        public float[] PackSoftCoefs;
        public float[] PackHardCoefs;
        public float QuestTier1;
        public float QuestTier2;
        public float QuestTier3;
        public float QuestPercent;
        public float PFactor;
        public float AdditionRewardAtFirstPlacePossibility;
        public float AdditionRewardAtSecondPlacePossibility;
        public float AdvertisingInChestsPossibility;
    }
}
