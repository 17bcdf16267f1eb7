/*
 * Turns the player's gun toward the weapon module's target each frame and plays its animation on
 * each shot. Start picks the shoot point for the active gun, passes it to the parent
 * PlayerController and subscribes to its shot and death events. After death, aiming stops.
 */
using UnityEngine;


public class PlayerGun : MonoBehaviour
{
	public GunShootPoint[] shootsPoints;
	public Transform ShootPoint;
	private float angle;

	private float ForvardAngle = 60;
	private float AngularSpeed = 15;

	private Vector3 dir = new Vector3(1, 0, 0);

	private PlayerController _controller;

	private PlayerController Controller
	{
		get
		{
			if (_controller == null)
			{
				_controller = gameObject.GetComponentInParent(typeof(PlayerController)) as PlayerController;
			}
			return _controller;
		}
	}

	private Animation _anim;

	private Animation Anim
	{
		get 
		{
			if (_anim == null)
			{
				_anim = gameObject.GetComponent<Animation>();
			}

			return _anim;
		}
	}

	private Car2DWeaponModuleBase wm;

	private bool canShoot = true;

	void Start ()
	{
		string gun = Progress.Player.activeBobGun;

		foreach(var g in shootsPoints)
		{
			// There is no break, so the last matching entry wins; with no match, the inspector
			// value of ShootPoint is kept.
			if(g.gunName == gun) ShootPoint = g.shootPoint;
		}
		wm = Controller.WeaponModule;

		Controller.OnShoot += Shoot;
		Controller.ShootPoint = ShootPoint;
		Controller.OnDie += () =>
         {
			canShoot = false;
         };
	}


	private void Shoot()
	{
		if (Anim != null) Anim.Play();
	}


	// Update is called once per frame
	void Update ()
	{
		if(canShoot) 
			Aim();
	}

	void Aim()
	{
		if(wm.Target != null && wm.Target.gameObject.activeSelf) dir = wm.Target.position - transform.position;
		else dir = new Vector3(1, 0, 0);

		// The angle is clamped to [-60, 30] below: dir (-1, 1) gives 135, held at 30; dir (0, -1)
		// gives -90, held at -60.
		angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

		// The factor is deltaTime * 15, about 0.25 per frame at 60 fps, so the gun eases toward
		// its aim.
		transform.rotation = Quaternion.Slerp(transform.rotation, 
		                                      Quaternion.AngleAxis(Mathf.Clamp(angle, -ForvardAngle, ForvardAngle / 2),Vector3.forward),
		                                      Time.deltaTime * AngularSpeed);
	}

	[System.Serializable]
	public class GunShootPoint
	{
		public string gunName;
		public Transform shootPoint;
	}
}
