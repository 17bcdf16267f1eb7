/*
 * Plays the screen transition between levels. When OnLevelFinished fires, it spawns an entry
 * portal ahead of the player's car, and that portal's callback starts the full sequence. The full
 * sequence plays the fish-eye, blind and flash animations, raises the events, opens an exit portal
 * where the entry portal stood, runs a second fish-eye pass and sends the portal away.
 * OnLevelStarted runs the shorter onlyOut path, which skips the first animations and the events
 * and puts the exit portal at the car. Camera offset values saved at entry are restored at the end
 * of the full path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChangeLocationEffects : MonoBehaviour
{
    public Animation firstAnimation;
    public Animation secondAnimation;
    public Animation flashAnimation;

    private Coroutine _tmpCoroutine;

    /// <summary>
    /// Empty default delegates let these be invoked with no subscribers without a null check.
    /// </summary>
    public static Action OnChangeLocationAnimationStarted = delegate { };
    public static Action OnChangeLocationAnimationFinished = delegate { };
    public static Action OnChangeLocation = delegate { };

    public static Action OnLevelStarted = delegate { };
    public static Action OnLevelFinished = delegate { };

    public CameraFilterPack_Distortion_FishEye cameraFilter;

    public PlayerController car;

    private PortalItem _portal;

    private float _originalCameraOffset;
    private float _originalCameraActivateSpeed;

    public void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the static events from calling a
        // disabled instance.
        OnLevelFinished += SpawnPortalIn;
        OnLevelStarted += StartEffectOnNewLevel;
    }

    private void OnDisable()
    {
        OnLevelFinished -= SpawnPortalIn;
        OnLevelStarted -= StartEffectOnNewLevel;
    }

    private void Update()
    {
        // Pressing T raises OnLevelStarted for every subscriber, not only this component.
        if (Input.GetKeyDown(KeyCode.T))
        {
            OnLevelStarted();
        }
    }

    private void StartEffectOnNewLevel()
    {
        car = RaceLogic.instance.player;
        StartAnimations(true);
    }

    private void SpawnPortalIn()
    {
        RaceLogic.instance.car.StopTurbo();

        // These are saved so that the full sequence can restore them once it ends.
        _originalCameraOffset = CarFollow.instance.offset.xOffsetMax;
        _originalCameraActivateSpeed = CarFollow.instance.offset.ActivateSpeed;

        car = RaceLogic.instance.player;

        var portalObj = Instantiate(Resources.Load("portal_in")) as GameObject;
        portalObj.SetActive(true);
        // The portal is placed 150 units right of and 15 units above the car: a car at (0, 0)
        // gives a portal at (150, 15).
        portalObj.transform.position = car.transform.position + Vector3.right*150 + Vector3.up*15;
        _portal = portalObj.GetComponent<PortalItem>();
        // The callback runs StartAnimations with no argument, which is the full sequence.
        _portal.Init(() => { StartAnimations();}, car, true);
    }

    private void SpawnPortalOut(bool onlyOut = false)
    {
        var portalObj = Instantiate(Resources.Load("portal_out")) as GameObject;
        portalObj.SetActive(true);
        // The onlyOut path has no entry portal, so it uses the car's position; the full path
        // reuses the entry portal's spot.
        portalObj.transform.position = onlyOut ? car.transform.position : _portal.transform.position;

        if (_portal)
        {
            _portal.gameObject.SetActive(false);
        }

        _portal = portalObj.GetComponent<PortalItem>();
        _portal.Init(() => { StartAnimations(onlyOut); }, car, false);
    }
    
    public void StartAnimations(bool onlyOut = false)
    {
        // Stopping the running sequence keeps one sequence active, so a restart begins again from
        // the top.
        if (_tmpCoroutine != null)
        {
            StopCoroutine(_tmpCoroutine);
        }

        _tmpCoroutine = StartCoroutine(Animations(onlyOut));
    }

    private IEnumerator Animations(bool onlyOut = false)
    {
        cameraFilter.enabled = true;

        if (!onlyOut)
        {
            firstAnimation.Play("FirstFishEyeAnim");
            secondAnimation.Play("BlindEffectAnim");
            flashAnimation.Play("flash_01");

            OnChangeLocation();

            while (firstAnimation.isPlaying)
            {
                yield return 0;
            }
        }

        SpawnPortalOut(onlyOut);

        if (!onlyOut)
        {
            OnChangeLocationAnimationStarted();
        }
        
        firstAnimation.Play("SecondFishEyeAnim");
        // The exit portal is sent away after 1 second on the onlyOut path and after 0.5 seconds
        // otherwise.
        yield return new WaitForSeconds(onlyOut ? 1 : 0.5f);
        _portal.GoAway();

        while (firstAnimation.isPlaying)
        {
            yield return 0;
        }

        if (!onlyOut)
        {
            OnChangeLocationAnimationFinished();
        }
        
        // Holds for about one second of frame time before cleanup; at 60 fps that is roughly 60
        // frames.
        var t = 0.0f;
        while (t < 1)
        {
            t += Time.deltaTime;
            yield return 0;
        }

        // Only the full path restores the camera values, because only SpawnPortalIn saves them.
        if (!onlyOut)
        {
            CarFollow.instance.offset.xOffsetMax = _originalCameraOffset;
            CarFollow.instance.offset.ActivateSpeed = _originalCameraActivateSpeed;
        }

        cameraFilter.enabled = false;
    }
}
