public class MVLib
{
	// "Title - Artist": the title is played, the whole is shown on a win.
	public static string[] _Answers =
		new string[]{
		"FANCY - TWICE", "BOY WITH LUV - BTS", "KILL THIS LOVE - BLACKPINK"
	};

	public static string GetTheMVLink(int level)
	{
		return MyUtils._MediaLink + "mv" + level + ".jpg";
	}
}
