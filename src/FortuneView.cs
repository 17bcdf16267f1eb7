/*
 * Runs the fortune wheel screen: it shows currency, boosters and candy, and drives the sequence
 * from a spin press to the reward animation. OnEnable subscribes to the Fortune component's spin
 * events and wires the buttons. FakeSpin plays the candy-eating and spin-start animations in
 * FakeSpinning before calling Fortune.DoSpin, and SpinEnd picks a coin flight or a booster win
 * animation by the landed sector's type. Each reward path ends in UpdateValues, which refreshes
 * the texts and re-arms the spin button and fortune.canSpin from the candy count. Show stores a
 * callback that OnDisable invokes when the screen closes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FortuneView : MonoBehaviour {

	public Button btnSpin;
	public Button btnClick;
	public Button btnGetCoins;
	public Text txtCoins;
	public Text txtRevive;
	public Text txtCandies;
	public Text txtMagnet;
	public Text txtTurbo;
	public Text txtTripleRockets;
	public Animation animEatCandy;
	public Animation animSpinStart;
	public Animation animEyesRotate;
	public Animation animEyesClip;
	public Animation animSmile;

	public Animation animWinShowSector;
	public Animation animWinCoins;
	public Animation animWinMagnet;
	public Animation animWinTurbo;
	public Animation animWinTripleRockets;
	public Animation animWinRevive;

	public Animation animLasVegas;

	private Fortune fortune;
	private FreeCandyModel _freeCandyModel;
    
    public CoinsAnimationGUI coinsEmitter;

	/// <summary>
	/// Starts as an empty action so OnDisable can call it even when Show was never used.
	/// </summary>
	private System.Action callbackClose = () => { };

	public bool isSpinning = false;

	/// <summary>
	/// Real time of the last click sound; PlayClick plays it at most once per second.
	/// </summary>
	private float clickDt = 0;

    void Start () {

	}

	void OnEnable(){
		isSpinning = false;
		fortune = gameObject.GetComponent<Fortune>();
		// Removed again in OnDisable, so each enable adds exactly one handler pair.
		fortune.OnSpinStarted += SpinStart;
		fortune.OnSpinEnded += SpinEnd;
		if (btnSpin != null){
			// Cleared first so repeated enables do not stack FakeSpin calls on the button.
			btnSpin.onClick.RemoveAllListeners ();
			btnSpin.onClick.AddListener(FakeSpin);
		}
		if (btnClick != null){
			btnClick.onClick.AddListener(PlayClick);
		}
		if (btnGetCoins)
		{
			btnGetCoins.onClick.AddListener(() =>
			{
                InterfaceControllersView.OnNotEnoughtCurrencyAct();
            });
		}
		if (animEyesClip != null) {
			animEyesClip.Play ();
		}
		if (animSmile != null) {
			animSmile.Play ();
		}
		UpdateValues ();
	}

	private void PlayClick()
	{
		// Example: last sound at 10.0s; a click at 10.6s is ignored, one at 11.2s plays and moves
		// clickDt to 11.2.
		if (Time.realtimeSinceStartup > clickDt+1f) {
			clickDt = Time.realtimeSinceStartup;
			Audio.PlayAction (Audio.Action.OnFlaffyClick);
		}
	}

    private void OnCandyBtnClick()
	{
		// The free-candy panel opens only when the player has no candy left.
		if (Progress.game.candy>0)return;
		
		// The model is built on first need with UpdateValues as its callback and is reused
		// afterwards.
		if (_freeCandyModel == null)
		{
			GameObject candyGUI = FindObjectOfType<FreeCandyView>().gameObject;

			IFreeCandyView freeCandyView = (IFreeCandyView)candyGUI.GetComponent(typeof(IFreeCandyView));

			_freeCandyModel = new FreeCandyModel(freeCandyView, UpdateValues);
			_freeCandyModel.SetFreeCandyPanel(true);
		}
		else
		{
			_freeCandyModel.SetFreeCandyPanel(true);
		}
		
		// Clears the flag FakeSpin set, since no spin follows.
		isSpinning = false;
	}

	void OnDisable(){
		if (fortune != null) {
			fortune.OnSpinStarted -= SpinStart;
			fortune.OnSpinEnded -= SpinEnd;
		}
		if (btnGetCoins)
		btnGetCoins.onClick.RemoveAllListeners ();
		callbackClose ();
	}

	public void Show(System.Action callbackClose){
		this.callbackClose = callbackClose;
		gameObject.SetActive (true);
	}
		
	public void FakeSpin(){
		isSpinning = true;
		// With the wheel idle and no candy, a press opens the free-candy offer instead of
		// spinning.
		if (!fortune.isSpinning && !fortune.isDraging && Progress.game.candy==0) {
			OnCandyBtnClick();
			return;
		}
		if (fortune.isSpinning || fortune.isDraging || !fortune.canSpin)return;
		// canSpin drops and the button greys out at once, so presses during the lead-in animations
		// are ignored.
		fortune.canSpin = false;
		btnSpin.GetComponent<Image>().color = Color.gray;
		btnSpin.GetComponentInChildren<Animation>().enabled = false;
		btnSpin.transform.localScale = new Vector3(1, 1, 1);
		btnSpin.enabled = false;
		StartCoroutine (FakeSpinning ());
	}

	private IEnumerator FakeSpinning(){
		Audio.PlayAction (Audio.Action.OnPressSpin);
		// Only the label drops here; the stored candy count is decremented in SpinStart, the
		// OnSpinStarted handler.
		txtCandies.text = (int.Parse(txtCandies.text) - 1).ToString ();

		if (animEatCandy != null) {
			animEatCandy.Play ();

			bool playSound=false;
			while(animEatCandy.isPlaying)
			{
                // The eat sound fires once, on the first frame the clip passes one second.
                if (animEatCandy[animEatCandy.clip.name].time>1f && !playSound) {
					Audio.PlayAction (Audio.Action.OnFlaffyEatCandy);
					playSound = true;
				}

                yield return null;

            }
		}
		if (animSpinStart != null) {
			// Only half the start clip is waited out, counted in unscaled time so the wait still
			// runs when timeScale is 0.
			float delay = animSpinStart.clip.length / 2;
			animSpinStart.Play ();
			while (delay>0f){
				delay -= Time.unscaledDeltaTime;
				yield return null;
			}
		}

        // Restored just before DoSpin because FakeSpin cleared it.
        fortune.canSpin = true;
        fortune.DoSpin ();
        animLasVegas.Play("Lamp_rotation");
    }

	private void SpinStart(){
		isSpinning = true;
		fortune.canSpin = false;
		Progress.game.candy--;
		if (txtCandies)
		txtCandies.text = Progress.game.candy.ToString();
		btnSpin.GetComponent<Image>().color = Color.gray;
		btnSpin.GetComponentInChildren<Animation>().enabled = false;
		btnSpin.transform.localScale = new Vector3(1, 1, 1);
		btnSpin.enabled = false;
		if (animEyesRotate != null) {
			animEyesRotate.Play ();
		}
	}

	private void SpinEnd(int sectorNum){
		if (animEyesRotate != null) {
			animEyesRotate.Stop ();
			animEyesRotate.Rewind ();
		}
		if (animSpinStart != null) {
			animSpinStart.Stop ();
			animSpinStart.Rewind ();
		}
		if (animWinShowSector != null) {
			animWinShowSector.Play ();
		}

        animLasVegas.Play("Lamp_whill");


        // sectorNum indexes fortune.sectors; Coins starts the coin flight, and each booster type
        // shows its win object and then waits for it.
        switch (fortune.sectors[sectorNum].sectorType) {
		case FortuneSector.SectorType.Coins:
			StartCoroutine (SetupCoinsFly ());
			break;
		case FortuneSector.SectorType.Magnet:
			if (animWinMagnet) {
				animWinMagnet.gameObject.SetActive (true);
				animWinMagnet.Play ();

			}
			StartCoroutine (WaitEndAnimation ());
			break;
		case FortuneSector.SectorType.Turbo:
			if (animWinTurbo) {
				animWinTurbo.gameObject.SetActive (true);
				animWinTurbo.Play ();
			}
			StartCoroutine (WaitEndAnimation ());
			break;
		case FortuneSector.SectorType.TripleRockets:
			if (animWinTripleRockets) {
				animWinTripleRockets.gameObject.SetActive (true);
				animWinTripleRockets.Play ();
			}
			StartCoroutine (WaitEndAnimation ());
			break;
		case FortuneSector.SectorType.Revive:
			if (animWinRevive) {
				animWinRevive.gameObject.SetActive (true);
				animWinRevive.Play ();
			}
			StartCoroutine (WaitEndAnimation ());
			break;
		}

        // Cleared once the reward animation starts; the button comes back later through
        // UpdateValues.
        isSpinning = false;
	}

	IEnumerator SetupCoinsFly(){
		yield return 0;

        // The label still holds the balance shown before the reward, so value1 - value0 is the
        // amount flown; e.g. label 120 and currency 170 sends 50.
        int value0 = int.Parse(txtCoins.text);
        int value1 = Progress.game.currency;

        Audio.PlayAction(Audio.Action.OnFortuneCoins);
        Audio.PlayAction(Audio.Action.OnFortuneScore);

        coinsEmitter.Setup(value1 - value0, true, ()=> {
            // After the flight, spinning is allowed again only while candy remains, and the labels
            // catch up.
            fortune.canSpin = Progress.game.candy > 0;
            UpdateValues();
        },false);
    }

	public void UpdateValues(){
		if (txtCoins)
		txtCoins.text = Progress.game.currency.ToString();
		if (txtMagnet)
		txtMagnet.text = Progress.game.boostMagnet.ToString();
		if (txtTurbo)
		txtTurbo.text = Progress.game.boostTurbo.ToString();
		if (txtTripleRockets)
		txtTripleRockets.text = Progress.game.boostTripleRockets.ToString();
		if (txtRevive)
		txtRevive.text = Progress.game.boostRevive.ToString();
		if (txtCandies)
		txtCandies.text = Progress.game.candy.ToString();
		
		// canSpin follows the candy count while the button is always re-enabled, so a press with
		// no candy still reaches FakeSpin and opens the free-candy offer.
		fortune.canSpin = Progress.game.candy >0;
		btnSpin.GetComponent<Image>().color = Color.white;
		btnSpin.GetComponentInChildren<Animation>().enabled = true;
		btnSpin.GetComponentInChildren<Animation> ().Play ();
		btnSpin.enabled = true;
	}

	/// <summary>
	/// Waits until the sector reveal stops playing and each assigned booster win object has become
	/// inactive, then refreshes the screen.
	/// </summary>
	IEnumerator WaitEndAnimation(){
		Audio.PlayAction (Audio.Action.OnFlaffyResult);
		if (animWinShowSector != null) {
			while(animWinShowSector.isPlaying){
				yield return 0;
			}
		}
		if (animWinMagnet) {
			while (animWinMagnet.gameObject.activeSelf) {
				yield return 0;
			}
		}
		if (animWinTurbo) {
			while (animWinTurbo.gameObject.activeSelf) {
				yield return 0;
			}
		}
		if (animWinTripleRockets) {
			while (animWinTripleRockets.gameObject.activeSelf) {
				yield return 0;
			}
		}
		if (animWinRevive) {
			while (animWinRevive.gameObject.activeSelf) {
				yield return 0;
			}
		}

		fortune.canSpin = Progress.game.candy > 0;
		UpdateValues ();

	}

	void Update(){
		if (animSpinStart && animWinShowSector) {
			// Each of the two objects is hidden while the other is playing.
			animWinShowSector.gameObject.SetActive (!animSpinStart.isPlaying);
			animSpinStart.gameObject.SetActive (!animWinShowSector.isPlaying);
		}
	}
}
