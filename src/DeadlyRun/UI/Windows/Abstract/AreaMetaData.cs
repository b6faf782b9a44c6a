namespace DeadlyRun.UI.Windows.Abstract
{
    /// <summary>
    /// The location of an area toggle in the level selection carousel.
    /// </summary>
    public class AreaMetaData : GartaVel.MetaData
    {
        public string LocationName;
    }
}
