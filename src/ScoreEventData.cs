/*
 * Info shows message with <br> turned into newlines and opens urlLink from its second button.
 */
using UnityEngine;

public class ScoreEventData
{
    public int score;
    public string message;
    public string urlLink;

    public ScoreEventData()
    {

    }
}
