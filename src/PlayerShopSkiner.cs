/*
 * Applies the player's saved suit and gun-upgrade skin through a Car2DAnimatorSkiner on this
 * object, and adds that component if it is missing. Start initialises the module before making
 * either change.
 */
using UnityEngine;

public partial class PlayerShopSkiner : MonoBehaviour 
{
    [HideInInspector]
    private Car2DAnimatorSkiner _skinerModule;

    private Car2DAnimatorSkiner SkinerModule
    {
        get
        {
            if (_skinerModule == null)
            {
                _skinerModule = gameObject.GetComponent<Car2DAnimatorSkiner>();
                if (_skinerModule == null)
                {
                    _skinerModule = gameObject.AddComponent<Car2DAnimatorSkiner>();
                }
            }
            return _skinerModule;
        }
    }
    
    public void Start()
    {
        SkinerModule.Init();
        ChangeSkin();

        // The gun skin is requested with activeGun plus one, under the "GunUpgrades" name.
        ChangeSkin(Progress.Player.activeGun + 1, "GunUpgrades");

        
    }

    public void ChangeSkin(int progres, string name)
    {

        SkinerModule.ChangeProgres(progres, name, null);
    }

    public void ChangeSkin()
    {

        // activeSuit must be copied before ChangeSuit applies it.
        SkinerModule.activeSuit = Progress.Player.activeSuit;
        SkinerModule.ChangeSuit();
    }
}
