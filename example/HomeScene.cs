// The Home scene, built in code as the engine would load it from the scene file: its objects,
// components and the public fields that the scene sets.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HomeScene
{
	public readonly ScreenView screens;
	public readonly MainControl main;
	public readonly PlayControl play;
	public readonly PlayBuild build;
	public readonly AdsNetwork ads;
	public readonly MyPromotion promo;

	// Loads the scene afresh, with the game's addresses on the server at serverUrl, then starts
	// its behaviours and runs frames, as the engine does.
	public static HomeScene Load(string serverUrl)
	{
		Engine.Clear();
		SceneManager.sceneAsked = null;
		HomeScene scene = new HomeScene(serverUrl);
		Engine.Run();
		return scene;
	}

	HomeScene(string serverUrl)
	{
		MyUtils._MediaLink = serverUrl;
		GameObject canvas = new GameObject("Canvas");
		CanvasScaler scaler = canvas.AddComponent<CanvasScaler>();
		scaler.referenceResolution = new Vector2(720, 1280);
		screens = canvas.AddComponent<ScreenView>();
		screens.screens = new[] { "Home", "Loading", "Play", "Correct" }.Select(n => Child(canvas, n)).ToArray();
		GameObject playScreen = screens.screens[2];

		main = canvas.AddComponent<MainControl>();
		main.scrView = screens;
		main._LockInfo = Child(screens.screens[0], "LockInfo").AddComponent<Text>();
		main._LoadingScreen = screens.screens[1];

		play = Child(canvas, "PlayControl").AddComponent<PlayControl>();
		play.gameObject.AddComponent<AudioSource>();
		play.sounds = new[] { "tap", "right", "wrong" }.Select(n => new AudioClip { name = n }).ToArray();
		play._CPLInfo = Child(screens.screens[3], "Result").AddComponent<Text>();
		play.mControl = main;
		main.plControl = play;

		build = Child(canvas, "PlayBuild").AddComponent<PlayBuild>();
		build.gameObject.AddComponent<AudioSource>();
		play.bControl = build;
		build.plControl = play;
		build.prfName = Item("prfName", false);
		build.prfLetter = Item("prfLetter", true);
		build.prfLine = new GameObject("prfLine");
		build._EDTGrouping = Child(playScreen, "Pool");
		build._LvlInfo = Child(playScreen, "LevelInfo").AddComponent<Text>();
		GameObject scroller = Child(playScreen, "Scroller", 720);
		build._RScroller = scroller.GetComponent<RectTransform>();
		build._CTNQuestion = Child(scroller, "Question", 684, 240);
		build._QuestionKnowledge = Child(build._CTNQuestion, "QuestionText").AddComponent<Text>();
		build._CTNPhoto = Child(scroller, "Photo");
		build._ThePhoto = Child(build._CTNPhoto, "ThePhoto").AddComponent<Image>();
		build._CTNSong = Child(scroller, "Song", 684, 120);
		build._RName = Child(scroller, "Name", 720).GetComponent<RectTransform>();
		build._RLetter = Child(scroller, "Letter", 720).GetComponent<RectTransform>();
		build.cvScaler = scaler;

		play._AMA = ads = Child(canvas, "Ads").AddComponent<AdsNetwork>();
		promo = Child(canvas, "Promotion").AddComponent<MyPromotion>();
		promo.connectionCheckUrl = serverUrl;
		promo.webServiceUrl = serverUrl + "exec?action=GetMyAd&self=";
	}

	static GameObject Child(GameObject parent, string name, float width = 0, float height = 0)
	{
		GameObject child = new GameObject(name);
		child.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	// A prefab: a name slot or a letter tile, its Text on a child.
	static GameObject Item(string name, bool isLetter)
	{
		GameObject item = new GameObject(name);
		APBItem apb = item.AddComponent<APBItem>();
		apb.isLetter = isLetter;
		apb.myCha = Child(item, "Text").AddComponent<Text>();
		return item;
	}

	public string ScreenShown()
	{
		return screens.screens.First(s => s.activeSelf).name;
	}

	// The name slots that the Play screen shows, line by line.
	public List<List<APBItem>> Slots()
	{
		return Shown(build._RName);
	}

	// The letter tiles that the Play screen shows.
	public List<APBItem> Tiles()
	{
		return Shown(build._RLetter).SelectMany(l => l).ToList();
	}

	static List<List<APBItem>> Shown(Transform area)
	{
		return area.Cast<Transform>().Where(l => l.gameObject.activeSelf)
			.Select(l => l.Cast<Transform>().Where(i => i.gameObject.activeSelf).Select(i => i.GetComponent<APBItem>()).ToList()).ToList();
	}
}
