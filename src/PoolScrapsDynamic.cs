/*
 * Recycles physics debris sprites. One prefab is copied into a stack of inactive wrappers, and
 * each spawn reshapes a copy with a sprite name and a collider read from an XML settings resource.
 * Spawned scraps move to an active list, and Update ages them and returns inactive ones to the
 * stack. Init must run before SpawnScrapsWithForce, which does nothing while no pool exists.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNode;
using Object = UnityEngine.Object;

public class PoolScrapsDynamic : MonoBehaviour
{
    #region Variables

	/// <summary>
	/// Wraps one scrap GameObject with its cached components. The prefab must carry the sprite, a
	/// Rigidbody2D and all four collider types, since Spawn touches each of them directly.
	/// </summary>
	public class ScrapDynamic
	{
		public GameObject gameObject;
		public Rigidbody2D rigidbody2D;
		public tk2dSprite sprite;
		public BoxCollider2D box;
		public CircleCollider2D circle;
		public EdgeCollider2D edge;
		public PolygonCollider2D poly;
		public Renderer render;
		/// <summary>
		/// Infinity means the scrap never expires by time; Spawn overwrites it.
		/// </summary>
		public float lifeTime = Mathf.Infinity;

		public ScrapDynamic()
		{
		}

		public ScrapDynamic(GameObject go)
		{
			gameObject = go;
			sprite = go.GetComponent<tk2dSprite>();
			box = go.GetComponent<BoxCollider2D>();
			circle = go.GetComponent<CircleCollider2D>();
			edge = go.GetComponent<EdgeCollider2D>();
			poly = go.GetComponent<PolygonCollider2D>();
			rigidbody2D = go.GetComponent<Rigidbody2D>();
			render = go.GetComponent<Renderer>();
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Copies the wrapped GameObject and re-reads the components from the copy. lifeTime is not
		/// copied and stays Infinity.
		/// </summary>
		public ScrapDynamic Clone()
		{
			ScrapDynamic scrap = new ScrapDynamic();
			scrap.gameObject = Instantiate(gameObject);
			scrap.sprite = scrap.gameObject.GetComponent<tk2dSprite>();
			scrap.box = scrap.gameObject.GetComponent<BoxCollider2D>();
			scrap.circle = scrap.gameObject.GetComponent<CircleCollider2D>();
			scrap.edge = scrap.gameObject.GetComponent<EdgeCollider2D>();
			scrap.poly = scrap.gameObject.GetComponent<PolygonCollider2D>();
			scrap.rigidbody2D = scrap.gameObject.GetComponent<Rigidbody2D>();
			scrap.render = scrap.gameObject.GetComponent<Renderer>();
			scrap.gameObject.SetActive(false);
			return scrap;
		}
	}

	private static PoolScrapsDynamic p_instance;

	private static  PoolScrapsDynamic instance
	{
		get
		{
			if (p_instance == null)
			{
				var go = new GameObject("PoolScrapsDynamic");
				p_instance = go.AddComponent<PoolScrapsDynamic>();
			}
			return p_instance;
		}
		set {
			p_instance = value;
		}
	}

    private GameObject scrapInstanceObject;
	private Stack<ScrapDynamic> stackScraps = new Stack<ScrapDynamic>();

	private List<ScrapDynamic> activeScraps = new List<ScrapDynamic>();

	/// <summary>
	/// Settings entries keyed by sprite name. The values are the GameNode settings type, not the
	/// nested wrapper of the same name.
	/// </summary>
	private Dictionary<string, GameNode.ScrapDynamic> scrapDict = new Dictionary<string, GameNode.ScrapDynamic>();


    #endregion

    #region PublicMethods

	/// <summary>
	/// Reads the settings, then makes stackLength inactive copies under the pool object. A
	/// duplicate entry name, or a second Init, throws on Dictionary.Add.
	/// </summary>
	public static void Init(int stackLength)
	{
		TextAsset asset = Resources.Load("ScrapsDynamicSettings") as TextAsset;
		ScrapsDynamicSettings sc = XML.Deserialize<ScrapsDynamicSettings>(asset.text);

		foreach(var c in sc.list) {
			instance.scrapDict.Add(c.name, c);
		}

		instance.scrapInstanceObject = Resources.Load("Scrap_Dynamic") as GameObject;

        for (int i = 0; i < stackLength; i++)
        {
            GameObject scrapfromRes = (GameObject)Object.Instantiate(instance.scrapInstanceObject);
			scrapfromRes.transform.parent = instance.gameObject.transform;
            instance.stackScraps.Push(new ScrapDynamic(scrapfromRes));
        }
	}


	private ScrapDynamic GetFreeScrap()
	{
        // An empty stack grows the pool: the new wrapper is handed out and joins the stack once it
        // is removed.
        if (stackScraps.Count == 0)
        {
            GameObject scrapfromRes = (GameObject)Object.Instantiate(scrapInstanceObject);
			scrapfromRes.transform.parent = this.gameObject.transform;
            return new ScrapDynamic(scrapfromRes);
        }
		
        return stackScraps.Pop();
	}

    

	private ScrapDynamic Spawn (string name, Vector3 position, float lifeTime = Mathf.Infinity )
	{
		ScrapDynamic g = GetFreeScrap();

		g.sprite.SetSprite(name);
		g.sprite.scale = Vector3.one * 1.27f;
		g.box.enabled = false;
		g.circle.enabled = false;
		g.edge.enabled = false;
		g.poly.enabled = false;

		// A name missing from scrapDict throws here, and an unknown colliderType leaves all four
		// colliders off. Circle uses vertices[0] as offset and vertices[1].x as radius; box uses
		// them as offset and size; polygon and edge take every vertex.
		switch(scrapDict[name].collider.colliderType)
		{
		case "PolygonCollider2D":
			g.poly.points = scrapDict[name].collider.vertices.ToArray();
			g.poly.enabled = true;
			break;
		case "CircleCollider2D":
			g.circle.offset = scrapDict[name].collider.vertices[0];
			g.circle.radius = scrapDict[name].collider.vertices[1].x;
			g.circle.enabled = true;
			break;
		case "EdgeCollider2D":
			g.edge.points = scrapDict[name].collider.vertices.ToArray();
			g.edge.enabled = true;
			break;
		case "BoxCollider2D":
			g.box.offset = scrapDict[name].collider.vertices[0];
			g.box.size = scrapDict[name].collider.vertices[1];
			g.box.enabled = true;
			break;
		default:
			break;
		}
		g.lifeTime = lifeTime;

		g.gameObject.transform.position = position;
		g.gameObject.SetActive(true);

		activeScraps.Add(g);
	
		return g;
	}

	void Update()
	{
		for(int i = 0; i < activeScraps.Count; i++)
		{
			activeScraps[i].lifeTime -= Time.deltaTime;

			// An expired scrap waits until no camera renders it, so it is not switched off while
			// on screen.
			if(activeScraps[i].lifeTime < 0f && !activeScraps[i].render.isVisible) activeScraps[i].gameObject.SetActive(false);
			// Any inactive scrap, including one turned off by other code, goes back to the stack.
			// --i revisits the index that the removal shifted into.
			if(!activeScraps[i].gameObject.activeSelf)
			{
				RemoveObject(activeScraps[i]);
				--i;
			}
		}
	}

	private void RemoveObject(ScrapDynamic sc)
	{
		sc.gameObject.SetActive(false);
		activeScraps.Remove(sc);
		stackScraps.Push(sc);
	}

	public static void SpawnScrapsWithForce(Vector3 point, params string[] names)
	{
		if(p_instance == null) return;

		for(int i = 0; i < names.Length; i++)
		{
			// The offset is 1 to 3 up plus one random r in [-2, 2] added to x, y and z alike; r =
			// 0.5 with up 2 gives (+0.5, +2.5, +0.5). Lifetime is 10 seconds.
			Rigidbody2D rigidbody = instance.Spawn(names[i], 
			                                       point + Vector3.up * Random.Range(1f, 3) + Vector3.one * Random.Range(-2f, 2) ,
			                                       10).rigidbody2D;

			rigidbody.AddForce(Vector2.up * Random.Range(15f, 50) + Vector2.right *  Random.Range(10f, 50), ForceMode2D.Impulse);
			rigidbody.AddTorque(Random.Range(-20f, 50f), ForceMode2D.Impulse);
		}
	}

    #endregion
}
