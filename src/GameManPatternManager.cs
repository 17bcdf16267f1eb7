/*
 * Holds Inspector data for the pattern draw: weighted shape entries, coin counts per coin item,
 * and how many shaped patterns a round uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameManPatternManager : MonoBehaviour
{
	[Serializable]
	public class PatternElement
	{
		public float percentOfAppear;
		public GameManSlot.Item currentItem;
		public int x;
		public int y;
		public static int rows = 2;
		public static int cols = 3;
		/// <summary>
		/// Row-major grid: index i is row i / cols, column i % cols, so index 5 is row 1, column 2.
		/// </summary>
		public bool[] matrix = new bool[rows * cols];

		public int MaxRow()
		{
			int result = 0;
			for (int i = 0; i < matrix.Length; i++)
			{
				if (matrix[i])
				{
					// The last filled cell in index order sets the highest row.
					result = i / cols;
				}
			}
			return result;
		}
		
		public int MaxCol()
		{
			int result = 0;
			for (int i = 0; i < matrix.Length; i++)
			{
				int row = i / cols;
				int col = i - row * cols;
				if (matrix[i] && col > result)
				{
					result = col;
				}
			}
			return result;
		}
	}

	public List<PatternElement> patternElements;
	public int[] countsOfCoins;
	public int countOfCoins;
	public int countOfPatterns;
	
	private void OnEnable()
	{
	}

	private void Update()
	{
	}
}
