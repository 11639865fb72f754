/*
 * Static helpers that keep each game's level progress and an unlock flag in PlayerPrefs, plus
 * small array tools used to shuffle letters. Game IDs 0 to 3 index both _KeyProgress and the
 * answer tables listed in CompleteALevel, so the two orders must match.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MyUtils 
{
	public static string _KeyUnlockGames = "GamesAreUnlocked";
	public static string[] _KeyProgress =
		new string[]{
		"PRGKnowledge","PRGBand","PRGMV","PRGSong"
	};
	/// <summary>
	/// Once game 0's saved progress reaches this value, the unlock key is written.
	/// </summary>
	public static int _UnlockCondition = 8;
	// The media host that BandLIB, MVLib and SongLIB load the levels' files from.
	public static string _MediaLink = "https://media.example/quiz/";

	public static bool AllGamesAreUnlock()
	{
		if (PlayerPrefs.HasKey(_KeyUnlockGames)) return true;
		else return false;
	}

	/// <summary>
	/// Returns the zero-based index of the current level, or 0 when the ID is past the key list or
	/// nothing is saved yet.
	/// </summary>
	public static int GetTheProgress(int gID)
	{
		int pr = 0;
		if (gID < _KeyProgress.Length)
		{
			if (PlayerPrefs.HasKey(_KeyProgress[gID]))
			{
				pr = PlayerPrefs.GetInt(_KeyProgress[gID]);
			}
		}
		return pr;
	}

	public static void CompleteALevel(int gID)
	{
		int lvl = GetTheProgress(gID);
		int[] allLevels =
			new int[]{
			KnowLIB._Answers.Length,
			BandLIB._Answers.Length,
			MVLib._Answers.Length,
			SongLIB._Answers.Length
		};

		// Progress stops at the last answer's index: with 10 answers it rises to 9 at most, so
		// completing the last level leaves it there.
		if (lvl < allLevels[gID] - 1)
		{
			lvl++;
			PlayerPrefs.SetInt(_KeyProgress[gID],lvl);

			if (gID == 0)
			{
				// Only the key's presence is read by AllGamesAreUnlock; the stored 100 is never
				// checked.
				if (lvl >= _UnlockCondition)
					{ PlayerPrefs.SetInt(_KeyUnlockGames,100); }
			}

			PlayerPrefs.Save();
		}
	}

	public static int getSaveInt(string theKey, int defValue)
	{
		if (PlayerPrefs.HasKey(theKey)) return PlayerPrefs.GetInt(theKey);
		return defValue;
	}

	public static void updateSaveInt(string theKey, int theVal)
	{
		PlayerPrefs.SetInt(theKey, theVal);
		PlayerPrefs.Save();
	}

	public static string GetSaveString(string theKey, string defValue)
	{
		if (PlayerPrefs.HasKey(theKey)) return PlayerPrefs.GetString(theKey);
		return defValue;
	}

	public static void UpdateSaveString(string theKey, string theVal)
	{
		PlayerPrefs.SetString(theKey, theVal);
		PlayerPrefs.Save();
	}

	public void GoToAScene(string scName)
	{
		SceneManager.LoadScene(scName);
	}

	/// <summary>
	/// Fills the array with its own indexes, e.g. length 4 gives 0,1,2,3.
	/// </summary>
	public static int[] creatAnSimpleIntArray(int theLength)
	{
		int[] tempAr = new int[theLength];
		for (int x = 0; x < theLength; x ++) { tempAr[x] = x; }
		return tempAr;
	}

	/// <summary>
	/// Fisher–Yates shuffle done in place; the returned array is the same one that was passed in.
	/// </summary>
	public static int[] shuffleInt(int[] oriArray)
	{
		for (int i = oriArray.Length - 1; i > 0; i--) {
			//Pick a random index, from 0 to i
			int rand = Random.Range (0, i + 1);
			//Swap elements of i and rand
			int temp = oriArray [i];
			oriArray [i] = oriArray [rand];
			oriArray [rand] = temp;
		}
		return oriArray;
	}
}
