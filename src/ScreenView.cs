/*
 * Activates each screen whose name matches and deactivates the rest.
 */
using UnityEngine;

public class ScreenView : MonoBehaviour
{
	public GameObject[] screens;

	public void Transition(string scrName)
	{
		foreach (GameObject scr in screens) scr.SetActive(scr.name == scrName);
	}
}
