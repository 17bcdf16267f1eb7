/*
 * Builds an avatar by instantiating the "FBPlayerAvatar" prefab from Resources. It then adds two
 * tk2d sprites as children: a frame from tex_frame and a picture from tex_default. Both go on the
 * "Decor_Far" layer at order 1.
 */
using UnityEngine;

public class FBGameAvatar : MonoBehaviour {

	public Texture2D tex_frame;
	public Texture2D tex_default;
	public float scale = 10f;


	public static FBGameAvatar CreateAvatar(Texture2D texture){
		GameObject newAvatar = Instantiate(Resources.Load("FBPlayerAvatar")) as GameObject;
		FBGameAvatar fbAvatar = newAvatar.GetComponent<FBGameAvatar>();
		// A null texture keeps the prefab's own tex_default.
		if (texture != null) {
			fbAvatar.tex_default = texture;
		}
		fbAvatar.CreateFrameSprite();
		fbAvatar.CreateAvatarSprite();

		return fbAvatar;
	}

	private tk2dSprite CreateAvatarSprite(){
		tk2dSpriteCollectionSize size = new tk2dSpriteCollectionSize();
		Rect size2 = new Rect(0, 0, tex_default.width, tex_default.height);
		GameObject item = tk2dSprite.CreateFromTexture(tex_default, size, size2, Vector2.zero);
		item.name = name;
		
		item.transform.SetParent(transform);
		item.transform.localScale = Vector3.one;
		// This sets the world position, not the local one, so the offset ignores where the parent
		// sits.
		item.transform.position = new Vector3(0.5f, -0.25f, 0f);
		
		tk2dSprite addedSprite = item.GetComponent<tk2dSprite>();
		addedSprite.GetComponent<Renderer>().sortingLayerName = "Decor_Far";
		addedSprite.GetComponent<Renderer>().sortingOrder = 1;
		
		// The local variable shadows the field, hence this.scale. It sizes the picture to 90% of
		// the frame's width. For example, a 100-pixel frame, a 50-pixel texture and scale 10 give
		// 100/50×10×0.9 = 18.
		float scale = (float)tex_frame.width/(float)tex_default.width * this.scale * 0.9f;
		addedSprite.scale = new Vector3(scale, scale, 1f);
		return addedSprite;
	}

	private tk2dSprite CreateFrameSprite(){
		tk2dSpriteCollectionSize size = new tk2dSpriteCollectionSize();
		Rect size2 = new Rect(0, 0, tex_frame.width, tex_frame.height);
		GameObject item = tk2dSprite.CreateFromTexture(tex_frame, size, size2, Vector2.zero);
		// The sprite takes the avatar GameObject's name, as in CreateAvatarSprite.
		item.name = name;
		
		item.transform.SetParent(transform);
		item.transform.localScale = Vector3.one;
		item.transform.position = Vector2.zero;
		
		tk2dSprite addedSprite = item.GetComponent<tk2dSprite>();
		addedSprite.GetComponent<Renderer>().sortingLayerName = "Decor_Far";
		addedSprite.GetComponent<Renderer>().sortingOrder = 1;
		
		addedSprite.scale = new Vector3(scale, scale, 1f);
		return addedSprite;
	}
}
