/*
 * On menu start, sets up the tutorial, the advert wrapper and its paid ids, and connects the game
 * center. The connection is made only once per run, because the static flag survives scene
 * reloads.
 */
using UnityEngine;

public class MenuInitializator : MonoBehaviour
{
	private static bool isConnectionTried;

	private void Start()
	{
        TutorialLogic.InitTutorial();
        InitGameCenter();

        AdvertWrapper.instance.Init();
        AdvertWrapper.GetSucPayIds();
	}

	private void InitGameCenter()
	{
		if (isConnectionTried)
			return;

		isConnectionTried = true;
		Game.InitGameCenter();
	}

	private void InitMenu()
	{
		AdvertWrapper.mLog("MenuInitializator-InitMenu");
		Game.OnStateChange(Game.gameState.Menu);
	}
}
