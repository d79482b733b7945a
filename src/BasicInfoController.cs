/*
 * Shows a smoothed frame rate in the sibling UI Text each frame, but only for admins; other
 * players see an empty string.
 */
using UnityEngine;


public class BasicInfoController : MonoBehaviour
{
    public float FPS = 0;
    float TimeAcc = 0;

    string GetDisplayText()
    {
        if (!GameManager.Instance.IsAdmin)
        {
            return string.Empty;
        }

        var text = new System.Text.StringBuilder();
        text.Append("FPS: ");
        text.Append(Mathf.RoundToInt(FPS));
        return text.ToString();
    }

    void UpdateStats()
    {
        TimeAcc += Time.deltaTime;
        
        // fps
        var fps = 1.0f / Time.deltaTime;
        // This is an exponential average weighted by frame time. At 60 FPS each new sample gets
        // about 1.7 percent weight, so spikes fade over roughly a second.
        FPS = FPS * (1 - Time.deltaTime) + fps * Time.deltaTime;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateStats();

        gameObject.GetComponent<UnityEngine.UI.Text>().text = GetDisplayText();
    }
}
