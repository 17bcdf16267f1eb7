/*
 * Runs one round of a mini game on the view's slot matrix. SelectRandomPatterns draws reward
 * patterns by weight and adds single-cell coin patterns; InitPatterns then places them with
 * SetBigPattern and SetCoins, and OnAllPatternsSet turns every free slot Empty. Each opened slot
 * spends one attempt, and completed patterns call OnPatternCollected, which queues non-coin items
 * in _rewards and animates coins. At zero attempts the round ends through FinishGame, which adds
 * rewards to Progress.game, or waits in OutOfAttempts for bought attempts. While
 * Progress.tutorial.isGameMan is false, a fixed tutorial layout replaces the draw and placement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameManLogic : MonoBehaviour
{
	public enum GamePhase
	{
		PrePlay,
		Play,
		OutOfAttempts,
		ShowSolution,
		Finish
	}

	/// <summary>
	/// Attempts left in the current round; CanOpenSlot allows opening only while this is not zero.
	/// </summary>
	[SerializeField]
	private int _attempts;
	/// <summary>
	/// Copy of the serialized starting attempts, taken in Awake so Init can restore it for each new
	/// round.
	/// </summary>
	[HideInInspector]
	private int _startAttempts;
	[SerializeField]
	private int _attemptsToBuy;
	[SerializeField]
	private GameManView _gameManView;

	/// <summary>
	/// Shaped patterns come first, at indices below patternManager.countOfPatterns, and coin
	/// patterns follow; SetCoins and InitPatterns rely on that order.
	/// </summary>
	private List<GameManPattern> _activePatterns = new List<GameManPattern>();
	/// <summary>
	/// Holds only non-coin items collected this round; FinishGame grants them, and their count
	/// decides whether running out of attempts ends the round.
	/// </summary>
	private List<GameManSlot.Item> _rewards = new List<GameManSlot.Item>();
	/// <summary>
	/// Counts SetBigPattern calls across all patterns, not per pattern; only RefreshMap resets it.
	/// </summary>
	private int _countOfRecursionsCalled;
	/// <summary>
	/// Grows on every rebuild, which lets InitPatterns notice that a nested RefreshMap has already
	/// completed placement.
	/// </summary>
	private int _mapRefreshCount;
	/// <summary>
	/// Once set, the next time attempts reach zero the round ends without offering another
	/// purchase.
	/// </summary>
	private bool _boughtMoreAttempts;
	private GamePhase _currentGamePhase;

	public GameManPatternManager patternManager;
	public System.Action<int> OnCountOfAttemptsChanged = (a) => {};
	public static System.Action OnTutorialFinished = () => {};
	public static System.Action coins = () => {};
	public float moreAttemptsPrice;

	private void Awake()
	{
		// Awake runs before any round, so the Inspector value is saved before Init or play changes
		// _attempts.
		_startAttempts = _attempts;
	}

	public void SetTime()
	{
		// Day comes before month in this pattern, so any reader of lastGameManPlayedDate must
		// parse with the same pattern; the invariant culture keeps the separators fixed, and the
		// time is local.
		string format = "yyyy.dd.MM HH:mm:ss";

		Progress.game.lastGameManPlayedDate = System.DateTime.Now.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
	}

	public bool CanOpenSlot()
	{
		return _attempts != 0;
	}

	public void OnSlotOpened(GameManSlot.Item itemType)
	{
		// The count drops before the zero check, and the view still receives OnSlotCollected for
		// the slot that used the last attempt.
		--_attempts;
		OnCountOfAttemptsChanged(_attempts);
		if (_attempts == 0)
		{
			OutOfAttempts();
		}
		
		_gameManView.OnSlotCollected(itemType, _activePatterns);
	}

	public void AddAttempts(int count)
	{
		_attempts += count;
		OnCountOfAttemptsChanged(_attempts);
		// Buttons are enabled again because OutOfAttempts disables them.
		_gameManView.EnableButtons();
	}

	private void OutOfAttempts()
	{
		_gameManView.DisableButtons();
		// Ends at once if attempts were already bought or every shaped pattern was collected;
		// otherwise the finish window opens in the OutOfAttempts phase with no reward list.
		if (_boughtMoreAttempts || _rewards.Count >= patternManager.countOfPatterns)
		{
			FinishGame();
		}
		else
		{
			_currentGamePhase = GamePhase.OutOfAttempts;
			_gameManView.SetupFinishWindow(_currentGamePhase, null);
		}
	}

	public void FinishGame()
	{
		_currentGamePhase = GamePhase.Finish;
		// Rewards are granted here, before the animation wait, rather than when the finish window
		// appears.
		foreach (var reward in _rewards)
			GetReward(reward);
		foreach (var pattern in _activePatterns)
		{
			
			if (!pattern.IsCollected())
			{
				// Coin patterns never show a solution; only uncollected reward patterns reveal
				// their closed slots.
				if (pattern.currentItem.ToString().IndexOf("Coin", StringComparison.Ordinal) == -1)
					pattern.ShowSolution();
			}
		}

		foreach (var slot in _gameManView.slots)
		{
			slot.OnGameEnded();
		}

		// The finish window opens only after slot animations settle, as traced in
		// WaitForAllAnimationsToGo.
		StartCoroutine(WaitForAllAnimationsToGo(_rewards));
	}

	IEnumerator WaitForAllAnimationsToGo(List<GameManSlot.Item> rewards)
	{
		// Waits until GameManSlot.countOfAnimations reaches zero or about 1.25 seconds pass,
		// whichever comes first; each yield waits one frame.
		float tmpTimer = 0f;
		tmpTimer += Time.deltaTime;
		while (GameManSlot.countOfAnimations != 0 && tmpTimer <= 1.25f)
		{
			yield return 0;
			tmpTimer += Time.deltaTime;
		}
		_gameManView.SetupFinishWindow(_currentGamePhase, rewards);
	}

	private void OnPatternCollected(GameManPattern pattern)
	{
		var item = pattern.currentItem;
        // Items without Coin in their name become rewards granted at FinishGame; coin items pay
        // out through the play coroutine and never enter _rewards.
        if (item.ToString().IndexOf("Coin") == -1)
        {
            Audio.PlayAction(Audio.Action.OnCollectionGameMan);
            _rewards.Add(pattern.currentItem);
            return;
        }

        Audio.PlayAction(Audio.Action.OnCoinsGameMan);

        // Split treats Coin as the four separator characters C, o, i and n, so the last piece is
        // the text after the final such character; a name such as Coin25 yields 25, while a name
        // ending in one of those letters leaves an empty piece that Convert.ToInt32 throws on.
        var splittedCoin = pattern.currentItem.ToString().Split("Coin".ToCharArray());
        int countOfCoins = Convert.ToInt32(splittedCoin[splittedCoin.Length - 1]);
        // The coin animation starts from the pattern's first slot, which for a coin pattern is its
        // single slot.
        StartCoroutine(play(pattern.slots[0], countOfCoins));
	}
	
	IEnumerator play(GameManSlot slot, int countOfCoins)
	{
		// Delays the coin flight by about 1.2 seconds of frame time.
		float tmpTimer = 1.2f;
		while (tmpTimer > 0)
		{
			tmpTimer -= Time.deltaTime;
			yield return null;
		}
		
		FindObjectOfType<CoinsAnimation>().pointA = slot.CoinsBankTra;
		FindObjectOfType<CoinsAnimation>().Setup(countOfCoins, false,  true);
		
		// After the coins leave, every child of the slot except those named Text and shadow is
		// hidden.
		for (int i = 0; i < slot.transform.childCount; i++)
		{
			Transform ch = slot.transform.GetChild(i);
			if (ch.name != "Text" && ch.name != "shadow")
			{
				ch.gameObject.SetActive(false);
			}
		}

	}

	private void GetReward(GameManSlot.Item item)
	{
		// Items outside these cases, such as Empty, change nothing.
		switch (item)
		{
			case GameManSlot.Item.Magnet:
				++Progress.game.boostMagnet;
				break;
			case GameManSlot.Item.Turbo:
				++Progress.game.boostTurbo;
				break;
			case GameManSlot.Item.TripleRockets:
				++Progress.game.boostTripleRockets;
				break;
			case GameManSlot.Item.Revive:
				++Progress.game.boostRevive;
				break;
			case GameManSlot.Item.SilverKey:
				++Progress.game.silverKeys;
				break;
			case GameManSlot.Item.GoldenKey:
				++Progress.game.goldenKeys;
				break;
		}
	}

	private void OnEnable()
	{
		// Both handlers are removed in OnDisable so re-enabling does not subscribe them twice;
		// OnTutorialFinished is static and would otherwise keep calling a disabled instance.
		QuitGame.OnQuitAction += TryToQuitGame;

		OnTutorialFinished += OnTutorialFinishedAction;
	}

	void OnTutorialFinishedAction()
	{
		ChangePhaseToPlay();
	}
	
	private void TryToQuitGame()
	{
		// A quit request starts the close flow the first time and confirms it when the close
		// window is already showing.
		if (!_gameManView.CloseGameWindowActive())
			OnCloseGameClick();
		else
			_gameManView.ConfirmClose();
	}

	private void OnDisable()
	{
		QuitGame.OnQuitAction -= TryToQuitGame;
		
		OnTutorialFinished -= OnTutorialFinishedAction;
	}

	public void Init()
	{
		// Resets round state and draws patterns but does not place them; InitPatterns must run
		// afterwards.
		_currentGamePhase = GamePhase.PrePlay;
		_boughtMoreAttempts = false;
		_rewards.Clear();
		_attempts = _startAttempts;
		
		SelectRandomPatterns();
		_gameManView.EnableButtons();
	}

	private void SetSlotToPattern(int slotX, int slotY, GameManPattern pattern)
	{
		// The matrix is indexed [y, x], so slotX picks the column; the pattern keeps the slot so
		// it can tell when all its slots are opened.
		_gameManView.slotsMatrix[slotY, slotX].owner = pattern;
		_gameManView.slotsMatrix[slotY, slotX].currentItem = pattern.currentItem;
		pattern.slots.Add(_gameManView.slotsMatrix[slotY, slotX]);
	}
	private void SetSlotEmpty(int slotX, int slotY)
	{
		// Empty counts as used, so blanked bounding-box cells also keep later patterns out.
		_gameManView.slotsMatrix[slotY, slotX].currentItem = GameManSlot.Item.Empty;
	}

	private bool SlotIsAlreadyUsed(int slotX, int slotY)
	{
		// Only Undefined counts as free.
		return _gameManView.slotsMatrix[slotY, slotX].currentItem != GameManSlot.Item.Undefined;
	}

	private bool SlotCanBorder(int slotX, int slotY, GameManPattern pattern)
	{
		// A neighbour is acceptable if still free or holding the same item, which keeps patterns
		// with different items from touching, even diagonally.
		return _gameManView.slotsMatrix[slotY, slotX].currentItem == pattern.currentItem ||
		       _gameManView.slotsMatrix[slotY, slotX].currentItem == GameManSlot.Item.Undefined;
	}

	private void RefreshMap()
	{
		// Clears every slot and pattern, draws new patterns and places them; SetBigPattern calls
		// this when placement keeps failing.
		++_mapRefreshCount;
		_gameManView.EnableButtons();
		_countOfRecursionsCalled = 0;
		for (int i = 0; i < _gameManView.slots.Count; i++)
		{
			_gameManView.slots[i].Refresh();
		}

		for (int i = 0; i < _activePatterns.Count; i++)
		{
			_activePatterns[i].Refresh();
		}
		_activePatterns.Clear();
		SelectRandomPatterns();
		InitPatterns();
	}

	public void SetBigPattern(GameManPattern pattern)
	{
		++_countOfRecursionsCalled;
		// The tenth call since the last reset abandons the whole layout and rebuilds the map,
		// which bounds the retry recursion.
		if (_countOfRecursionsCalled == 10)
		{
			RefreshMap();
			return;
		}
		
		
		List<Vector2> slotsPoints = new List<Vector2>();
		// Integer Random.Range excludes its upper bound, so the offset plus the largest column
		// (MaxX) or row (MaxY) stays below GameManView.size.
		int topIndex = Random.Range(0, GameManView.size - pattern.MaxX());
		int leftIndex = Random.Range(0, GameManView.size - pattern.MaxY());
		int pIndex = 0;

		// Each pair is (row, col), negated for a bounding-box cell to blank; the row plus
		// leftIndex lands in yy, the matrix's first index, and the column plus topIndex in xx,
		// keeping the sign. Example: pair (-1, 0) with leftIndex 2 and topIndex 3 gives yy -3 and
		// xx 3, so slot [3, 3] is blanked.
		for (int i = 0; i < pattern.patternPointsList.Count / 2; i++)
		{
			int px = pattern.patternPointsList[pIndex * 2];
			int py = pattern.patternPointsList[(pIndex + 1) * 2 - 1];
			int yy = (leftIndex + Mathf.Abs(px)) * ((px >= 0) ? 1 : -1);
			int xx = (topIndex + Mathf.Abs(py)) * ((py >= 0) ? 1 : -1);

			// Any used target cell, filled or blank, restarts placement with new offsets.
			if (SlotIsAlreadyUsed(Mathf.Abs(xx), Mathf.Abs(yy)))
			{
				SetBigPattern(pattern);
				return;
			}
			slotsPoints.Add(new Vector2(xx, yy));
			pIndex++;

			// Only filled cells, with both coordinates non-negative, check their eight neighbours;
			// cells to blank may border anything.
			if (slotsPoints[i].x >= 0 && slotsPoints[i].y >= 0)
			{
				int[] dX = new[] {-1, -1, -1, 0, 0, 1, 1, 1};
				int[] dY = new[] {-1, 0, 1, -1, 1, -1, 0, 1};
				for (int j = 0; j < dX.Length; j++)
				{
					Vector2 point = new Vector2(slotsPoints[i].x + dX[j], slotsPoints[i].y + dY[j]);
					// Neighbours outside the grid are ignored.
					if (point.x >= 0 && point.y >= 0 && point.x < GameManView.size && point.y < GameManView.size  &&
					    !SlotCanBorder((int)point.x, (int)point.y, pattern))
					{
						SetBigPattern(pattern);
						return;
					}
				}
			}
		}
		
		// Slots are written only after every cell passed, so a rejected attempt leaves the matrix
		// untouched.
		for (int i = 0; i < slotsPoints.Count; i++)
		{
			if(slotsPoints[i].x < 0 || slotsPoints[i].y < 0)
				SetSlotEmpty((int) Mathf.Abs(slotsPoints[i].x), (int) Mathf.Abs(slotsPoints[i].y));
			else
				SetSlotToPattern((int) slotsPoints[i].x, (int) slotsPoints[i].y, pattern);
		}
	}

	
	
	public void SetCoins()
	{
		// Coin patterns start at index countOfPatterns, after the shaped ones.
		for (int i = patternManager.countOfPatterns; i < _activePatterns.Count; i++)
		{
			int countOfTimes = 0;
			
		 	while (true)
			{
				// Up to 49 random picks per coin; if all hit used slots, the loop gives up and
				// that coin gets no slot.
				if (++countOfTimes < 50)
				{
					int xx = Random.Range(0, GameManView.size);
					int yy = Random.Range(0, GameManView.size);
					if (SlotIsAlreadyUsed(xx, yy))
						continue;
					else 
						SetSlotToPattern(xx, yy, _activePatterns[i]);
				}
				break;
			}
		}
	}

	public void OnAllPatternsSet()
	{
		for (int i = 0; i < _gameManView.slots.Count; i++)
		{
			// Leftover free cells become Empty so no slot stays Undefined once the board is shown.
			if (_gameManView.slots[i].currentItem == GameManSlot.Item.Undefined)
			{
				_gameManView.slots[i].currentItem = GameManSlot.Item.Empty;
			}
		}
		_gameManView.SetupTopPanel(_activePatterns);
	}

	public void InitPatterns()
	{
		if (!Progress.tutorial.isGameMan)
			return;
		int refreshCount = _mapRefreshCount;
		for (int i = 0; i < patternManager.countOfPatterns; i++)
		{
			SetBigPattern(_activePatterns[i]);
			// A rebuild during placement has already placed every pattern and coin.
			if (_mapRefreshCount != refreshCount)
				return;
		}
		SetCoins();
		OnAllPatternsSet();
	}

	private void GenerateTutorial()
	{
		// Fixed (x, y) layout: Turbo across row 3 at columns 1 to 3, TripleRockets at (0,0),
		// (1,1), (1,2) and (0,2); no coins are placed.
		_activePatterns.Clear();
		foreach (var slot in _gameManView.slots)
			slot.Refresh();
		GameManPattern pattern1 = new GameManPattern(OnPatternCollected);
		GameManPattern pattern2 = new GameManPattern(OnPatternCollected);
		pattern1.currentItem = GameManSlot.Item.Turbo;
		pattern2.currentItem = GameManSlot.Item.TripleRockets;
		SetSlotToPattern(1, 3, pattern1);
		SetSlotToPattern(2, 3, pattern1);
		SetSlotToPattern(3, 3, pattern1);
		
		SetSlotToPattern(0, 0, pattern2);
		SetSlotToPattern(1, 1, pattern2);
		SetSlotToPattern(1, 2, pattern2);
		SetSlotToPattern(0, 2, pattern2);

		
		_activePatterns.Add(pattern1);
		_activePatterns.Add(pattern2);
		
		_gameManView.SetupTopPanel(_activePatterns);
	}
	
	private void SelectRandomPatterns()
	{
		try
		{
			try
			{
				// If this tutorial branch throws, the exception is logged and the random draw
				// below runs instead.
				if (!Progress.tutorial.isGameMan)
				{
					_gameManView.ShowAttemptsPanel();
					GenerateTutorial();
					_gameManView.thisTryTutorial = true;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.Log("GameMan exception 1");
				Debug.Log(e.Message + " : " + e.StackTrace);
			}
			
			try
			{
				List<GameManPatternManager.PatternElement> tmpList = new List<GameManPatternManager.PatternElement>();
				tmpList.AddRange(patternManager.patternElements);
			
				List<GameManPatternManager.PatternElement> tmpActiveList = new List<GameManPatternManager.PatternElement>();

				for (int i = 0; i < tmpList.Count; i++)
				{
					// Only the first Revive entry is dropped, and only when the player already
					// holds a revive boost.
					if (tmpList[i].currentItem == GameManSlot.Item.Revive && Progress.game.boostRevive > 0)
					{
						tmpList.Remove(tmpList[i]);
						break;
					}
				}

				float silverKeyFactor = 1f;
				float goldenKeyFactor = 1f;
				if (Progress.Player.boughtSuits["BoyScout"] ||
				    Progress.Player.boughtSuits["Tank"])
				{
					// The SilverKey weight is halved for this draw only.
					silverKeyFactor = 0.5f;
				}

				if (Progress.Player.boughtSuits["UltraForce"] ||
				    Progress.Player.boughtSuits["Rasta"])
				{
					goldenKeyFactor = 0.5f;
				}
			
				// Each pass turns the remaining weights into cumulative percentages and picks one
				// element with a roll from 0 to 99, removing it so no item repeats. Example:
				// weights 50, 30 and 20 give bounds 50, 80 and 100, so a roll of 65 picks the
				// second; with the 50 halved to 25 for SilverKey, bounds become about 33, 73 and
				// 100.
				for (int j = 0; j < patternManager.countOfPatterns; j++)
				{
					int countOfElements = tmpList.Count;
					List<float> valueList = new List<float>();
					float max = 0;
					int i;
					for (i = 0; i < countOfElements; i++)
					{
						float weight = tmpList[i].percentOfAppear;
						if (tmpList[i].currentItem == GameManSlot.Item.SilverKey)
							weight *= silverKeyFactor;
						if (tmpList[i].currentItem == GameManSlot.Item.GoldenKey)
							weight *= goldenKeyFactor;
						valueList.Add(weight);
						max += valueList[i];
					}

					for (i = 0; i < valueList.Count; i++)
					{
						valueList[i] = ((valueList[i] / max) * 100) + (i <= 0 ? 0 : valueList[i - 1]);
					}

					int randomValue = Random.Range(0, 100);

					for (i = 0; i < valueList.Count; i++)
					{
						float prevValue = i != 0 ? valueList[i - 1] : 0;
						float curValue = valueList[i];

						// Both ends are inclusive, so a roll equal to a bound picks the earlier
						// element.
						if (randomValue >= prevValue && randomValue <= curValue)
						{
							tmpActiveList.Add(tmpList[i]);
							tmpList.Remove(tmpList[i]);
							break;
						}
					}
				}

				CreateActivePatterns(tmpActiveList);			
				
			}
			catch (Exception e)
			{
				Debug.Log("GameMan exception 2");
				Debug.Log(e.Message + " : " + e.StackTrace);
			}
		}
		catch (Exception e)
		{
			Debug.Log("GameMan exception");
			Debug.Log(e.Message + " : " + e.StackTrace);
		}
	}

	private void CreateActivePatterns(List<GameManPatternManager.PatternElement> tmpActiveList)
	{
		List<GameManSlot.Item> allCoins = new List<GameManSlot.Item>();
		for (int i = 0; i < Enum.GetValues(typeof(GameManSlot.Item)).Length; i++)
		{
			var item = Enum.GetValues(typeof(GameManSlot.Item)).GetValue(i);
			if (item.ToString().IndexOf("Coin", StringComparison.Ordinal) != -1)
			{
				allCoins.Add((GameManSlot.Item)item);
			}
		}
		
		// countsOfCoins[i] gives how many single-cell patterns of the i-th coin item, in
		// Enum.GetValues order, are appended after the drawn shapes.
		for (int i = 0; i < patternManager.countsOfCoins.Length; i++)
		{
			int countOfOneCoins = patternManager.countsOfCoins[i];
			GameManSlot.Item currentItem = allCoins[i];
			for (int j = 0; j < countOfOneCoins; j++)
			{
				GameManPatternManager.PatternElement p = new GameManPatternManager.PatternElement();
				p.currentItem = currentItem;
				// A coin is one filled cell at the origin.
				p.matrix[0] = true;
				tmpActiveList.Add(p);
			}
		}

		
		int rows = GameManPatternManager.PatternElement.rows;
		int cols = GameManPatternManager.PatternElement.cols;

		for (int i = 0; i < tmpActiveList.Count; i++)
		{
			GameManPattern newItem = new GameManPattern(OnPatternCollected);
			newItem.currentItem = tmpActiveList[i].currentItem;
			bool[] matrix = tmpActiveList[i].matrix;
			for (int j = 0; j < matrix.Length; j++)
			{
				
				var ct = newItem.currentItem;
				// Coin patterns keep only their first cell.
				if (ct.ToString().IndexOf("Coin", StringComparison.Ordinal) != -1 && j > 0)
				{
					break;
				}
				
				// Row-major layout: with 3 columns, index 4 is row 1, column 1.
				int row = j / cols;
				int col = j - row * cols;
				// Rows past the last filled row and columns past the last filled column are
				// skipped, so points cover only the filled bounding box.
				if (row > tmpActiveList[i].MaxRow())
				{
					break;
				}

				if (col > tmpActiveList[i].MaxCol())
				{
					continue;
				}
				
				if (matrix[j])
				{
					newItem.patternPointsList.Add(row);
					newItem.patternPointsList.Add(col);
				}
				else if (row != 0 || col != 0)
				{
					// Unfilled cells inside the box are stored negated; the origin is skipped
					// because negating 0 cannot mark it.
					newItem.patternPointsList.Add(-row);
					newItem.patternPointsList.Add(-col);
				}
			}
			_activePatterns.Add(newItem);
		}
	}

	public void RefreshGame()
	{
		RefreshMap();
		// Attempts restart at 10 here, while Init uses _startAttempts.
		_attempts = 10;
		_rewards.Clear();
		_currentGamePhase = GamePhase.PrePlay;
		_boughtMoreAttempts = false;
		OnCountOfAttemptsChanged(_attempts);
	}

	public void OnMoreAttemptBought()
	{
		Audio.PlayAction(Audio.Action.OnBuyGameMan);
		AddAttempts(_attemptsToBuy);
		_boughtMoreAttempts = true;
		_currentGamePhase = GamePhase.Play;
	}

	public void OnCloseGameClick()
	{
		// In PrePlay the game closes without the confirm window and without recording the play
		// time.
		if (_currentGamePhase == GamePhase.PrePlay)
		{
			LeaveGame(false);
		}
		else
		{
			_gameManView.OpenConfirmWindow();
		}
	}

    public void LeaveGame(bool fromGame=true)
    {
        FindObjectOfType<CoinsAnimation>().StopMusic();
	    // Only leaving from a played round stores lastGameManPlayedDate.
	    if (fromGame)
		    SetTime();
	    _gameManView.CloseGame();
    }

    public void ChangePhaseToPlay()
    {
	    _currentGamePhase = GamePhase.Play;
    }

}
