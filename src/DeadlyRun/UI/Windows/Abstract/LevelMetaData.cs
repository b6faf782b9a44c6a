namespace DeadlyRun.UI.Windows.Abstract
{
    /// <summary>
    /// The level (scene name) and its location of a level toggle in the level selection carousel.
    /// </summary>
    public class LevelMetaData : GartaVel.MetaData
    {
        public string LevelName;
        public string LocationName;
    }
}
