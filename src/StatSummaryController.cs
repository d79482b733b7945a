/*
 * Each frame, writes a label and a count: games that ended with no winner when Tie is set,
 * otherwise games Team won.
 */
using UnityEngine.UI;
using UnityEngine;

public class StatSummaryController : MonoBehaviour
{
	public bool Tie;
	
	public GameTeam Team;
	
	Text Text
	{
		get
		{
			return gameObject.GetComponent<Text>();
		}
	}

	void Update()
	{
		var manager = GameManager.Instance;

		var txt = string.Empty;
		// Red is labelled Soviets and Blue Germans. Any other team leaves the label empty.
		if (Tie)
		{
			txt = "Tie: ";
		}
		else if (Team == GameTeam.TeamRed)
		{
			txt = "Soviets: ";
		}
		else if (Team == GameTeam.TeamBlue)
		{
			txt = "Germans: ";
		}

		int count = 0;
		foreach (var stats in manager.CurrentGamePlayStats)
		{
			if (Tie && !stats.Winner.HasValue)
			{
				count++;
			}
			if (!Tie && stats.Winner.HasValue && stats.Winner.Value == Team)
			{
				count++;
			}
		}

		txt += count;

		Text.text = txt;
	}
}
