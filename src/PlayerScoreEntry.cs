/*
 * Shows one leaderboard row. Each setter for rank, name and score stores the value and writes its
 * text into the matching Text, so the Text references must be assigned before any setter runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerScoreEntry : MonoBehaviour
{
    public Text TxtRank, TxtUsername, TxtScore;

    /// <summary>
    /// This is a byte, so ranks run from 0 to 255. The leaderboard passes 1-based positions.
    /// </summary>
    private byte rank;
    public byte Rank
    {
        get
        {
            return rank;
        }

        set
        {
            rank = value;
            TxtRank.text = rank.ToString();
        }
    }

    private string username;
    public string Username
    {
        get
        {
            return username;
        }

        set
        {
            username = value;
            TxtUsername.text = username.ToString();
        }
    }

    private int score;
    public int Score
    {
        get
        {
            return score;
        }

        set
        {
            score = value;
            TxtScore.text = score.ToString();
        }
    }
}
