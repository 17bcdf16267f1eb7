/*
 * Groups the slots that share one item for a single pattern. The logic fills slots and
 * patternPointsList; OnSlotOpened checks for closed slots, and once none remain the pattern marks
 * itself collected, notifies its owner through the constructor callback and, for non-coin items,
 * plays staggered collect animations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameManPattern 
{
	public List<GameManSlot> slots;
	private List<bool> _boolMatrix;
	private bool _isOpened;
	/// <summary>
	/// Flat (row, col) pairs; negated pairs mark bounding-box cells to blank.
	/// </summary>
	public List<int> patternPointsList = new List<int>();
	private System.Action<GameManPattern> OnPatternCollectedAct;
	private GameManSlot.Item _currentItem;

	public GameManPattern(System.Action<GameManPattern> onPatternCollectedAct)
	{
		_isOpened = false;
		slots = new List<GameManSlot>();
		OnPatternCollectedAct = onPatternCollectedAct;
	}

	public GameManSlot.Item currentItem
	{
		get { return _currentItem; }
		set { _currentItem = value; }
	}
	
	public void Open()
	{
		_isOpened = true;
		OnPatternCollected();
  }
	
	public bool IsCollected()
	{
		return _isOpened;
	}

	public void OnSlotOpened()
	{
		// Find returns null when every slot is opened, and also when the list is empty.
		var result = slots.Find((GameManSlot slot) => !slot.isOpened);
		if (result == null)
		{
			Open();
		}
	}

	public int MaxX()
	{
		int result = 0;
		// Reads column values from the second pair on; the largest absolute value sets the
		// pattern's width.
		for (int i = 3; i < patternPointsList.Count; i+=2)
		{
			int valAbs = Mathf.Abs(patternPointsList[i]);
			if (valAbs > result)
				result = valAbs;
		}

		return result;
	}
	
	public int MaxY()
	{
		int result = 0;
		for (int i = 2; i < patternPointsList.Count; i+=2)
		{
			int valAbs = Mathf.Abs(patternPointsList[i]);
			if (valAbs > result)
				result = valAbs;
		}

		return result;
	}

	public int MaxRow()
	{
		int result = 0;
		int rows = GameManPatternManager.PatternElement.rows;
		for (int i = 0; i < _boolMatrix.Count; i++)
		{
			if (_boolMatrix[i])
			{
				result = i / rows;
			}
		}
		return result;
	}
	
	public void OnPatternCollected()
	{
		if (OnPatternCollectedAct != null)
		{
			// The owner is notified before any animation starts.
			OnPatternCollectedAct(this);
		}
		var item = currentItem;
		if (item.ToString().IndexOf("Coin", StringComparison.Ordinal) != -1)
		{
			return;
		}
		
		for (int i = 0; i < slots.Count; i++)
		{
			// Each slot starts 0.3 seconds after the previous one, the first at once.
			slots[i].StartCollectedAnim(i * 0.3f, false);
		}
	}
	
	public void ShowSolution()
	{
		float timeStart = 0;
		foreach (var slot in slots)
		{
			// Only closed slots animate, the first after 0.3 seconds.
			if (!slot.isOpened)
				slot.StartSolutionAnim(timeStart += 0.3f);
		}
	}

	public void StartFinishAnim()
	{
	}
	
	public void Refresh()
	{
		// currentItem and patternPointsList are kept; only the slots and collected flag reset.
		slots.Clear();
		_isOpened = false;
	}
}
