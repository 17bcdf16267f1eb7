/*
 * During a race, drags active coin collectibles that lie within a set distance toward a magnet
 * transform, every frame. Enable and Disable toggle the visible magnet object and the static
 * isActive flag. Enable also sets RaceLogic.boughtMagnet, which is the flag Update checks before
 * scanning the generator's active nodes.
 */
using UnityEngine;

public class BoosterMagnet : MonoBehaviour
{
	[SerializeField]
	private GameObject _magnetGameObject;

	[SerializeField]
	private float _collectDistance;

	[SerializeField]
	private float _pullSpeed;

	[SerializeField]
	private Transform _magnetTransform;
	private Transform _myTransform;

	public static bool isActive;

	private CollectibleGenerator _collectibleGenerator;

	void OnEnable ()
	{
		// On the map the component turns itself off so Update never runs there, though the rest of
		// OnEnable still executes.
		if (Game.currentState == Game.gameState.Map) {
			enabled = false;
		}

		isActive = false;
		if (_magnetTransform == null) {
			// Falls back to a scene-wide search by name, which needs an object named MagnetObject
			// to exist.
			_magnetTransform = GameObject.Find ("MagnetObject").transform;
		}

		_collectibleGenerator = FindObjectOfType<CollectibleGenerator>();
	}
	
	public void Enable ()
	{
		isActive = true;
		RaceLogic.boughtMagnet = true;
		_magnetGameObject.gameObject.SetActive(isActive);
	}

	public void Disable() {
		isActive = false;
		_magnetGameObject.gameObject.SetActive(isActive);
	}

	void Update ()
	{
		if (RaceLogic.boughtMagnet == false) {
			return;
		}

		if (Game.currentState != Game.gameState.Race)
			return;

		ScanForCoins ();
	}

	void ScanForCoins ()
	{
		// The generator may not exist yet when OnEnable runs, so the lookup is retried each frame
		// until one is found.
		if (!_collectibleGenerator) {
			_collectibleGenerator = FindObjectOfType<CollectibleGenerator> ();
		}

		if (!_collectibleGenerator) {
			return;
		}

		var nodes = _collectibleGenerator.activeNodes;
		foreach (var collectible in nodes) {
			if (collectible.gameObject.activeSelf == false) {
				continue;
			}

			if (collectible.node.collectibleType != CollectibleItem.Type.Coins) {
				continue;
			}

			var collectibleTransform = collectible.gameObject.transform;

			var diff = _magnetTransform.position - collectibleTransform.position;
			var dist = diff.magnitude;

			if (diff.magnitude < _collectDistance) {
				// Translate moves in the coin's local space by default. With _pullSpeed 10 and a
				// 0.02 s frame, the coin moves 0.2 units that frame.
				collectibleTransform.Translate (diff.normalized * Time.deltaTime * _pullSpeed);
			}
		}
	}
}
