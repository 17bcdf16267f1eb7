/*
 * On start, aims the follow-offset and zoom helpers at the object tagged CarMain, using the main
 * camera.
 */
using UnityEngine;

public class CameraExample : FollowSystem
{
  public Offset offset = new Offset();
  public FollowSystem.Zoom zoom = new FollowSystem.Zoom();

  void Start () {
    offset.Start (GameObject.FindGameObjectWithTag("CarMain").transform, Camera.main); //follow offset
    zoom.Start (GameObject.FindGameObjectWithTag("CarMain").transform, Camera.main); //zoom system
  }

}
