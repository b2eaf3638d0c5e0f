using UnityEngine;

public class GlobalVars
{
    static int _score;
    /// <summary>
    /// Every assignment writes through to PlayerPrefs under "totalScore"; nothing here reads it
    /// back, so _score starts at zero each run.
    /// </summary>
    public static int score
    {
        get { return _score; }
        // Save the score in the player preferences when its set
        set { _score = value; PlayerPrefs.SetInt("totalScore", _score); }
    }
}
