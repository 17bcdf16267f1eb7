/*
 * Takes a pooled shadow sprite and, each frame, lays it on the Ground layer beneath the object,
 * tilted to the slope and faded and shrunk with height. The shadow is taken from ShadowPool on
 * enable, waiting frame by frame until the pool is initialised, and is given back when the
 * component is disabled or force-hidden. Objects tagged "CarMain" or "Player" also hide their
 * shadow while GameTrigger.isInHouse is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shadow : MonoBehaviour
{

	public Transform transformShadow;

	RaycastHit2D hit1;
	RaycastHit2D hit2;
	int layerCast;
    private SpriteRenderer shadowSprite;
    private float size = 0;
    
    public Vector3 offset = Vector3.zero;

    private bool shadowShown = true;

    public void ForceShowShadow()
    {
        this.enabled = true;
        StartCoroutine(checkStarted());
    }
    public void ForceHideShadow()
    {
        this.enabled = false;
        RemoveShadow();
    }
    void Awake()
    {
        // A mask with only the Ground layer's bit set, so the raycasts hit nothing else.
        layerCast = 1 << LayerMask.NameToLayer("Ground");
    }

    void OnEnable()
    {
        if (!ShadowPool.IsInited)
        {
            StartCoroutine(checkStarted());
        }
        else
        {
            CastShadow();
        }
    }
    void OnDisable()
    {
        size = 0;
        RemoveShadow();
    }

    /// <summary>
    /// Polls once per frame and casts once, as soon as ShadowPool reports itself initialised.
    /// </summary>
    IEnumerator checkStarted()
    {
        while (true)
        {
                if (ShadowPool.IsInited)
                {
                    CastShadow();
                    break;
                }
                else
                {
                    yield return null;
                }
        }
    }

    void CastShadow()
    {
        // While in the Map state no shadow is taken, and Update returns early while
        // transformShadow is null.
        if (Game.currentState == Game.gameState.Map) return;

        GameObject g = ShadowPool.Pop();
        if (g)
        {
            transformShadow = g.transform;
        }
        if (g && transformShadow)
        {
            shadowSprite = transformShadow.GetComponent<SpriteRenderer>();
        }
        size = GetSize();
	}

    /// <summary>
    /// Width of the combined bounds of the active SpriteRenderers in this object and its children,
    /// falling back to MeshRenderers. It is 0 when there are none, which keeps Update from placing
    /// anything.
    /// </summary>
    float GetSize()
    {
        Renderer[] Renderers = GetComponentsInChildren<SpriteRenderer>(false);
        if (Renderers.Length == 0)
            Renderers = GetComponentsInChildren<MeshRenderer>();
        if (Renderers.Length == 0)
            return 0;

        Bounds b = Renderers[0].bounds;
        for (int i = 1; i < Renderers.Length; i++)
        {
            b.Encapsulate(Renderers[i].bounds);
        }
        return b.size.x;
    }

    void RemoveShadow(){
        if (transformShadow != null) ShadowPool.Push(transformShadow.gameObject);
        transformShadow = null;
    }



	// Update is called once per frame
	void Update ()
	{
        if (gameObject.tag == "CarMain" || gameObject.tag == "Player")
        {
            if (GameTrigger.isInHouse ==true)
            {
                shadowShown = false;
                if (transformShadow)
                {
                    transformShadow.gameObject.SetActive(false);
                }
            }
            else if(GameTrigger.isInHouse==false)
            {
                shadowShown = true;
                if (transformShadow)
                {
                    transformShadow.gameObject.SetActive(true);
                }
            }
        }

		// Objects narrower than one unit get no shadow placement.
		if (transformShadow == null || size < 1 || !shadowShown) return;

		// Two rays start 10 units above the left and right edges of the object's width and search
		// 160 units down, hitting Ground only.
		hit1 = Physics2D.Raycast(transform.position - Vector3.right * size / 2 + Vector3.up * 10, -Vector2.up , 160, layerCast, -1, 1);
        hit2 = Physics2D.Raycast(transform.position + Vector3.right * size / 2 + Vector3.up * 10, -Vector2.up , 160, layerCast, -1, 1);

		if (hit1.collider != null && hit2.collider!=null)
		{
			Vector2 delta = hit2.point - hit1.point;

			// Vector2.Angle is unsigned (0 to 180), so a descending slope is turned into, for
			// example, 350 instead of 10.
			float angle = Vector2.Angle(delta, Vector2.right);
			if(delta.y <0 )
				angle = 360 - angle;

			// Ground height under the centre: with hits at (x-2, 0) and (x+2, 4), the angle is 45
			// and deltaH = 2 * tan 45 = 2, so the shadow sits at y = 2.
			float deltaH = (transform.position.x-hit1.point.x) * Mathf.Tan (angle * Mathf.Deg2Rad);

            transformShadow.position = new Vector3(transform.position.x, hit1.point.y +deltaH, transformShadow.position.z) + offset;
			transformShadow.eulerAngles = Vector3.forward * angle;

			// Lerp clamps t to 0..1. At a height of 5 above the shadow t = 1 and alpha is 1; at
			// 30, t = 0 and alpha is 0. The scale then runs from the full width down to half.
			float alpha = Mathf.Lerp (0, 1, 1.2f - (transform.position.y - transformShadow.position.y) / 25);
			shadowSprite.color = new Color(1, 1, 1, alpha);
			float realSize = this.size * (0.5f + alpha * 0.5f);
			transformShadow.localScale = new Vector3(realSize, realSize, 1);
		    if (!transformShadow.gameObject.activeSelf)
		    {
                transformShadow.gameObject.SetActive(true);
		    }
		}
		else if(transformShadow.gameObject.activeSelf)
		{
			transformShadow.gameObject.SetActive(false);
		}
	}
}
