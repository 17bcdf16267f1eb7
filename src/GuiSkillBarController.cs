/*
 * Drives a suit's skill bar. Setup shows the container whose name matches the suit, reads that
 * suit's recharge time from an XML resource and starts recharging. Update fills the bar over that
 * time. When the bar is full the skill becomes ready and fires on OnFireAct, or at once for the
 * "Afro" suit. OnSkillTimeChanged drains the bar while the skill runs, and at zero the bar
 * recharges again. The static root is set in OnEnable, so ActivateGuiSkillBar needs an enabled
 * instance first.
 */
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class GuiSkillBarController : MonoBehaviour 
{
	[Serializable]
	public class SuitSkillsSettings
	{
		[Serializable]
		public class Suit
		{
			public string name;
			public float time;
		}
		
		public Suit[] Suits = new Suit[7];
	}

	[Serializable]
	public class SkillType
	{
		public string name;
		public GameObject container;
		public Image barFill;	
	}

	private enum SkillStance
	{
		None,
		Recharging,
		Active
	}
	private static GameObject root;

	public List<SkillType> types = new List<SkillType>();

	private SkillStance _currentSuitStance;
	private string _currentType;
	private SkillType _currentSkillBar;
	private float _timeToRecharge;
	private float _timeCounter;
	private bool _skillIsReadyToUse;

	public static System.Action OnFireAct = () => { };
	public Animation barAnimation;

	public static void ActivateGuiSkillBar(bool enable)
	{		
		root.SetActive(enable);
	}

	void GetSuitsData()
	{
		var file = Resources.Load("SuitSkillsSettings") as TextAsset;
		var settings = XML.Deserialize<SuitSkillsSettings>(file.text);
		// First throws if no suit entry has exactly the current type's name.
		_timeToRecharge = settings.Suits.First(suit => suit.name == _currentType).time;
	}

	public void Setup(string suitType)
	{
		_skillIsReadyToUse = false;
		barAnimation["BoosterBar"].time = 0;
		barAnimation["BoosterBar"].speed = 1;
		barAnimation.Play("BoosterBar");
		bool error = false;
		_currentType = suitType;
		foreach (var type in types)
		{
			var show = type.name == suitType;
			if (show)
			{
				_currentSkillBar = type;
				_currentSuitStance = SkillStance.Recharging;
				GetSuitsData();
				// The name "error" is inverted: it is true once a container has matched. With no
				// match, the bar and its root are hidden.
				error = true;
			}
			type.container.SetActive(show);
		}
		if (!error)
		{
			gameObject.SetActive(false);
			ActivateGuiSkillBar(false);
		}
		_timeCounter = 0;
	}

	void Update()
	{
		if (RaceLogic.instance.RaceIsFinished)
			return;
		if (_currentSuitStance == SkillStance.Recharging)
			RechargeBar();
	}

	public void OnSkillTimeChanged(float percent)
	{
		SkillUseCycle(percent);
	}

	void SkillUseCycle(float percent)
	{
		var progress = percent;
		progress = Mathf.Clamp (progress, 0, 1);
		_currentSkillBar.barFill.fillAmount = progress;
		if (progress <= 0)
		{
			_currentSuitStance = SkillStance.Recharging;
			_timeCounter = 0;
		}
	}

	void RechargeBar()
	{
		_timeCounter += Time.deltaTime;
		// For example, with a time of 4 and frames of 0.5 seconds, progress rises by 0.125 per
		// frame and reaches 1 after 8 frames.
		var progress = _timeCounter/_timeToRecharge;
		progress = Mathf.Clamp (progress, 0, 1);
		_currentSkillBar.barFill.fillAmount = progress;
		if (progress >= 1)
		{
			_currentSuitStance = SkillStance.Active;
			_timeCounter = 0;
			OnSkillCharged();
		}
	}

	private void OnSkillCharged()
	{
		_skillIsReadyToUse = true;
		if (Progress.Player.activeBobSuit == "Afro")
		{
			SkillsManager.instance.MakeSkill(Progress.Player.activeBobSuit);
			_skillIsReadyToUse = false;
		}
	}

	void OnEnable()
	{
		root = transform.parent.gameObject;
		// OnFireAct starts as an empty delegate, so it can be invoked with no subscribers. Each
		// bar unsubscribes in OnDisable.
		OnFireAct += OnFire;
	}

	void OnDisable()
	{
		OnFireAct -= OnFire;
	}

	void OnFire()
	{
		if (_currentSuitStance == SkillStance.Active && _skillIsReadyToUse)
		{
			SkillsManager.instance.MakeSkill(Progress.Player.activeBobSuit);
			_skillIsReadyToUse = false;
		}
	}

}
