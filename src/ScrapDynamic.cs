/*
 * Holds references to a tk2d sprite and to one collider of each 2D shape, for other code to set
 * up.
 */
using UnityEngine;

public class ScrapDynamic : MonoBehaviour
{
    public tk2dSprite sprite;

    public BoxCollider2D box;

    public CircleCollider2D circle;

    public EdgeCollider2D edge;

    public PolygonCollider2D poly;
}
