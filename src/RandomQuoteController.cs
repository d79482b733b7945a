/*
 * Picks one quote from a fixed static list at Awake and shows it in a text element and a shadow
 * copy. A coroutine fades both in from transparent over DelayFade seconds, holds for Delay
 * seconds, and then fades them out over the same time. Update rewrites the same string into both
 * elements every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public class RandomQuoteController : MonoBehaviour
{
    /// <summary>
    /// The list is shared by all instances, and any entry added here can be chosen at random with
    /// no other change.
    /// </summary>
    public static List<RandomQuote> QuoteBase = new List<RandomQuote>() {
      new RandomQuote ("In preparing for battle I have always found that plans are useless, but planning is indispensable.", "Dwight D. Eisenhower"),
      new RandomQuote ("If the tanks succeed, then victory follows.", "Heinz Guderian"),
      new RandomQuote ("Nobody ever defended anything successfully, there is only attack and attack and attack some more.", "George S. Patton"),
      new RandomQuote ("Don't tell people how to do things, tell them what to do and let them surprise you with their results.", "George S. Patton"),
      new RandomQuote ("Battle is an orgy of disorder.", "George S. Patton"),
      new RandomQuote ("The engine of the tank is a weapon just as the main-gun.", "Heinz Guderian"),
      new RandomQuote ("You hit somebody with your fist and not with your fingers spread.", "Heinz Guderian"),
      new RandomQuote ("Don't fight a battle if you don't gain anything by winning.", "Erwin Rommel"),
      new RandomQuote ("Every soldier must know, before he goes into battle, how the little battle he is to fight fits into the larger picture, and how the success of his fighting will influence the battle as a whole.", "Bernard Law Montgomery"),
      new RandomQuote ("Leadership is intangible, and therefore no weapon ever designed can replace it.", "Omar N. Bradley"),
      new RandomQuote ("We are not here to laugh.", "Charles de Gaulle"),
      new RandomQuote ("There is no substitute for victory.", "Douglas MacArthur"),
      new RandomQuote ("War is not only a matter of equipment, artillery, group troops or air force; it is largely a matter of spirit, or morale.", "Chiang Kai-shek"),
      new RandomQuote ("The final outcome of a war is often determined by the degree of initiative shown on each side.", "Chiang Kai-shek"),
      new RandomQuote ("The longer the battle lasts the more force we'll have to use!", "Georgy Zhukov"),
    };

    public RandomQuote RandomQuote;

    /// <summary>
    /// Shadow is given the same string as Text and follows the same fade.
    /// </summary>
    public Text Text, Shadow;

    /// <summary>
    /// Delay is the hold time at full visibility, and DelayFade is the length of each fade, both in
    /// seconds.
    /// </summary>
    public float Delay = 5, DelayFade = 5;

    string GetQuoteText()
    {
        // Five spaces separate the quoted text from the author name.
        return "\"" + RandomQuote.Quote + "\"     " + RandomQuote.Author;
    }

    void UpdateText()
    {
        var str = GetQuoteText();
        Text.text = str;
        Shadow.text = str;
    }

    void Update()
    {
        UpdateText();
    }

    IEnumerator FadeAway()
    {
        // Alpha starts at zero so the quote is invisible before the first fade step.
        Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, 0);
        Shadow.color = new Color(Shadow.color.r, Shadow.color.g, Shadow.color.b, 0);

        float amount = 0;
        while (amount < 0.99f)
        {
            // Alpha rises by frame time divided by DelayFade. With DelayFade 5 at 60 FPS, each
            // frame adds about 0.0033, so the fade takes roughly 300 frames.
            amount = Mathf.Min(1, amount + Time.deltaTime / DelayFade);
            Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, amount);
            Shadow.color = new Color(Shadow.color.r, Shadow.color.g, Shadow.color.b, amount);
            yield return new WaitForEndOfFrame();
        }
        Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, 1);
        yield return new WaitForSeconds(Delay);

        while (amount > 0.01f)
        {
            // The fade-out mirrors the fade-in, counting down from the current alpha until it is
            // at or below 0.01.
            amount = Mathf.Max(0, amount - Time.deltaTime / DelayFade);
            Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, amount);
            Shadow.color = new Color(Shadow.color.r, Shadow.color.g, Shadow.color.b, amount);
            yield return new WaitForEndOfFrame();
        }
        // Both elements end at exactly zero, because the loop can stop just above it.
        Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, 0);
        Shadow.color = new Color(Shadow.color.r, Shadow.color.g, Shadow.color.b, 0);
    }

    // Use this for initialization
    void Awake()
    {
        System.Random rnd = new System.Random();
        // Next returns a non-negative int, so the modulo gives a valid index into a non-empty
        // list.
        RandomQuote = QuoteBase[rnd.Next() % QuoteBase.Count];
        StartCoroutine(FadeAway());
    }
}
