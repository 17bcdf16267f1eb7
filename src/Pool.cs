/*
 * Maps particle and object enum values to Resources prefab names and fills a shared pool with a
 * fixed count of each through the PoolBase methods. The instance getter either adopts a Pool
 * already in the scene, marking it cached, or builds a new GameObject and calls CreatePool on it.
 * Init then either restores a cached pool once from its serialized list, or adds every prefab and
 * writes the result back to that list. The Animate overloads spawn by name or by enum at a
 * position or transform, then move the spawned renderers onto a sorting layer.
 */
using UnityEngine;

public class Pool : PoolBase
{
	public enum Particles
	{
		none,
		rocketSmoke,
		rocketExplosion,
		rocketGroundExplosion,
		bulletHit,
		explosionRed,
		smokePuff,
		explosionBlue,
		spikes, 
		lasereffect,
		electricityShock,
	}

	public enum Objects
	{
		none,
		helicopter,
		inCarTrigger,
		BerzerkEffect,
		Bar,
		Flaffy,
		BerzerkerBonus,
		RestoreBonus,
		TripleRockets,
		EnergyField,
		TurboBonus,
		TurboEffect,
		RepairEffect,
		BallAnimWrapper,
		ReviveBonus,
		BossShield,
		BossShockBullet,
	}

	/// <summary>
	/// Returns null for none and for any value without a case; Init never passes none.
	/// </summary>
	static string Name(Particles exp)
	{
		switch (exp)
		{
		case Particles.none:								return null;
		case Particles.rocketSmoke:							return "CFXM_Sole_Smoke";
		case Particles.rocketExplosion:						return "CFXM_Explosion+Text";
		case Particles.rocketGroundExplosion:				return "CFXM_GroundExplosion+Text";
		case Particles.bulletHit:							return "CFX_Hit_A Yellow";
		case Particles.explosionRed:						return "MineExplosion";
		case Particles.explosionBlue:						return "CFX4 Wave Explosion (Blue)";
		case Particles.smokePuff:							return "CFXM4 SmokePuff";
		case Particles.spikes:								return "Spikes";
		case Particles.lasereffect: 						return "CFXM_Hit_B Blue";
		case Particles.electricityShock: 					return "CFX_ElectricityBall";
		}
		return null;
	}

	public static string Name(Objects exp)
	{
		switch (exp)
		{
		case Objects.none:									return null;
		case Objects.helicopter:							return "Helicopter";
		case Objects.inCarTrigger:							return "InCarTrigger";
		case Objects.BerzerkEffect:							return "Dcr_Effect_Berzerk";
		case Objects.Flaffy:								return "Dcr_Bonus_Fluffy";
		case Objects.Bar:									return "Bar";
		case Objects.BerzerkerBonus:						return "Dcr_Bonus_Berzerk";
		case Objects.RestoreBonus:							return "Dcr_Bonus_Repair";
		case Objects.TripleRockets:							return "Dcr_Bonus_TripleRocket";
		case Objects.EnergyField:							return "Dcr_Bonus_EnergyField";
		case Objects.TurboBonus:							return "Dcr_Bonus_Turbo";
		case Objects.TurboEffect:							return "Dcr_Effect_Turbo";
		case Objects.RepairEffect:							return "Dcr_Effect_Repair";
		case Objects.BallAnimWrapper: 						return "BallAnimWrapper";
		case Objects.ReviveBonus: 							return "Dcr_Bonus_Revive";
		case Objects.BossShield:							return "forceShield";
		case Objects.BossShockBullet:						return "shockBullet";
		}
		return null;
	}

	private static Pool _instance;
	
	public static Pool instance
    {
        get
        {
            // A Pool found in the scene skips CreatePool. isCached tells Init to restore it from
            // its serialized list instead of adding prefabs again.
            if (_instance == null)
            {
                _instance = FindObjectOfType<Pool>();

                if (_instance != null)
                {
					_instance.isCached = true;

                    return _instance;
                }

                var go = new GameObject("Pool") ;

				_instance = go.AddComponent<Pool>();

				_instance.CreatePool(go);
            }

            return _instance;
        }
        
		set {
			_instance = value;
		}
    }

	public bool init;
	private bool isCached;

	void OnDestroy()
	{
		// Clearing the field makes the next read of instance find or create a fresh pool.
		_instance = null;
	}

	public static void Init()
	{
		// A cached pool that was never initialised is restored and flagged, so the early return
		// below skips every Add. A new pool falls through to the Adds.
		if (instance.isCached)
		{
			if (instance.init == false)
			{
				instance.ReadFromSerializedList();
				instance.init = true;
			}
		}

		if (instance.init) return;

		instance.Add(Name(Particles.rocketSmoke),			5);
		instance.Add(Name(Particles.rocketExplosion),		5);
		instance.Add(Name(Particles.rocketGroundExplosion),	5);
		instance.Add(Name(Particles.bulletHit),				15);	
		instance.Add(Name(Particles.explosionRed),			15);
		instance.Add(Name(Particles.explosionBlue),			15);
		instance.Add(Name(Particles.smokePuff),				15);
		instance.Add(Name(Particles.spikes),				15);
		instance.Add(Name(Particles.lasereffect),			15); 
		instance.Add(Name(Particles.electricityShock),		30); 

		instance.Add(Name(Objects.helicopter),				1);
		instance.Add(Name(Objects.inCarTrigger),			1);
		instance.Add(Name(Objects.BerzerkEffect),			2);
		instance.Add(Name(Objects.BerzerkerBonus),			2);
		instance.Add(Name(Objects.RestoreBonus),			10);
		instance.Add(Name(Objects.TripleRockets),			2);
		instance.Add(Name(Objects.EnergyField),				1);
		instance.Add(Name(Objects.Flaffy),					2);
		instance.Add(Name(Objects.Bar),						15);
		instance.Add(Name(Objects.TurboBonus),				10);
		instance.Add(Name(Objects.TurboEffect),				2);
		instance.Add(Name(Objects.RepairEffect),			2);
		instance.Add(Name(Objects.BallAnimWrapper), 		2);
		instance.Add(Name(Objects.ReviveBonus), 			2);
		instance.Add(Name(Objects.BossShield), 				2);
		instance.Add(Name(Objects.BossShockBullet), 		10);
		// init is set after the Adds, so a second Init returns early. Only then is the filled pool
		// copied to the serialized list.
		instance.init = true;

		instance.CopyToSerializedList();
	}

	string defaultLayer = "Particles";

	/// <summary>
	/// Acts only when the root has a Renderer whose layer differs from the requested one; a null
	/// layer means defaultLayer. GetComponentsInChildren includes the root, and the children of a
	/// root with no Renderer are left unchanged.
	/// </summary>
	static void SetParticleSystemSortingLayer(GameObject g, string layer)
	{
		if(g!=null)
		{
			if (g.GetComponent<Renderer>() != null)
			{
				if (g.GetComponent<Renderer>().sortingLayerName != layer)			
				{
					g.GetComponent<Renderer>().sortingLayerName = (layer != null) ? layer : instance.defaultLayer;
					
					foreach (var r in g.GetComponentsInChildren<Renderer>())
					{
						r.sortingLayerName = (layer != null) ? layer : instance.defaultLayer;
					}
				}
			}
		}
	}

	public static GameObject Animate(string exp, Vector3 position, string layer = null)
    {
		// Checks the field, not the getter, so Animate never creates a pool and returns null until
		// something has read instance.
		if (_instance == null) return null;

		GameObject temp = instance.spawnAtPoint(exp, position);

		SetParticleSystemSortingLayer(temp, layer);

		return temp;
    }

	public static GameObject Animate (string exp, Transform transform, string layer = null)
    {
		if (_instance == null) return null;

		GameObject temp = instance.spawnAtPoint(exp, transform);
		
		SetParticleSystemSortingLayer(temp, layer);

		return temp;
	}
	
	public static GameObject Animate(Particles exp, Vector3 position, string layer = null)
    {
		if (_instance == null) return null;

		GameObject temp = instance.spawnAtPoint(Name(exp), position);

		SetParticleSystemSortingLayer(temp, layer);

		return temp;
    }
	
	public static GameObject Animate (Particles exp, Transform transform, string layer = null)
    {
		if (_instance == null) return null;

		GameObject temp = instance.spawnAtPoint(Name(exp), transform);

		SetParticleSystemSortingLayer(temp, layer);

		return temp;
	}
}
