/*
 * Fills one leaderboard row as "rank) name" plus a level text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPanel : MonoBehaviour {
	public Text nameText;
	public Text levelText;

	public void Set(string rank, string n, string l){
		nameText.text = rank + ") " + n;
		levelText.text = l;
	}
}
