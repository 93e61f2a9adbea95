/*
 * Declares four serializable value structs whose public fields give the shape that Unity's
 * serializer and JsonUtility read and write; none of them holds any logic.
 */
using System;
using UnityEngine;

[Serializable]
public struct GeneralData {
    public string id;
    public string name;
    public string description;
    public bool hidden;
    public string linkedId;
}

[Serializable]
public struct MediaData {
    public string title;
    public string text;
    public string image;
    public string video;
    public string sound;
}

[Serializable]
public struct SceneData {
    public bool showIntro;
    public string icon;
    public string background;
    public string sound;
}

[Serializable]
public struct HelpData {
    public string phoneNumber;
    /// <summary>
    /// Penalties are whole-point ints, and the struct applies no range of its own to them.
    /// </summary>
    public int phoneScorePenalty;
    public int compassScorePenalty;
    public int revealMapScorePenalty;
}
