public class SongLIB
{
	// "Title - Artist": the title is played, the whole is shown on a win.
	public static string[] _Answers =
		new string[]{
		"LOVE SCENARIO - IKON", "FEEL SPECIAL - TWICE", "LIFE GOES ON - BTS"
	};

	public static string GetTheAnswer(int level)
	{
		return _Answers[level];
	}

	public static string GetTheSongLink(int level)
	{
		return MyUtils._MediaLink + "song" + level + ".mp3";
	}
}
