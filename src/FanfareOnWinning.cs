/*
 * When gameplay ends in campaign mode and the winner is the player's team, plays the fanfare clip;
 * sandbox games and stalemates stay silent.
 */
using UnityEngine;

public class FanfareOnWinning : MonoBehaviour, ITrumpListener {
    public AudioClip Fanfare;

    void ITrumpListener.OnGamePlayEnded(GamePlayStats stats) {
        GameManager mgr = GameManager.Instance;
        if (mgr.PlayState == PlayState.Campaign &&
            stats.Winner != null &&
            stats.Winner.Value == mgr.CampaignState.Team) {
            AudioManager.Instance.PlayClip(Fanfare);
        }
    }
}
