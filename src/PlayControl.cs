/*
 * Runs a level's play: CallToPlay shows the loading view and asks PlayBuild to build, and
 * PlayBuild calls back WhenBuildComplete, which stores the slot and tile arrays and switches to
 * the Play view. A tapped tile's letter goes into the first empty slot, and a tapped slot's letter
 * goes back to the first hidden tile; chaCount tracks filled slots. When it reaches the name
 * length the slots are compared with the name, and a match saves progress, shows Correct and
 * requests an ad. The playing flag blocks taps while a placement is checked and after a win.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayControl : MonoBehaviour 
{
	public MainControl mControl;
	public PlayBuild bControl;

	public AdsNetwork _AMA;

	#region Game play
	private int playingGameID; // 0 Knowledge, 1 Band, 2 MV, 3 Song
	/// <summary>
	/// Number of filled name slots.
	/// </summary>
	private int chaCount;
	private bool playing; 
	private GameObject[] theChas;
	private GameObject[] theLetters;
	private string _FullName;
	private string _NameNoSpace;
	public Text _CPLInfo;

	public AudioClip[] sounds;
	private AudioSource sPlayer;
	#endregion

	void Start()
	{
		sPlayer = GetComponent<AudioSource>();
	}

	public void CallToPlay(int gt)
	{
		mControl.scrView.Transition("Loading");

		playingGameID = gt;
		bControl.CallToBuild(gt);
	}

	public void WhenBuildComplete(GameObject[] chas, GameObject[] letters, string wName, string fName)
	{
		theChas = chas;
		theLetters = letters;
		_NameNoSpace = wName;
		_FullName = fName;

		playing = true;
		chaCount = 0;
		mControl.WhenPreloadComplete();
		mControl.scrView.Transition("Play");

		if (playingGameID == 3) bControl.gameObject.GetComponent<AudioSource>().Play();
	}

	public void ClickOnNameItem(string txt)
	{
		// Nothing happens with no filled slots, so the count cannot go below zero.
		if (playing && (chaCount > 0))
		{
			chaCount--;
			
			for (int i = 0; i < theLetters.Length; i++)
			{
				if (theLetters[i].activeSelf == false)
				{
					theLetters[i].GetComponent<APBItem>().changeText(txt);
					theLetters[i].SetActive(true);
					sPlayer.clip = sounds[0];
					sPlayer.Play();
					break;
				}
			}
		}
	}

	public void ClickOnLetterItem(string txt)
	{
		if (playing)
		{
			// Taps stay blocked while this one is handled; the flag is set again unless the name
			// is complete and correct.
			playing = false;
			for (int i = 0; i < theChas.Length; i++)
			{
				if (theChas[i].GetComponent<APBItem>().myCha.text == string.Empty)
				{
					theChas[i].GetComponent<APBItem>().changeText(txt);
					sPlayer.clip = sounds[0];
					sPlayer.Play();
					break;
				}
			}

			chaCount++;
			if (chaCount >= _NameNoSpace.Length)
			{
				checkTheName();
			}
			else playing = true;
		}
	}

	private void checkTheName()
	{
		string theInput = string.Empty;
		for (int i = 0; i < theChas.Length; i++)
		{
			theInput += theChas[i].GetComponent<APBItem>().myCha.text;
		}

		// Slot text is joined in slot order, which matches _NameNoSpace's letter order; both are
		// uppercase.
		if (theInput == _NameNoSpace)
		{
			sPlayer.clip = sounds[1];
			sPlayer.Play();
			StartCoroutine(youWin());
		}
		else
		{
			sPlayer.clip = sounds[2];
			sPlayer.Play();
			playing = true;
		}
	}

	public void ClickAsk()
	{
		Application.OpenURL("https://social.example/quiz-game-page/photos/help-post/");
	}

	/// <summary>
	/// Reveals a random visible tile in its correct slot; when no tile is visible, it first calls
	/// clickOnMe on every slot and then picks any tile.
	/// </summary>
	public void MakeAHint()
	{
		List<int> avaLetters = new List<int>();
		for (int i = 0; i < theLetters.Length; i++)
		{
			if (theLetters[i].activeSelf) avaLetters.Add(i);
		}

		if (avaLetters.Count > 0)
		{
			int ht = avaLetters[UnityEngine.Random.Range(0, avaLetters.Count)];
			PutALetterToCorrectPosition(ht);
		}
		else
		{
			// Remove all letters from chas
			for (int i = 0; i < _NameNoSpace.Length; i++)
			{
				theChas[i].GetComponent<APBItem>().clickOnMe();
			}
			// Add a correct letter
			int ht = UnityEngine.Random.Range(0, theLetters.Length);
			PutALetterToCorrectPosition(ht);
		}
	}

	private void PutALetterToCorrectPosition(int ltID)
	{
		string cha = theLetters[ltID].GetComponent<APBItem>().myCha.text;

		//Check the position in Name
		for (int i = 0; i < _NameNoSpace.Length; i++)
		{
			// Places the hint in the first slot with that letter that doesn't hold it yet, clearing
			// it if filled; a repeated letter goes on to its next slot.
			if (_NameNoSpace.Substring(i,1) == cha && theChas[i].GetComponent<APBItem>().myCha.text != cha)
			{
				if (theChas[i].GetComponent<APBItem>().myCha.text.Length > 0)
				{
					theChas[i].GetComponent<APBItem>().clickOnMe();
				}

				theChas[i].GetComponent<APBItem>().myCha.text = cha;
				theLetters[ltID].GetComponent<APBItem>().myCha.text = string.Empty;
				theLetters[ltID].SetActive(false);
				// A hint counts as a filled slot, just as a tap does.
				chaCount++;
				break;
			}
		}
		
		if (chaCount >= _NameNoSpace.Length)
		{
			checkTheName();
		}
	}

	private IEnumerator youWin()
	{
		// Progress is saved before the 0.4 second pause, so the next CallToPlay already reads the
		// new level.
		MyUtils.CompleteALevel(playingGameID);

		yield return new WaitForSeconds(0.4f);

		_CPLInfo.text = "CORRECT";
		// Games 2 and 3 show the whole answer text, including the part after '-'.
		if (playingGameID > 1) _CPLInfo.text = _FullName;

		mControl.scrView.Transition("Correct");

		_AMA.callShowAd();
	}

	public void clickNextLevel()
	{
		// Rebuilds from saved progress; on the last level progress does not advance, so the same
		// level is built again.
		CallToPlay(playingGameID);
	}

	public void ClickPlaySong()
	{
		bControl.gameObject.GetComponent<AudioSource>().Play();
	}

}
