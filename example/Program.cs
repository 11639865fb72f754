// The engine's part of the game's start, on a console: serves the media, loads the Home scene,
// passes on the player's taps, one a line, and prints the screen after each.
// dotnet run --project example [MEDIA_FOLDER [DATA_FOLDER]]
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// The second argument, DATA_FOLDER, is set before anything reads saved values, because setting it
// drops the values already read.
if (args.Length > 1) Application.persistentDataPath = args[1];
// The first argument, MEDIA_FOLDER, is served over HTTP; without it, stubs/media is taken relative
// to the working directory.
MediaServer server = new MediaServer(args.Length > 0 ? args[0] : "stubs/media");
// Load points MyUtils._MediaLink at this server and runs Start and the first frames before the
// first Print.
HomeScene scene = HomeScene.Load(server.url);
Print();
// Each line is one tap. Print runs after it as the loop's step, and the loop ends at the end of
// input or on quit.
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit"; Print())
{
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	// n is -1 when the second word is missing or not a number: letter 3 gives 3, letter x gives
	// -1. With -1, ElementAtOrDefault returns null and the tap does nothing.
	int n = words.Length > 1 && int.TryParse(words[1], out int k) ? k : -1;
	// The screen is read before the tap, so each command is accepted only on its own screen; one
	// given elsewhere falls through to the help line.
	string shown = scene.ScreenShown();
	switch (words.FirstOrDefault())
	{
		case "game" when shown == "Home" && n >= 0 && n < 4: scene.main.ClickOnGame(n); break;
		case "letter" when shown == "Play": scene.Tiles().ElementAtOrDefault(n)?.clickOnMe(); break;
		// Slots are numbered across all lines, in the order Print numbers them.
		case "slot" when shown == "Play": scene.Slots().SelectMany(l => l).ElementAtOrDefault(n)?.clickOnMe(); break;
		case "hint" when shown == "Play": scene.play.MakeAHint(); break;
		case "ask" when shown == "Play": scene.play.ClickAsk(); break;
		case "song" when shown == "Play": scene.play.ClickPlaySong(); break;
		case "next" when shown == "Correct": scene.play.clickNextLevel(); break;
		// yes and no answer an open alert on any screen and do nothing when none is open.
		case "yes": MobileNativeDialog.open?.Press(MNDialogResult.PRESSED_POSITIVE); break;
		case "no": MobileNativeDialog.open?.Press(MNDialogResult.PRESSED_NEGATIVE); break;
		case "promo":
			MyPromotion p = scene.promo;
			Console.WriteLine("Promotion: " + (p._Photos == null ? "nothing loaded" : p._Photos.Length + " apps"));
			for (int i = 0; p._Photos != null && i < p._Photos.Length; i++)
				Console.WriteLine("  " + p._IMGName[i] + ": picture " + (p._Photos[i] == null ? "missing" : p._Photos[i].texture.width + " x " + p._Photos[i].texture.height) + ", " + p._lAndroid[i] + ", " + p._lIOS[i]);
			break;
		default: Console.WriteLine("Taps, each on its screen: game N, letter I, slot I, hint, ask, song, next, yes, no, promo, quit"); break;
	}
	// Runs Start for new behaviours and then frames until no coroutine waits, so downloads finish
	// before the screen is printed.
	Engine.Run();
	// A scene the game asked for, such as Home after a refused retry, is built afresh; Load clears
	// sceneAsked.
	if (SceneManager.sceneAsked != null)
	{
		Console.WriteLine("Loading the scene " + SceneManager.sceneAsked);
		scene = HomeScene.Load(server.url);
	}
}
// The engine saves the player's values when the game quits.
PlayerPrefs.Save();
server.Stop();

void Print()
{
	string shown = scene.ScreenShown();
	Console.WriteLine("=== " + shown);
	if (shown == "Home") Console.WriteLine(scene.main._LockInfo.text);
	if (shown == "Play")
	{
		PlayBuild b = scene.build;
		Console.WriteLine(b._LvlInfo.text);
		if (b._CTNQuestion.activeSelf) Console.WriteLine(b._QuestionKnowledge.text);
		if (b._CTNPhoto.activeSelf) Console.WriteLine("Photo: " + b._ThePhoto.sprite.texture.width + " x " + b._ThePhoto.sprite.texture.height);
		AudioSource song = b.GetComponent<AudioSource>();
		if (b._CTNSong.activeSelf) Console.WriteLine("Song: " + song.clip.name + (song.isPlaying ? ", playing" : ", stopped"));
		int first = 0;
		foreach (List<APBItem> slots in scene.Slots())
		{
			Console.WriteLine("Slots " + first + "-" + (first + slots.Count - 1) + ": " + string.Join(" ", slots.Select(s => s.myCha.text == string.Empty ? "_" : s.myCha.text)));
			first += slots.Count;
		}
		Console.WriteLine("Letters: " + string.Join("  ", scene.Tiles().Select((t, i) => i + ":" + t.myCha.text)));
	}
	if (shown == "Correct") Console.WriteLine(scene.play._CPLInfo.text);
	MobileNativeDialog alert = MobileNativeDialog.open;
	if (alert != null) Console.WriteLine("Alert: " + alert.title + ": " + alert.message + " [yes: " + alert.yes + "] [no: " + alert.no + "]");
	if (Application.openedURL != null) Console.WriteLine("Last address opened: " + Application.openedURL);
	Console.WriteLine("Ads shown: " + scene.ads.adsShown);
}
