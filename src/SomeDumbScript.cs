/*
 * Shows elapsed seconds to two decimals and loads the Splash scene after ten seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class SomeDumbScript : MonoBehaviour
{
    public Text text;

    float timer;

	void Update()
	{
        timer += Time.deltaTime;
        text.text = timer.ToString("F2");

        if (timer >= 10f)
        {
            Application.LoadLevel("Splash");
        }
	}
}
