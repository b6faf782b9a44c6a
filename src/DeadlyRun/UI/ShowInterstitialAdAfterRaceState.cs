/*
 * On state start in race or arena mode, shows the "GameStart" interstitial on every second such
 * start and never in other modes.
 */
using DeadlyRun.Game;
using DeadlyRun.Tools.Ads;
using DeadlyRun.UI.States;

namespace DeadlyRun.UI
{
    public class ShowInterstitialAdAfterRaceState : ScreenState
    {
	    /// <summary>
	    /// Static, so the alternation carries across state instances: the first start shows no ad,
	    /// the second shows one, the third none.
	    /// </summary>
	    private static bool secondRace;

	    protected override void StartState()
	    {
		    if (MenuSceneController.GameMode is RaceMode || MenuSceneController.GameMode is ArenaMode)
		    {
			    if (secondRace)
			    {
				    AdController.Interstitial.Show(null, "GameStart");
			    }

			    secondRace = !secondRace;
		    }
	    }
    }
}
