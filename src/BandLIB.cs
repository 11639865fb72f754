/// <summary>
/// Band answers, plus each level's photo link: _MediaLink + band0.jpg for level 0.
/// </summary>
public class BandLIB
{
	public static string[] _Answers =
		new string[]{
		"BLACKPINK", "SEVENTEEN", "MAMAMOO"
	};

	public static string GetTheIMGLink(int level)
	{
		return MyUtils._MediaLink + "band" + level + ".jpg";
	}
}
