/*
 * When gameplay ends, sets the banner text and color from the result and shows the banner, which
 * Awake hides at load. A null winner means stalemate. In sandbox play the winning side is named.
 * In campaign play the winner is compared with the player's campaign team.
 */
using UnityEngine;
using UnityEngine.UI;

public class BannerOnWinning : MonoBehaviour, ITrumpListener {
    public GameObject Banner;
    public GameObject BannerText;

    void ITrumpListener.OnGamePlayEnded(GamePlayStats stats) {
        GameManager mgr = GameManager.Instance;
        Text text = BannerText.GetComponent<Text>();

        if (stats.Winner == null) {
            text.text = "Stalemate :(";
            text.color = Color.gray;
            Banner.SetActive(true);
        } else if (mgr.PlayState == PlayState.Sandbox) {
            if (stats.Winner.Value == GameTeam.TeamRed) {
                text.text = "Soviet victory!";
                text.color = Color.red;
            } else {
                text.text = "German victory!";
                text.color = Color.blue;
            }
        } else {
            if (stats.Winner.Value == mgr.CampaignState.Team) {
                // Only a win on the level equal to CampaignLevelCount shows the completion
                // message; a win on any other level shows the plain victory text.
                if (mgr.CampaignState.CurrentLevel == GameManager.CampaignLevelCount) {
                    text.text = "Congrats! You completed pre-alpha!";
                    text.color = Color.yellow;
                } else {
                    text.text = "Victory!";
                    text.color = Color.blue;
                }
            } else {
                text.text = "Defeat :(";
                text.color = Color.red;
            }
        }

        Banner.SetActive(true);
    }

    /// <summary>
    /// Hidden at load so the banner stays out of view until OnGamePlayEnded activates it.
    /// </summary>
    private void Awake() {
        Banner.SetActive(false);
    }
}
