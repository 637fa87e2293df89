/*
 * Counts splashScreenTime down each frame and, once it reaches zero, asks LevelTransition just
 * once to move to scene index 1.
 */
using UnityEngine;
using MahjongChampions;
public class SplashScreen : MonoBehaviour
{
	bool mainMenuLoaded;
	public float splashScreenTime = 2f;
	// Update is called once per frame
	void Update()
	{
		if (splashScreenTime > 0)
		{
			splashScreenTime -= Time.deltaTime;
		}
		else if (!mainMenuLoaded)
		{
			mainMenuLoaded = true;
			LevelTransition.instance.MoveToScene(1);
		}
	}
}
