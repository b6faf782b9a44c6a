namespace DeadlyRun.UI.Windows.Abstract
{
    /// <summary>
    /// The page number of a page dot in the customize carousel.
    /// </summary>
    public class DotMetaData : GartaVel.MetaData
    {
        public int Number;
    }
}
