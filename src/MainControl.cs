/*
 * Runs the Home menu: shows Home at start and hands a chosen game to PlayControl, or, when that
 * game is locked, writes why into the lock text.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainControl : MonoBehaviour
{
	public ScreenView scrView;
	public PlayControl plControl;
	public Text _LockInfo;
	public GameObject _LoadingScreen;

	void Start()
	{
		scrView.Transition("Home");
	}

	// The menu's game buttons: 0 Knowledge, 1 Band, 2 MV, 3 Song.
	public void ClickOnGame(int gID)
	{
		// Knowledge is always open; other games need the unlock.
		if ((gID == 0) || MyUtils.AllGamesAreUnlock())
		{
			_LockInfo.text = string.Empty;
			plControl.CallToPlay(gID);
		}
		else _LockInfo.text = "Pass level " + MyUtils._UnlockCondition + " of Knowledge to unlock this game";
	}

	public void WhenPreloadComplete()
	{
		_LoadingScreen.SetActive(false);
	}
}
