/*
 * Builds one level's play screen: it takes the answer for the current game and level, lays out
 * empty name slots in word-wrapped lines and a shuffled set of letter tiles drawn from reusable
 * object pools, then loads the level's photo or song from a one-file-per-game cache or from the
 * network. CallToBuild sets the fields the later steps read, SetUpName must run before SetUpLetter
 * because the letter area is placed below the name area, and LoadTheQuestion runs last. Every
 * successful path ends in plControl.WhenBuildComplete; a failed download shows a native dialog
 * that retries or returns to Home.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayBuild : MonoBehaviour
{
	public PlayControl plControl;

	private int playingGameID; // 0 Knowledge | 1 Band | 2 MV | 3 Song
	private int theLevel;
	private string _FullName;
	private string _NameNoSpace;
	private string _NameWithSpace;

	/// <summary>
	/// Holds one cached media file per game, reused only while it belongs to the requested level.
	/// </summary>
	private string _CacheSaveFolder;

	public GameObject prfName, prfLetter, prfLine, _EDTGrouping;
	private GameObject[] _ItemNames, _ItemLetters;
	private GameObject[] _PoolOfName, _PoolOfLetter, _PoolOfLine;
	public RectTransform _RScroller, _RName, _RLetter;
	/// <summary>
	/// Characters allowed per wrapped name line; _MaxLetterInLine is the number of tiles per row.
	/// </summary>
	private const int _MaxNameInLine = 8;
	private const int _MaxLetterInLine = 7;
	private const float _SizeForName = 30f;
	private const float _SizeForLetter = 36f;

	public Text _LvlInfo;

	public GameObject _CTNQuestion, _CTNPhoto, _CTNSong;
	/// <summary>
	/// Height of the active container scaled by 1.1; the name and letter areas are offset down by
	/// it.
	/// </summary>
	private float _HeiOfQuestion;
	public Image _ThePhoto;
	public Text _QuestionKnowledge;

	private float	scrWid;
	public CanvasScaler cvScaler;

	void Start()
	{
		CalculateSizes();

		_CacheSaveFolder = Application.persistentDataPath + "/SavedCache/";
		if (!System.IO.Directory.Exists(_CacheSaveFolder)) System.IO.Directory.CreateDirectory(_CacheSaveFolder);
	}

	public void CallToBuild(int plg)
	{
		playingGameID = plg;
		// The saved progress index is used directly as the answer index.
		theLevel = MyUtils.GetTheProgress(playingGameID);

		_LvlInfo.text = "Level " + (theLevel + 1).ToString();

		CallAllContainerHide();
		GameObject _TheContainer = null;
		if (playingGameID == 0)
		{
			_TheContainer = _CTNQuestion;
			_FullName = KnowLIB._Answers[theLevel];
			_NameWithSpace = _FullName;
		}
		else if (playingGameID == 1)
		{
			_TheContainer = _CTNPhoto;
			_FullName = BandLIB._Answers[theLevel];
		}
		else if (playingGameID == 2)
		{
			_TheContainer = _CTNPhoto;
			_FullName = MVLib._Answers[theLevel];
		}
		else if (playingGameID == 3)
		{
			_TheContainer = _CTNSong;
			_FullName = SongLIB.GetTheAnswer(theLevel);
		}
		// Only the text before the first '-' is guessed, with one trailing space removed; e.g. "AB
		// CD - EF" gives "AB CD" and _NameNoSpace "ABCD".
		_NameWithSpace = _FullName.Split('-')[0];
		if (_NameWithSpace.Substring(_NameWithSpace.Length - 1, 1) == " ") _NameWithSpace = _NameWithSpace.Substring(0, _NameWithSpace.Length - 1);
		_NameNoSpace = RemoveTheSpace(_NameWithSpace);

		_TheContainer.SetActive(true);
		_HeiOfQuestion = _TheContainer.GetComponent<RectTransform>().sizeDelta.y * 1.1f;

		// Fifteen line objects are shared by name lines and letter rows; preparing the pool
		// deactivates them all, freeing the previous level's lines.
		_PoolOfLine = PrepareAPool(_PoolOfLine, 15, prfLine);
		SetUpName();
		SetUpLetter();

		// The scroller is sized to hold the question, the name area and the letter area stacked in
		// that order.
		float newHei = (_HeiOfQuestion) + (_RName.sizeDelta.y) + (_RLetter.sizeDelta.y);
		_RScroller.sizeDelta = new Vector2(_RScroller.sizeDelta.x, newHei);
		_RScroller.anchoredPosition = new Vector2(0f, 0f);

		StartCoroutine(LoadTheQuestion());

	}

	private IEnumerator LoadTheQuestion()
	{
		if (playingGameID == 0)
		{
			_QuestionKnowledge.text = KnowLIB._Questions[theLevel];
			yield return new WaitForEndOfFrame();
			plControl.WhenBuildComplete(_ItemNames, _ItemLetters, _NameNoSpace, _FullName);
		}
		else
		{
			string linkToLoad = string.Empty;
			string _TheCacheKey = string.Empty;
			string _TheTempName = string.Empty;
			string _CRSave = "Current";
			if (playingGameID == 1)
			{
				linkToLoad = BandLIB.GetTheIMGLink(theLevel);
				_TheCacheKey = "KeyCacheBand";
				_TheTempName = "TempFileBand";
				// The marker names the game and level, e.g. "CurrentBand4"; it is saved under the
				// game's cache key only after a download succeeds.
				_CRSave = "CurrentBand" + theLevel;
			}
			else if (playingGameID == 2)
			{
				linkToLoad = MVLib.GetTheMVLink(theLevel);
				_TheCacheKey = "KeyCacheMV";
				_TheTempName = "TempFileMV";
				_CRSave = "CurrentMV" + theLevel;
			}
			else if (playingGameID == 3)
			{
				linkToLoad = SongLIB.GetTheSongLink(theLevel);
				_TheCacheKey = "KeyCacheSong";
				_TheTempName = "TempFileSong";
				_CRSave = "CurrentSong" + theLevel;
			}

			string theFilePath = _CacheSaveFolder + _TheTempName + ".jpg";
			// Songs are cached as .mp3 and images as .jpg, under a fixed name per game that each
			// new download overwrites.
			if (playingGameID == 3) theFilePath = _CacheSaveFolder + _TheTempName + ".mp3";

			string _LastSaved = string.Empty;
			if (PlayerPrefs.HasKey(_TheCacheKey)) _LastSaved = PlayerPrefs.GetString(_TheCacheKey);
			// A cache hit needs both a matching marker and the file still on disk; anything else
			// downloads again.
			if (_CRSave == _LastSaved)
			{
				if (System.IO.File.Exists(theFilePath))
				{
					// The cached file is read back through WWW with a file URL, so a cache hit and
					// a download yield the same texture or clip handling.
					WWW _SConnection = new WWW("file:///" + theFilePath);
					yield return _SConnection;

					if ((playingGameID == 1) || (playingGameID == 2))
					{
						Texture2D tex = _SConnection.texture;
						Rect rect = new Rect(0, 0, tex.width, tex.height);
						_ThePhoto.sprite = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f));
					}
					else if (playingGameID == 3)
					{
						gameObject.GetComponent<AudioSource>().clip = _SConnection.GetAudioClip(false,false);
					}

					yield return new WaitForEndOfFrame();
					plControl.WhenBuildComplete(_ItemNames, _ItemLetters, _NameNoSpace, _FullName);
				}
				else
				{
					StartCoroutine(CRTDownload(linkToLoad, theFilePath, _CRSave, _TheCacheKey));
				}
			}
			else
			{
				StartCoroutine(CRTDownload(linkToLoad, theFilePath, _CRSave ,_TheCacheKey));
			}
		}
	}

	private IEnumerator CRTDownload(string iLink, string thePathOfFile, string _SaveWhenSucces, string _CacheKey)
	{
		// The old file is removed first, and the marker is rewritten only after new bytes are
		// saved, so an interrupted download leaves a marker with no file, which counts as a miss
		// next time.
		if (System.IO.File.Exists(thePathOfFile)) System.IO.File.Delete(thePathOfFile);

		WWW _Connection = new WWW(iLink);
		yield return _Connection;

		if (_Connection.error != null)
		{
			// The dialog's result goes to WhenDownloadFail, which decides between retrying and
			// leaving.
			MobileNativeDialog _Alert = new MobileNativeDialog("Connection error", "Fail to load the question. " +
				"Make sure you have internet connection and try again", "Try again", "Quit");
			_Alert.OnComplete += WhenDownloadFail;
		}
		else
		{
			if (_Connection.bytes != null)
			{
				System.IO.File.WriteAllBytes(thePathOfFile, _Connection.bytes);
				PlayerPrefs.SetString(_CacheKey, _SaveWhenSucces);

				yield return new WaitForEndOfFrame();

				if ((playingGameID == 1) || (playingGameID == 2))
				{
					Texture2D tex = _Connection.texture;
					Rect rect = new Rect(0, 0, tex.width, tex.height);
					_ThePhoto.sprite = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f));
				}
				else if (playingGameID == 3)
				{
					gameObject.GetComponent<AudioSource>().clip = _Connection.GetAudioClip(false, false);
				}

				yield return new WaitForEndOfFrame();
				plControl.WhenBuildComplete(_ItemNames, _ItemLetters, _NameNoSpace, _FullName);
			}
		}

	}

	/// <summary>
	/// Try again reruns LoadTheQuestion, which checks the cache again; Quit loads the Home scene;
	/// other results do nothing.
	/// </summary>
	private void WhenDownloadFail(MNDialogResult result)
	{
		switch (result)
		{
			
			case MNDialogResult.PRESSED_POSITIVE:
				StartCoroutine(LoadTheQuestion());
				break;
			case MNDialogResult.PRESSED_NEGATIVE:
				SceneManager.LoadScene("Home");
				break;
		}
	}

	/// <summary>
	/// Creates one slot per non-space letter; within a wrapped line, slots sit 33 units apart with
	/// an extra 33 gap after each word, so "AB CD" places slots at 0, 33, 99 and 132.
	/// </summary>
	private void SetUpName()
	{
		_PoolOfName = PrepareAPool(_PoolOfName, _NameNoSpace.Length, prfName);

		_ItemNames = new GameObject[_NameNoSpace.Length];
		int itemCount = 0;

		string[] _TheNameLines = ResolveTextSize(_NameWithSpace, _MaxNameInLine).Split('\n');

		_RName.anchoredPosition = new Vector2(0f, 0f - _HeiOfQuestion);
		// One extra row is added as margin, e.g. 2 lines give a height of 90.
		float hei = (_TheNameLines.Length + 1) * _SizeForName;
		_RName.sizeDelta = new Vector2(_RName.sizeDelta.x, hei);
		for (int i = 0; i < _TheNameLines.Length; i++)
		{
			GameObject tempLine = AnAvailablePoolItem(_PoolOfLine);
			tempLine.transform.SetParent(_RName.gameObject.transform, false);
			float lineWid = _TheNameLines[i].Length * _SizeForName * 1.1f;
			RectTransform lrt = tempLine.GetComponent<RectTransform>();
			lrt.sizeDelta = new Vector2(lineWid, 33);

			// Rows are 33 units apart (30 × 1.1), measured from the area's top edge.
			lrt.anchoredPosition = new Vector2(0f, 0f - ((i + 0.5f) * _SizeForName * 1.1f));

			float cPos = 0f;
			string[] tempWords = _TheNameLines[i].Split(' ');
			for (int j = 0; j < tempWords.Length; j++)
			{
				for (int k = 0; k < tempWords[j].Length; k++)
				{
					GameObject tempCre = AnAvailablePoolItem(_PoolOfName);
					tempCre.transform.SetParent(tempLine.transform, false);
					tempCre.name = tempWords[j].Substring(k, 1);
					// Slots start empty; PlayControl finds free slots by their empty text.
					tempCre.GetComponent<APBItem>().myCha.text = string.Empty;
					tempCre.GetComponent<APBItem>().plControl = plControl;
					tempCre.GetComponent<RectTransform>().sizeDelta = new Vector2(_SizeForName, _SizeForName);
					tempCre.GetComponent<RectTransform>().anchoredPosition = new Vector2(cPos, 0f);
					cPos += 33f;
					if (k >= tempWords[j].Length - 1) cPos += 33f;

					// Spaces only separate words, so slot i matches letter i of _NameNoSpace,
					// which checkTheName and the hints rely on.
					_ItemNames[itemCount] = tempCre;
					itemCount++;
				}
			}
		}
	}

	private void SetUpLetter()
	{ 
		_PoolOfLetter = PrepareAPool(_PoolOfLetter, _NameNoSpace.Length, prfLetter);

		_ItemLetters = new GameObject[_NameNoSpace.Length];
		int itemCount = 0;

		// One row per full group of seven plus one; e.g. 9 letters give 2 rows, 7 tiles then 9 % 7
		// = 2.
		int allLines =  _ItemLetters.Length / _MaxLetterInLine + 1;
		float poss = 0f - (_HeiOfQuestion) - (_RName.sizeDelta.y);
		_RLetter.anchoredPosition = new Vector2(0f, poss);
		float hei = (allLines + 1) * _SizeForLetter;
		_RLetter.sizeDelta = new Vector2(_RLetter.sizeDelta.x, hei);

		#region Shuffle the string

		// Tiles receive the name's letters in shuffled order, so the tile set is always a
		// permutation of the answer.
		int[] defAr = MyUtils.creatAnSimpleIntArray(_ItemLetters.Length);
		defAr = MyUtils.shuffleInt(defAr);
		string[] charAr = new string[_ItemLetters.Length];
		for (int i = 0; i < charAr.Length; i++)
		{
			charAr[i] = _NameNoSpace.Substring(defAr[i], 1);
		}

		#endregion

		for (int i = 0; i < allLines; i++)
		{
			int allCharInLine = 0;
			if (allLines > (i + 1)) allCharInLine = _MaxLetterInLine;
			else if (allLines == 0) allCharInLine = _ItemLetters.Length;
			else allCharInLine = _ItemLetters.Length % _MaxLetterInLine;

			GameObject tempLine = AnAvailablePoolItem(_PoolOfLine);
			tempLine.transform.SetParent(_RLetter.gameObject.transform, false);
			float lineWid = allCharInLine * _SizeForLetter * 1.1f;
			RectTransform lrt = tempLine.GetComponent<RectTransform>();
			lrt.sizeDelta = new Vector2(lineWid, 33 * 1.2f);

			lrt.anchoredPosition = new Vector2(0f, 0f - ((i + 0.5f) * _SizeForLetter * 1.1f));

			float cPos = 0f;
			for (int j = 0; j < allCharInLine; j++)
			{
				GameObject tempCre = AnAvailablePoolItem(_PoolOfLetter);
				tempCre.transform.SetParent(tempLine.transform, false);
				tempCre.GetComponent<APBItem>().plControl = plControl;
				tempCre.GetComponent<RectTransform>().sizeDelta = new Vector2(_SizeForLetter, _SizeForLetter);
				tempCre.GetComponent<RectTransform>().anchoredPosition = new Vector2(cPos, 0f);
				// Tiles are spaced 39.6 units apart, wider than the 33 used for name slots.
				cPos += 33f * 1.2f;

				_ItemLetters[itemCount] = tempCre;

				tempCre.GetComponent<APBItem>().changeText(charAr[itemCount]);
				itemCount++;
			}
		}
	} 

	private string RemoveTheSpace(string ips)
	{
		// Uppercasing keeps the comparison in PlayControl on the same case as the displayed
		// letters.
		return ips.Replace(" ", string.Empty).ToUpper();
	}

	/// <summary>
	/// Converts screen width into canvas units using the reference height, then sizes the photo to
	/// 95% of that width at 560:315; e.g. a 720×1280 screen with reference height 1280 gives 684 ×
	/// 384.75.
	/// </summary>
	private void CalculateSizes()
	{
		float _Ratio = Screen.height / cvScaler.referenceResolution.y;
		scrWid = Screen.width / _Ratio;

		float orSIzeX = 560f;
		float orSIzeY = 315f;
		float newSIzeX = scrWid * 0.95f;
		float newSIzeY = newSIzeX * orSIzeY / orSIzeX;
		_ThePhoto.GetComponent<RectTransform>().sizeDelta = new Vector2(newSIzeX, newSIzeY);
		_CTNPhoto.GetComponent<RectTransform>().sizeDelta = new Vector2(newSIzeX, newSIzeY);
	}

	private void CallAllContainerHide()
	{ 
		_CTNQuestion.SetActive(false);
		_CTNPhoto.SetActive(false);
		_CTNSong.SetActive(false);
	}

	#region Pooling

	/// <summary>
	/// Grows the pool to at least the needed count while keeping existing objects, parenting new
	/// copies under _EDTGrouping; it never shrinks, and it deactivates every object because an
	/// inactive object counts as free.
	/// </summary>
	private GameObject[] PrepareAPool(GameObject[] thePool, int _NeedAmount, GameObject thePRF)
	{
		GameObject[] tempPool = thePool;
		bool needAdding = false;
		int original = 0;
		if (thePool == null)
		{
			needAdding = true;
		}
		else if (thePool.Length < _NeedAmount)
		{
			needAdding = true;
			original = thePool.Length;
		}
		if (needAdding)
		{
			tempPool = new GameObject[_NeedAmount];
			if (thePool != null)
			{
				for (int x = 0; x < original; x++) { tempPool[x] = thePool[x]; }
			}

			for (int i = original; i < _NeedAmount; i++)
			{
				tempPool[i] = Instantiate(thePRF);
				tempPool[i].transform.SetParent(_EDTGrouping.transform, false);
			}
		}

		foreach (GameObject gm in tempPool) gm.SetActive(false);

		return tempPool;
	}

	/// <summary>
	/// Returns the first inactive object after activating it, or null when every object is in use.
	/// </summary>
	private GameObject AnAvailablePoolItem(GameObject[] thePool)
	{
		GameObject thePooler = null;
		for (int i = 0; i < thePool.Length; i++)
		{
			if (thePool[i].activeSelf == false)
			{
				thePooler = thePool[i];
				thePooler.SetActive(true);
				break;
			}
		}
		return thePooler;
	}

	#endregion

	/// <summary>
	/// Greedy word wrap: each line is built with a leading space that counts toward the limit, and
	/// a word longer than the limit gets a line to itself. With limit 8, "AB CDEFGH IJ" yields
	/// "AB\nCDEFGH\nIJ".
	/// </summary>
	private string ResolveTextSize(string input, int lineLength)
	{

		//Split the text string into an array of words
		string[] words = input.Split(" "[0]);

		//String to complete the text
		string finalText = string.Empty;

		//String to save the last word and its whitespace
		string lastWordWhiteSpace = string.Empty;

		//Iterate throughout the words array
		foreach (string word in words)
		{
			//concatenate word and lastWordWhiteSpace
			string wordPlusWhiteSpace = lastWordWhiteSpace + " " + word;

			//if wordPlusWhiteSpace is longer than line length we add the current line to the final text 
			//and start a new line with the word
			if (wordPlusWhiteSpace.Length > lineLength)
			{
				finalText = finalText + lastWordWhiteSpace + "\n";
				lastWordWhiteSpace = word;
			}
			else
			{
				lastWordWhiteSpace = wordPlusWhiteSpace;
			}
		}
		//Add the last word and left the first character out (which contains a whitespace)
		finalText = finalText + lastWordWhiteSpace;
		// Only the first line keeps the leading space, so dropping one character removes it.
		return finalText.Substring(1, finalText.Length - 1);
	}
}
