/// <summary>
/// Shared layer names and match sizing: two players per race with one winning place.
/// </summary>
public class GlobalConst
{
    public const string OBSTACLE_LAYER = "obstacle";
    public const string PLATFORM_LAYER = "platform";
    public const string BOOSTER_LAYER = "booster";
    public const string LEVEL_BOTTOM_LAYER_NAME = "levelBottom";

    public const int PLAYERS_COUNT = 2;

    public const int WIN_PLACES_COUT = 1;
}
