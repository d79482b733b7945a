/*
 * Each frame, shows or hides SplashScreen to match the GameManager's SplashScreen flag.
 */
using UnityEngine;

public class SplashScreenController : MonoBehaviour
{
	public GameObject SplashScreen;

	void UpdateSplash()
	{
		GameManager manager = GameManager.Instance;
		SplashScreen.SetActive(manager.SplashScreen);
	}

	void Update()
	{
		UpdateSplash();
	}
}
