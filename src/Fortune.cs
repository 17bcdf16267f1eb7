using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fortune wheel. DoSpin turns the wheel to a random sector, gives that sector's prize and
/// saves it. Sector i stands under the pointer when the wheel is turned by i * 360 / count degrees.
/// </summary>
public class Fortune : MonoBehaviour {

	public Transform wheel;
	public List<FortuneSector> sectors = new List<FortuneSector>();
	public float spinTime = 4f;
	public int fullTurns = 5;

	public bool canSpin = false;
	public bool isSpinning = false;
	public bool isDraging = false;

	public System.Action OnSpinStarted = () => { };
	public System.Action<int> OnSpinEnded = (sector) => { };

	private float _angle;

	public void DoSpin(){
		if (!canSpin || isSpinning) return;
		StartCoroutine(Spin(UnityEngine.Random.Range(0, sectors.Count)));
	}

	IEnumerator Spin(int sectorNum){
		isSpinning = true;
		OnSpinStarted();
		Audio.PlayAction(Audio.Action.OnSpinFortuneWheel);

		float from = _angle % 360f;
		float to = fullTurns * 360f + sectorNum * 360f / sectors.Count;
		float t = 0f;
		while (t < spinTime){
			t += Time.deltaTime;
			// Eases out: fast at first, slowing down to a stop on the sector.
			float u = 1f - Mathf.Pow(1f - Mathf.Clamp01(t / spinTime), 3f);
			SetAngle(Mathf.Lerp(from, to, u));
			yield return null;
		}
		SetAngle(to % 360f);

		GivePrize(sectors[sectorNum]);
		Progress.Save();
		isSpinning = false;
		Audio.PlayAction(Audio.Action.OnFortuneWin);
		OnSpinEnded(sectorNum);
	}

	private void SetAngle(float angle){
		_angle = angle;
		wheel.localRotation = Quaternion.Euler(0f, 0f, angle);
	}

	private void GivePrize(FortuneSector sector){
		switch (sector.sectorType) {
		case FortuneSector.SectorType.Coins:
			Progress.game.currency += sector.amount;
			break;
		case FortuneSector.SectorType.Magnet:
			Progress.game.boostMagnet += sector.amount;
			break;
		case FortuneSector.SectorType.Turbo:
			Progress.game.boostTurbo += sector.amount;
			break;
		case FortuneSector.SectorType.TripleRockets:
			Progress.game.boostTripleRockets += sector.amount;
			break;
		case FortuneSector.SectorType.Revive:
			Progress.game.boostRevive += sector.amount;
			break;
		}
	}
}
