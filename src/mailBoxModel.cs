/*
 * Connects a Unity component to FBLeaderboard login, FBMail gift requests and Atlas load events,
 * which it follows only while enabled. It also loads the GetCoinsAndFuel scene additively on
 * demand and keeps one model whose close callback destroys the canvas and clears the field.
 */
using System.Collections.Generic;
using System.Collections; 
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Lorvizo.Social;

public class mailBoxModel : MonoBehaviour {

	GetCoinsAndFuelModel _getCoinsAndFuelModel;

	public virtual void OnEnable()
	{
		Atlas.instance.loadAtlass+=AtlassLoaded;
	}

	public virtual void OnDisable()
	{
		Atlas.instance.loadAtlass-=AtlassLoaded;
	}

	public bool isLogged { get { return FBLeaderboard.IsUserLoggedIn; } }
	
	public virtual void Login(){
		if(!FBLeaderboard.IsUserLoggedIn){
			FBLeaderboard.LogIn();
			// The handler is attached only when not logged in, and onLogin detaches it only on
			// success.
			FBLeaderboard.OnUserLoggedIn+=onLogin;
		}
	}
	
	public virtual void LoadAtlas(){
		// Calls the handler directly when atlasesCircle is already set, without waiting for
		// loadAtlass.
		if(Atlas.instance.atlasesCircle!=null){
			AtlassLoaded();
		}
	}
	
	protected virtual void AtlassLoaded(){
		
	}
	
	public virtual void onLogin(bool success)
	{
		if(success){
			FBLeaderboard.OnUserLoggedIn-=onLogin;
		}
	}
	
	public virtual void SendAsk(List<string> ids){
		FBLeaderboard.AskGift(FBMail.TitleAsk, FBMail.MessageAsk, "FACEBOOK_OBJECT_ID", string.Empty,ids.ToArray());
	}
	
	public List<FBRequest> GetUniqueRequests(){
		List<FBRequest> requests = new List<FBRequest>();
		requests.AddRange(FBMail.GetUniqueAsks());
		requests.AddRange(FBMail.GetUniqueSends());
		return requests;
	}

	public IEnumerator InitGetCoinsAndFuel(bool isShowCurrency = true)
	{
		
		if(_getCoinsAndFuelModel == null)
		 	
		{
			Application.LoadLevelAdditive("GetCoinsAndFuel");

			// Waits one frame so the added scene's objects can be found.
			yield return 0;

			GameObject gcafView = FindObjectOfType<GetCoinsAndFuelView>().gameObject;
			
			IGetCoinsAndFuelView getCoinsAndFuelView = (IGetCoinsAndFuelView)gcafView.GetComponent(typeof(IGetCoinsAndFuelView));

			_getCoinsAndFuelModel = new GetCoinsAndFuelModel (
				getCoinsAndFuelView,
				() => {      
				GameObject getCoinsAndFuelCanvas = GameObject.Find("GetCoinsAndFuelCanvas");
				if(getCoinsAndFuelCanvas != null) Destroy(getCoinsAndFuelCanvas);
				// With the field cleared, the next call loads the scene again.
				_getCoinsAndFuelModel = null;
			}
				);
		}
		
		if(isShowCurrency){
			_getCoinsAndFuelModel.ShowCurrency ();
		}
		else{
			_getCoinsAndFuelModel.ShowFuel();
		}
	}
}
