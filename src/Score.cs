/*
 * Scores answers for one game mode. Correct answers add a base amount scaled by a streak
 * multiplier, and wrong answers subtract a penalty and reset the streak. PushBest merges the final
 * score into a five-entry high-score table. That table is stored in PlayerPrefs under keys built
 * from GamePrefix, GameMode and an index, so both names must be set before any of those calls.
 */
using System.Collections.Generic;
using UnityEngine;

//Scoring process

[System.Serializable]
public class Score
{
	public const int RecordsNumber = 5;
    public string GamePrefix;

	public float BasicAdd = 50.0f;
	public float BasicPenalty = 0.0f;
	public float BasicMultiplier = 1.0f;
	public float MultiplierInc = 0.25f;
	public float MaxMultiplier = 4.0f;
	public int MultiplierThreshold = 5;

    /// <summary>
    /// Counts consecutive correct answers and is reset by Wrong and Reset.
    /// </summary>
    private float nCorrectInARow = 0;

    public string GameMode { get; set; }

    public float Value { get; private set; }
    /// <summary>
    /// Rounds up, so 12.1 becomes 13.
    /// </summary>
    public int IntValue { get { return Mathf.CeilToInt(Value); } }

    public float Multiplier { get; private set; }

    private List<int> bestScores = new List<int>();
    public List<int> BestScores { get { return bestScores; } }

    private float curAdd, curPenalty;

    private const string EternalHighScore = "EternalHighScore";
    private const string WeekHighScore = "WeekHighScore";

    public Score()
    {
        Reset();
    }


    public void Reset()
	{
		Value = 0.0f;
		ResetMultiplier();
		nCorrectInARow = 0;

        curAdd = BasicAdd;
        curPenalty = BasicPenalty;
	}

	public void Correct()
	{
        nCorrectInARow++;
        RecalcMultiplier();
        // The multiplier is applied before adding, so the sixth correct answer in a row with
        // defaults already earns 50 × 1.25 = 62.5.
        ApplyMultiplier();

        Value += curAdd;
	}

	public void Wrong()
	{
        nCorrectInARow = 0;
        Value -= curPenalty;

        // curAdd keeps its last value until the next Correct recomputes it.
        ResetMultiplier();
    }

    void ApplyMultiplier()
    {
        curAdd = (BasicAdd * Multiplier);
    }

    void ResetMultiplier()
    {
        Multiplier = BasicMultiplier;
    }

	void RecalcMultiplier()
	{
        SimpleMult();
    }

    void SimpleMult()
    {
        // With defaults, the fifth correct answer gives 1.0, the sixth 1.25, and the seventeenth
        // 4.0. Growth stops at MaxMultiplier.
        if (nCorrectInARow >= MultiplierThreshold && Multiplier <= MaxMultiplier)
        {
            Multiplier = Mathf.Min(BasicMultiplier + (nCorrectInARow - MultiplierThreshold) * MultiplierInc, MaxMultiplier);
        }
    }

    void CheckPrefix()
    {
        // Only an empty string is rejected; null is not.
        if (GamePrefix == string.Empty)
        {
            throw new System.ArgumentException("Empty game prefix!");
        }

        if (GameMode == string.Empty)
        {
            throw new System.ArgumentException("Empty game mode!");
        }
    }

	public void ReadBestScores()
	{
        CheckPrefix();

        bestScores = new List<int>(RecordsNumber);

		for (int i = 0; i < RecordsNumber; ++i)
		{
			int value = PlayerPrefs.GetInt(this.GamePrefix + this.GameMode + EternalHighScore + i, 0);
			bestScores.Add(value);
		}
	}

    public float GetBest()
    {
        CheckPrefix();

        return PlayerPrefs.GetInt(this.GamePrefix + this.GameMode + EternalHighScore + 0, 0);
    }

    public bool PushBest()
	{
		// Reloads the table first, so the comparison always uses the stored scores.
		ReadBestScores();

		if (this.IntValue > bestScores[0])
		{
			bestScores.Insert(0, this.IntValue);
			bestScores.RemoveAt(bestScores.Count - 1);
			SaveScores();

			return true;
		}

		// A tie does not enter. For example, with [100, 80, 60, 0, 0] and a score of 70, the table
		// becomes [100, 80, 70, 60, 0] and the method returns false.
		for (int i = 1; i < RecordsNumber; ++i)
		{
			if (this.IntValue > bestScores[i])
			{
				bestScores.Insert(i, this.IntValue);
				bestScores.RemoveAt(bestScores.Count - 1);
				break;
			}
		}

		SaveScores();

		return false;
	}

    void SaveScores()
    {
        // Pads to five entries so the save loop can index every slot.
        while (bestScores.Count < RecordsNumber)
        {
            bestScores.Add(0);
        }

        for (int i = 0; i < RecordsNumber; ++i)
        {
            PlayerPrefs.SetInt(this.GamePrefix + this.GameMode + EternalHighScore + i, bestScores[i]);
        }
    }

    public float GetWeekBest()
    {
        CheckPrefix();

        return 0.0f;
    }
}
