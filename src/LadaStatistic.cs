/*
 * Keeps player statistics as static integers in PlayerPrefs, each under its own key with a
 * STATISTIC_ prefix. Every getter returns 0 for a key that was never set, and setters write the
 * value straight through with no bounds checks; MaxScores is stored like the others, and nothing
 * here compares it with Scores.
 */
using UnityEngine;

public class LadaStatistic
{
	private const string STATISTIC = "STATISTIC_";

	/// <summary>
	/// Each property reads or writes PlayerPrefs on every access, so a read after a set in the same
	/// session returns the new value.
	/// </summary>
	public static int Scores
	{
		get
		{
			return PlayerPrefs.GetInt("STATISTIC_Scores", 0);
		}
		set
		{
			PlayerPrefs.SetInt("STATISTIC_Scores", value);
		}
	}

	public static int MaxScores
	{
		get
		{
			return PlayerPrefs.GetInt("STATISTIC_MaxScores", 0);
		}
		set
		{
			PlayerPrefs.SetInt("STATISTIC_MaxScores", value);
		}
	}

	public static int Money
	{
		get
		{
			return PlayerPrefs.GetInt("STATISTIC_Money", 0);
		}
		set
		{
			PlayerPrefs.SetInt("STATISTIC_Money", value);
		}
	}

	public static int RidesCount
	{
		get
		{
			return PlayerPrefs.GetInt("STATISTIC_RidesCount", 0);
		}
		set
		{
			PlayerPrefs.SetInt("STATISTIC_RidesCount", value);
		}
	}

	public static int FinishCount
	{
		get
		{
			return PlayerPrefs.GetInt("STATISTIC_FinishCount", 0);
		}
		set
		{
			PlayerPrefs.SetInt("STATISTIC_FinishCount", value);
		}
	}

	public static int CrushCount
	{
		get
		{
			return PlayerPrefs.GetInt("STATISTIC_CrushCount", 0);
		}
		set
		{
			PlayerPrefs.SetInt("STATISTIC_CrushCount", value);
		}
	}

	public static int CarCount
	{
		get
		{
			return PlayerPrefs.GetInt("STATISTIC_CarCount", 0);
		}
		set
		{
			PlayerPrefs.SetInt("STATISTIC_CarCount", value);
		}
	}
}
