/*
 * Supplies loading messages from a fixed list of four. The constructor shuffles the index order
 * once and keeps the first `amount` texts. GetSingleText picks independently each time, so repeats
 * are possible.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomLoadingText : ITextSet
{
    public List<string> texts;
    public List<string> shuffledTexts;

    public RandomLoadingText(int amount)
    {
        texts = new List<string>();
        texts.Add("Building castle...");
        texts.Add("Finding music scores...");
        texts.Add("Mining diamonds...");
        texts.Add("Digging golds...");

        int[] sampleArray = new int[texts.Count];

        for (int a = 0; a < sampleArray.Length; a++)
        {
            sampleArray[a] = a;
        }

        // Shuffling indices rather than strings leaves the original list order intact.
        reshuffle(sampleArray);

        shuffledTexts = new List<string>();

        // amount must not exceed the four texts, or sampleArray[a] goes out of range.
        for (int a = 0; a < amount; a++)
        {
            shuffledTexts.Add(texts[sampleArray[a]]);
        }
    }

    public string GetSingleText()
    {
        int randomIndex = Random.Range(0, texts.Count);
        string randomlyTakenText = texts[randomIndex];

        return randomlyTakenText;
    }

    public List<string> GetMultipleText(int amount)
    {
        return shuffledTexts;
    }

    /// <summary>
    /// In-place Fisher–Yates shuffle: the integer Random.Range excludes its max, so r falls in [t,
    /// length-1] and every order is equally likely.
    /// </summary>
    private void reshuffle(int[] ints)
    {
        for (int t = 0; t < ints.Length; t++)
        {
            int tmp = ints[t];
            int r = Random.Range(t, ints.Length);
            ints[t] = ints[r];
            ints[r] = tmp;
        }
    }
}
