/*
 * Fills a progress bar in several stages with randomly placed stop points, showing a different
 * loading message per stage. The constructor picks each stage's target fill. Each GetFillAmount
 * call either animates toward the current target or, once there, counts down a one-second pause
 * before moving on. The last stage always ends at exactly 1. GetLoadingText reads the current
 * stage, so it follows whatever stage GetFillAmount has reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultistageProgressFunction : IProgressFunction
{
    private float currentFillAmount;

    private float[] stages;
    private float[] stageTs;

    private float progressDuration;
    /// <summary>
    /// Seconds to pause after reaching a stage target before starting the next one; reset to 1
    /// after every advance.
    /// </summary>
    private float cooldown = 1f;

    private int currentStage;
    private int totalStages;

    private ITextSet randomTextGen;

    private MultistageProgressFunction() { }

    public MultistageProgressFunction(float duration, int numberOfStages, ITextSet randomText)
    {
        this.progressDuration = duration;

        this.stages = new float[numberOfStages];
        this.stageTs = new float[numberOfStages];

        this.totalStages = numberOfStages;
        this.randomTextGen = randomText;

        // With 4 stages, step is 0.25 and stage 0's target falls in [0.125, 0.375]. Each jittered
        // target lies in [step*(a+0.5), step*(a+1.5)], so targets never decrease from one stage to
        // the next.
        float step = 1 / (float)numberOfStages;

        for (int a = 0; a < stages.Length; a++)
        {
            if (a < stages.Length - 1)
            {
                stages[a] = step * (a + 1) + Random.Range(-step / 2f, step / 2f);
            }
            else
            {
                stages[a] = step * (a + 1);
            }
        }
    }

    public float GetFillAmount()
    {
        if (currentFillAmount < stages[currentStage])
        {
            // Scaled by totalStages so each stage's own interpolation spans duration/totalStages
            // seconds, keeping total fill time near duration plus the pauses.
            stageTs[currentStage] += (1f / progressDuration) * Time.deltaTime * totalStages;

            if (currentStage == 0)
            {
                currentFillAmount = Mathf.Lerp(0f, stages[currentStage], stageTs[currentStage]);
            }
            else
            {
                currentFillAmount = Mathf.Lerp(stages[currentStage - 1], stages[currentStage], stageTs[currentStage]);
            }
        }
        else if (currentStage < totalStages - 1)
        {
            if (cooldown <= 0f)
            {
                currentStage++;
                cooldown = 1f;
            }
            else
            {
                cooldown -= 1f * Time.deltaTime;
            }
        }

        return (currentFillAmount);
    }

    public string GetLoadingText()
    {
        // The text set must return at least totalStages entries, because the current stage index
        // picks the message.
        List<string> shuffledText = randomTextGen.GetMultipleText(totalStages);

        return shuffledText[currentStage];
    }


}
