using UnityEngine;
using UnityEngine.UI;

public class APBItem : MonoBehaviour
{
	public Text myCha;
	public PlayControl plControl;
	// Set by the prefab: a letter tile (prfLetter), else a name slot (prfName).
	public bool isLetter;

	public void changeText(string txt)
	{
		myCha.text = txt;
	}

	public void clickOnMe()
	{
		if (isLetter)
		{
			plControl.ClickOnLetterItem(myCha.text);
			gameObject.SetActive(false);
		}
		else if (myCha.text != string.Empty)
		{
			plControl.ClickOnNameItem(myCha.text);
			changeText(string.Empty);
		}
	}
}
