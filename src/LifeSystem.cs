using UnityEngine;
using System;

/// <summary>
/// Lives, on the GameManager object beside PlayerData. Losing a life when the lives are full starts
/// a wait; each full wait gives one life back until they are full again. The start of the wait is
/// kept in PlayerPrefs, so the wait goes on while the game is closed and a long absence gives back
/// several lives at once.
/// </summary>
public class LifeSystem : MonoBehaviour
{
	public int maxLives = 5;
	public int secondsPerLife = 1800;

	/// <summary>
	/// Time to the next life as "MM:SS" while lives are short, empty otherwise.
	/// </summary>
	[HideInInspector]
	public string lifeTimer;

	PlayerData playerData;

	void Awake()
	{
		playerData = GetComponent<PlayerData>();
		lifeTimer = string.Empty;
	}

	void Update()
	{
		while(LivesShort() && SecondsWaited() >= secondsPerLife)
		{
			AddLife(true);
		}

		if(LivesShort())
		{
			int secondsLeft = Mathf.CeilToInt((float)(secondsPerLife - SecondsWaited()));
			lifeTimer = (secondsLeft / 60).ToString("00") + ":" + (secondsLeft % 60).ToString("00");
		}
		else
		{
			lifeTimer = string.Empty;
		}
	}

	/// <summary>
	/// Infinite lives are never lost.
	/// </summary>
	public void LoseLife()
	{
		if(playerData.infiniteLives || playerData.lives == 0)
			return;

		if(playerData.lives >= maxLives)
			SetRegainStart(DateTime.UtcNow);

		playerData.lives -= 1;
		playerData.Save();
	}

	/// <summary>
	/// fromTimer is true for the life that the wait gives back: the next wait then starts where
	/// this one ended. A bought life (false) leaves the running wait as it is. Lives never go above
	/// maxLives, and the wait stops once they are full.
	/// </summary>
	public void AddLife(bool fromTimer)
	{
		if(playerData.lives >= maxLives)
			return;

		playerData.lives += 1;

		if(playerData.lives >= maxLives)
		{
			PlayerPrefs.SetString("lifeRegainStart", string.Empty);
		}
		else if(fromTimer)
		{
			SetRegainStart(GetRegainStart().AddSeconds(secondsPerLife));
		}

		if(fromTimer)
			playerData.Save();
	}

	bool LivesShort()
	{
		return !playerData.infiniteLives && playerData.lives < maxLives;
	}

	double SecondsWaited()
	{
		return (DateTime.UtcNow - GetRegainStart()).TotalSeconds;
	}

	/// <summary>
	/// Lives that are short with no wait stored (lives saved without one) start a wait now.
	/// </summary>
	DateTime GetRegainStart()
	{
		string stored = PlayerPrefs.GetString("lifeRegainStart", string.Empty);
		if(stored == string.Empty)
		{
			DateTime now = DateTime.UtcNow;
			SetRegainStart(now);
			return now;
		}
		return new DateTime(long.Parse(stored), DateTimeKind.Utc);
	}

	void SetRegainStart(DateTime start)
	{
		PlayerPrefs.SetString("lifeRegainStart", start.Ticks.ToString());
	}
}
