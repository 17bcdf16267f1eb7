/*
 * Shows the assigned particle system by activating its object and playing it, either on the
 * configured key press or at a position passed to ShowParticles, and hides it on disable.
 */
using UnityEngine;

public class HiddenParticlesEmitter : MonoBehaviour
{
    public ParticleSystem particles;
    public KeyCode key;
	
	// Update is called once per frame
	void Update () 
    {
	    if (Input.GetKeyDown (key))
        {
            StartSpawning();
        }
	}

    void OnDisable()
    {
        particles.gameObject.SetActive(false);
    }

    void StartSpawning()
    {
        particles.gameObject.SetActive(true);
        particles.Play();
    }

    public void ShowParticles(Vector3 position)
    {
        // Moves the system before playing so emission starts at the new spot.
        particles.transform.position = position;
        StartSpawning();
    }
}
