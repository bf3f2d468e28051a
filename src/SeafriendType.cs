/*
 * Builds sea-friend ids from a season letter code followed by a number derived from the level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SeafriendType
{
	public static string GetSeafriendId(int season, int level)
	{
		// Computes (level+1)/10 with integer division: level 9 gives 1, level 19 gives 2, and
		// levels 0 to 8 give 0. An empty id comes only from a level of -11 or lower.
		int levelNumber = GetNumberByLevel(level);

		if (levelNumber >= 0)
		{
			string seasonLetter = GetLetterBySeason(season);

			return seasonLetter + levelNumber.ToString();
		}

		return string.Empty;
	}

	private static string GetLetterBySeason(int season)
	{
		// Seasons 0-25 map to a-z, 26-51 to aa-az and 52-77 to ba-bz, so season 27 gives "ab". Any
		// season from 78 up falls back to "a".
		var chars = "abcdefghijklmnopqrstuvwxyz".ToCharArray();

		List<string> seasonLetters = new List<string>();

		for (var i = 0; i < chars.Length; i++)
		{
			seasonLetters.Add(chars[i].ToString());
		}

		for (var i = 0; i < chars.Length; i++)
		{
			seasonLetters.Add("a" + chars[i]);
		}

		for (var i = 0; i < chars.Length; i++)
		{
			seasonLetters.Add("b" + chars[i]);
		}

		if (season < seasonLetters.Count)
			return seasonLetters[season];

		return "a";
	}

	private static int GetNumberByLevel(int level)
	{
		return (level + 1) / 10;
	}

}
