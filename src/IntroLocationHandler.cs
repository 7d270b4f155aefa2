/*
 * Hides the listed objects at start. After time seconds it allows GPS use and switches the UI to
 * the configured menu state.
 */
using UnityEngine;
using UI.AppMenu.StandardMenu;

public class IntroLocationHandler : MonoBehaviour 
{
	public string menuState;
	public GameObject[] hideObjects;
	public float time = 1;

	void Start()
	{
		foreach (GameObject go in hideObjects)
		{
			go.SetActive(false);
		}
        Invoke("OnTimerExpired", time);
    }

    void OnTimerExpired()
    {
        Utilities.LocationProvider.AllowGPS = true;
        UIManager.ChangeMenuState(menuState);
    }
}
