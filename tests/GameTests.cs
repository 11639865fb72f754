/*
 * Runs each part of the game end to end. Every test builds the Home scene against a MediaServer
 * over a media folder, taps through MainControl, PlayControl and APBItem, and calls Engine.Run so
 * that downloads and coroutines finish before it asserts. Saved values go to a fresh temporary
 * folder for each test. The constructor resets the static state that all scenes share, which is
 * why the assembly turns off parallel runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job of the game through the Home scene that the start builds, on the stand-in server.
public class GameTests : IDisposable
{
	/// <summary>
	/// Four levels up from the build output is the project root, so this finds its stubs/media
	/// folder.
	/// </summary>
	static readonly string media = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/media"));
	/// <summary>
	/// A new empty folder for each test, so saved progress and caches start blank.
	/// </summary>
	readonly string data = Directory.CreateTempSubdirectory().FullName;
	MediaServer server;
	HomeScene scene;

	/// <summary>
	/// xUnit builds one instance per test. Setting the data path drops the values already read, and
	/// the open alert and the last opened address are cleared so that an earlier test's state does
	/// not carry over.
	/// </summary>
	public GameTests()
	{
		Application.persistentDataPath = data;
		Application.openedURL = null;
		MobileNativeDialog.open = null;
	}

	public void Dispose()
	{
		// server is still null in tests that never call Start.
		server?.Stop();
		Directory.Delete(data, true);
	}

	void Start(string mediaFolder)
	{
		server = new MediaServer(mediaFolder);
		scene = HomeScene.Load(server.url);
	}

	void Tap(int game)
	{
		scene.main.ClickOnGame(game);
		// Run lets the Loading screen's coroutines and downloads finish, so the Play screen is
		// built when Tap returns.
		Engine.Run();
	}

	void Spell(string letters)
	{
		// Taps the first tile that shows each letter and runs frames only after the last one, once
		// the answer may be complete.
		foreach (char c in letters) scene.Tiles().First(t => t.myCha.text == c.ToString()).clickOnMe();
		Engine.Run();
	}

	void ClearSlots()
	{
		// Taps every slot; an empty slot ignores the tap, and a filled one gives its letter back
		// as a tile.
		foreach (APBItem slot in scene.Slots().SelectMany(l => l)) slot.clickOnMe();
	}

	/// <summary>
	/// The slots read in order as one string, with _ for each empty slot; for example, BTS with its
	/// middle slot empty reads B_S.
	/// </summary>
	string Slots { get { return string.Concat(scene.Slots().SelectMany(l => l).Select(s => s.myCha.text == string.Empty ? "_" : s.myCha.text)); } }
	string Sound { get { return scene.play.GetComponent<AudioSource>().clip.name; } }
	Texture2D Photo { get { return scene.build._ThePhoto.sprite.texture; } }

	[Fact]
	public void PassingKnowledgeLevelEightSavesTheProgressAndUnlocksTheOtherModes()
	{
		// Seven passed Knowledge levels are not enough; the eighth unlocks the other modes.
		for (int i = 0; i < 7; i++) MyUtils.CompleteALevel(0);
		Assert.False(MyUtils.AllGamesAreUnlock());
		MyUtils.CompleteALevel(0);
		// Setting the same folder again drops the cached values, so the reads that follow come
		// from the saved file.
		Application.persistentDataPath = data;
		Assert.Equal(8, MyUtils.GetTheProgress(0));
		Assert.Equal(0, MyUtils.GetTheProgress(1));
		Assert.True(MyUtils.AllGamesAreUnlock());
	}

	[Fact]
	public void KnowledgeLevelShowsTheQuestionWrappedSlotsAndShuffledTiles()
	{
		// Saved progress 8 opens level 9, which uses question and answer index 8, STRAY KIDS: 5
		// and 4 slots, and 9 tiles that are not in answer order.
		MyUtils.updateSaveInt(MyUtils._KeyProgress[0], 8);
		Start(media);
		scene.main.ClickOnGame(0);
		Assert.Equal("Loading", scene.ScreenShown());
		Engine.Run();
		Assert.Equal("Play", scene.ScreenShown());
		Assert.Equal("Level 9", scene.build._LvlInfo.text);
		Assert.Equal(KnowLIB._Questions[8], scene.build._QuestionKnowledge.text);
		Assert.Equal(new[] { 5, 4 }, scene.Slots().Select(l => l.Count));
		string tiles = string.Concat(scene.Tiles().Select(t => t.myCha.text));
		Assert.NotEqual("STRAYKIDS", tiles);
		Assert.Equal("ADIKRSSTY", string.Concat(tiles.OrderBy(c => c)));
		// Every order can come up, those that leave a tile in its place among them.
		Assert.Equal(6, Enumerable.Range(0, 200).Select(i => string.Join(",", MyUtils.shuffleInt(new[] { 0, 1, 2 }))).Distinct().Count());
	}

	[Fact]
	public void SpellingFillsTheFirstEmptySlotAndChecksTheFullAnswer()
	{
		Start(media);
		Tap(0);
		// TS fills the first two slots. Tapping slot 0 empties it and gives the T back, which
		// leaves _S_ and 2 tiles. Then BT fills slot 0 with B and slot 2 with T, giving the wrong
		// answer BST.
		Spell("TS");
		scene.Slots()[0][0].clickOnMe();
		Assert.Equal("_S_", Slots);
		Assert.Equal(2, scene.Tiles().Count);
		Spell("BT");
		Assert.Equal("wrong", Sound);
		Assert.Equal("Play", scene.ScreenShown());
		ClearSlots();
		// The right answer shows the Correct screen, saves progress 1 and shows one ad.
		Spell("BTS");
		Assert.Equal("right", Sound);
		Assert.Equal("Correct", scene.ScreenShown());
		Assert.Equal("CORRECT", scene.play._CPLInfo.text);
		Assert.Equal(1, MyUtils.GetTheProgress(0));
		Assert.Equal(1, scene.ads.adsShown);
	}

	[Fact]
	public void HintPutsATileInItsSlotEvenARepeatedLetterAndRestartsAFullWrongAnswer()
	{
		Start(media);
		Tap(0);
		// A hint puts one right letter in its own slot.
		scene.play.MakeAHint();
		Assert.Matches("^(B__|_T_|__S)$", Slots);
		ClearSlots();
		// TSB fills every slot with a wrong answer, so the hint starts over: one hinted letter and
		// 2 tiles left.
		Spell("TSB");
		scene.play.MakeAHint();
		Assert.Matches("^(B__|_T_|__S)$", Slots);
		Assert.Equal(2, scene.Tiles().Count);
		// Progress 4 makes the next level index 4, BIG BANG, whose G comes twice. Its 7 hints fill
		// all 7 slots and win the level.
		MyUtils.updateSaveInt(MyUtils._KeyProgress[0], 4);
		scene.play.clickNextLevel();
		Engine.Run();
		for (int i = 0; i < "BIGBANG".Length; i++) scene.play.MakeAHint();
		Engine.Run();
		Assert.Equal("Correct", scene.ScreenShown());
	}

	[Fact]
	public void PhotoIsDownloadedCachedAndReadBackWithTheServerStopped()
	{
		// A saved unlock value of 100 opens every mode without playing Knowledge.
		MyUtils.updateSaveInt(MyUtils._KeyUnlockGames, 100);
		Start(media);
		Tap(1);
		// The width 560 comes from the downloaded JPEG's header.
		Assert.Equal(560, Photo.width);
		Assert.True(File.Exists(Path.Combine(data, "SavedCache", "TempFileBand.jpg")));
		Assert.Equal("CurrentBand0", MyUtils.GetSaveString("KeyCacheBand", string.Empty));
		// With the server stopped, the reloaded scene still reaches Play from the cached band0
		// picture.
		server.Stop();
		scene = HomeScene.Load(server.url);
		Tap(1);
		Assert.Equal("Play", scene.ScreenShown());
		Assert.Equal(315, Photo.height);
		// After band level 0 is passed, the next level's picture is downloaded: 640 wide, then the
		// MV picture, 600 wide.
		MyUtils.CompleteALevel(1);
		Start(media);
		Tap(1);
		Assert.Equal(640, Photo.width);
		scene = HomeScene.Load(server.url);
		Tap(2);
		Assert.Equal(600, Photo.width);
	}

	[Fact]
	public void SongPlaysWhenTheLevelStartsAndOnTheSongButtonAndTheWinShowsTheWholeAnswer()
	{
		MyUtils.updateSaveInt(MyUtils._KeyUnlockGames, 100);
		Start(media);
		Tap(3);
		AudioSource song = scene.build.GetComponent<AudioSource>();
		Assert.Equal("song0.mp3", song.clip.name);
		Assert.True(song.isPlaying);
		// Setting the clip stops it, so only ClickPlaySong can make it play again.
		song.clip = song.clip;
		scene.play.ClickPlaySong();
		Assert.True(song.isPlaying);
		// Only the title is spelled, and the win shows the whole Title - Artist line.
		Spell("LOVESCENARIO");
		Assert.Equal(SongLIB._Answers[0], scene.play._CPLInfo.text);
	}

	[Fact]
	public void FailedDownloadAlertsThenTryAgainLoadsAndQuitAsksForHome()
	{
		MyUtils.updateSaveInt(MyUtils._KeyUnlockGames, 100);
		Start(media);
		// Pointing the media address at a missing folder makes the download fail, so the scene
		// stays on Loading with an alert.
		MyUtils._MediaLink = server.url + "missing/";
		Tap(1);
		Assert.Equal("Loading", scene.ScreenShown());
		// The address is restored before yes, so the retry succeeds.
		MyUtils._MediaLink = server.url;
		MobileNativeDialog.open.Press(MNDialogResult.PRESSED_POSITIVE);
		Engine.Run();
		Assert.Equal(560, Photo.width);
		scene = HomeScene.Load(server.url);
		MyUtils._MediaLink = server.url + "missing/";
		Tap(2);
		// No on the alert asks for the Home scene.
		MobileNativeDialog.open.Press(MNDialogResult.PRESSED_NEGATIVE);
		Assert.Equal("Home", SceneManager.sceneAsked);
	}

	[Fact]
	public void NextLevelBuildsTheFollowingLevelAndTheLastLevelStaysTheLast()
	{
		Start(media);
		Tap(0);
		Spell("BTS");
		scene.play.clickNextLevel();
		Engine.Run();
		Assert.Equal(KnowLIB._Questions[1], scene.build._QuestionKnowledge.text);
		// Progress 9 makes the next level the last, RED VELVET. After it is passed, the next level
		// is still level 10 with its 9 tiles.
		MyUtils.updateSaveInt(MyUtils._KeyProgress[0], 9);
		scene.play.clickNextLevel();
		Engine.Run();
		Spell("REDVELVET");
		scene.play.clickNextLevel();
		Engine.Run();
		Assert.Equal("Level 10", scene.build._LvlInfo.text);
		Assert.Equal(9, scene.Tiles().Count);
	}

	[Fact]
	public void OtherModesStayLockedUntilKnowledgeLevelEightIsPassed()
	{
		// With progress 7, each of modes 1 to 3 stays on Home and explains the lock.
		MyUtils.updateSaveInt(MyUtils._KeyProgress[0], 7);
		Start(media);
		foreach (int game in new[] { 1, 2, 3 })
		{
			Tap(game);
			Assert.Equal("Home", scene.ScreenShown());
			Assert.Contains("level 8 of Knowledge", scene.main._LockInfo.text);
		}
		Tap(0);
		// Passing level 8, GIRLS GENERATION, unlocks Song in the next scene.
		Spell("GIRLSGENERATION");
		scene = HomeScene.Load(server.url);
		Tap(3);
		Assert.Equal("Play", scene.ScreenShown());
	}

	[Fact]
	public void AskOpensTheHelpPage()
	{
		Start(media);
		Tap(0);
		scene.play.ClickAsk();
		Assert.Contains("help", Application.openedURL);
	}

	[Fact]
	public void PromotionIsLoadedCachedInAdsKeptInsideAdsAndSkippedWithoutConnection()
	{
		// The server runs over its own folder with two ads; the second ad's name is ../x.
		string folder = Directory.CreateDirectory(Path.Combine(data, "server")).FullName;
		File.Copy(Path.Combine(media, "ad1.jpg"), Path.Combine(folder, "ad1.jpg"));
		File.WriteAllText(Path.Combine(folder, "ads.json"), "[{\"ImageName\":\"ad1\",\"ImageLink\":\"ad1.jpg\",\"Android\":\"a\",\"iOS\":\"i\"},"
			+ "{\"ImageName\":\"../x\",\"ImageLink\":\"ad1.jpg\",\"Android\":\"a\",\"iOS\":\"i\"}]");
		Start(folder);
		// Names are kept as the list gives them, and the second ad's picture still loads, 480
		// wide.
		Assert.Equal(new[] { "ad1", "../x" }, scene.promo._IMGName);
		Assert.Equal(480, scene.promo._Photos[1].texture.width);
		Assert.True(File.Exists(Path.Combine(data, "Ads", "ad1.jpg")));
		// The ../ name writes nothing outside the Ads folder: no x.jpg appears in the data folder.
		Assert.False(File.Exists(Path.Combine(data, "x.jpg")));
		// With the server's picture deleted, the reload reads the cached picture, 160 high.
		File.Delete(Path.Combine(folder, "ad1.jpg"));
		scene = HomeScene.Load(server.url);
		Assert.Equal(160, scene.promo._Photos[0].texture.height);
		// Without a server the connection check fails, so nothing is loaded.
		server.Stop();
		scene = HomeScene.Load(server.url);
		Assert.False(scene.promo.imInited);
		Assert.Null(scene.promo._Photos);
	}

	[Fact]
	public void SavedValuesComeBackWithTheDefaultForAMissingKeyAndGoToASceneAsksForIt()
	{
		// A missing key gives the default passed in.
		Assert.Equal(5, MyUtils.getSaveInt("lives", 5));
		Assert.Equal("none", MyUtils.GetSaveString("name", "none"));
		MyUtils.updateSaveInt("lives", 2);
		MyUtils.UpdateSaveString("name", "ARMY");
		// Setting the folder again makes the reads come from the saved file.
		Application.persistentDataPath = data;
		Assert.Equal(2, MyUtils.getSaveInt("lives", 5));
		Assert.Equal("ARMY", MyUtils.GetSaveString("name", "none"));
		// GoToAScene only records the scene asked for; loading it is left to the host.
		new MyUtils().GoToAScene("Home");
		Assert.Equal("Home", SceneManager.sceneAsked);
	}
}
