/*
 * Plain data holders for what a point of interest asks the player to do: a question with its
 * scoring rules, explanation media, camera capture, AR video and puzzle settings. InteractionData
 * groups one instance of each kind, but its constructor leaves all five null, so callers must
 * assign or check the ones they use. QuestionData and ExplanationData start with empty lists
 * rather than null lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestionData
{
    public string question;
    public List<string> answerList;
    public string solution;
    public int solutionMargin;
    public bool canRetry;
    public bool givesScore;
    public int scoreSuccess;
    public int scoreFailure;
    public int scoreRetryFailure;
    public int scoreSkip;

    public QuestionData() 
    {
        answerList = new List<string>();
    }
}

public class ExplanationData
{
    public List<MediaData> mediaList;

    public ExplanationData() 
    {
        mediaList = new List<MediaData>();
    }
}

public class VideoCameraData
{
    public bool useFrontCamera;
    public bool takePicture;
    public string overlayImage;

    public VideoCameraData() 
    {
    }
}

public class ARVideoCameraData
{
    public string greenMovie;
    public string greenColor;
    public int horizontalDegree;
    public int verticalDegree;
    public float distanceFactor;
    public float scaleFactor;

    public ARVideoCameraData() 
    {
    }
}

public class PuzzleData
{
    public string image;
    public bool givesScore;
    public int scoreSuccess;
    public int scoreSkip;

    public PuzzleData() 
    {
    }
}

/// <summary>
/// Only the parts a given interaction needs are expected to be filled; the rest stay null.
/// </summary>
public class InteractionData
{
    public QuestionData questionData;
    public ExplanationData explanationData;
    public VideoCameraData videoCameraData;
    public ARVideoCameraData arVideoCameraData;
    public PuzzleData puzzleData;

    public InteractionData() 
    {
    }
}
