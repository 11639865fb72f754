/// <summary>
/// Knowledge answers and questions, paired by index: level 9 shows _Questions[8] and is spelled
/// from _Answers[8], STRAY KIDS, which the tests see as lines of 5 and 4 slots.
/// </summary>
public class KnowLIB
{
	public static string[] _Answers =
		new string[]{
		"BTS", "BLACKPINK", "PSY", "TWICE", "BIG BANG",
		"EXO", "IU", "GIRLS GENERATION", "STRAY KIDS", "RED VELVET"
	};

	public static string[] _Questions =
		new string[]{
		"Which seven-member boy band sang Dynamite in 2020?",
		"Which girl group sang DDU-DU DDU-DU?",
		"Which singer made Gangnam Style a worldwide hit?",
		"Which nine-member girl group sang Cheer Up?",
		"Which boy band sang Fantastic Baby?",
		"Which boy band debuted in 2012 with the song MAMA?",
		"Which solo singer is known as the Nation's Little Sister?",
		"Which girl group sang Gee in 2009?",
		"Which boy band sang God's Menu?",
		"Which girl group sang Psycho in 2019?"
	};
}
