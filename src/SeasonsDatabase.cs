/*
 * ScriptableObject holding season data behind a static Data accessor. Initialize must be called on
 * an instance before Data is read, because the accessor goes through the static instance.
 */
using UnityEngine;

public class SeasonsDatabase : ScriptableObject
{
	private static SeasonsDatabase instance = null;

	public static SeasonsData Data { get { return instance.data; } private set { instance.data = value; } }

	public SeasonsData data;

	[System.Serializable]
	public class SeasonsData
	{
		public LevelLoading.Season[] Seasons;
	}

	public void Initialize()
	{
		instance = this;
	}
}
