/*
 * On start, gives every Renderer under this object, inactive ones included, the configured sorting
 * layer name and sorting order.
 */
using UnityEngine;

public class LayerSetter : MonoBehaviour
{
		public string Layer;
		public int Depth; 

		public void Start ()
		{
				for (int i = 0; i < gameObject.GetComponentsInChildren<Renderer>(true).Length; i++) {
						gameObject.GetComponentsInChildren<Renderer>(true) [i].sortingLayerName = Layer;
						gameObject.GetComponentsInChildren<Renderer>(true) [i].sortingOrder = Depth;
				}
		}
}
