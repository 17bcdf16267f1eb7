/*
 * Every frame, fades each listed sprite toward dark blue while the parent CarController reports
 * isFalling, and toward cyan otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class JumpEffect : MonoBehaviour
{
    private CarController _carController;
    private CarController CarController
    {
        get
        {
            if (_carController == null)
            {
                _carController = this.gameObject.GetComponentInParent<CarController>();
            }
            return _carController;
        }
    }

    public List<SpriteRenderer> Sprites = new List<SpriteRenderer>();
    
	// Update is called once per frame
	public void Update ()
	{
	    for (int i = 0; i < Sprites.Count; i++)
	    {
	        // A factor of 4·deltaTime closes about 7% of the remaining colour gap per frame at 60
	        // fps, so the tint eases in.
	        Sprites[i].color = Color32.Lerp(Sprites[i].color,
	            CarController.isFalling ?  new Color32(0,44,255,255) : new Color32(96,255,255,255), Time.deltaTime * 4) ;
	    }
	}
}
