/*
 * Each frame, writes the campaign side and current level into the attached Text, e.g. "Soviet
 * campaign: Level 3". Any team other than TeamBlue shows as the Soviet campaign.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignInfoController : MonoBehaviour {
    private Text Text {
        get { return gameObject.GetComponent<Text>(); }
    }

    private void UpdateInfo() {
        GameManager gm = GameManager.Instance;
        string txt = string.Empty;

        if (gm.CampaignState.Team == GameTeam.TeamBlue) {
            txt = "German campaign";
        } else {
            txt = "Soviet campaign";
        }

        txt += ": Level " + gm.CampaignState.CurrentLevel;

        Text.text = txt;
    }

    private void Update() {
        UpdateInfo();
    }
}
