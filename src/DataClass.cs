/*
 * Plain value structs filled by Json.getPOIDataArray: a point of interest's GPS position and
 * proximity value, a dialog character, and one discussion line.
 */
using UnityEngine;

public struct GPSData{

	public float latitude;
	public float longitude;
	public float sensibilityProximity;
}

public struct CharacterData{

	public string name;
	public string code;
	public string position;
	public string color;
	public string sound;
}

public struct DiscussionData{
	
	public string code;
	public string text;
	public string animation;
}
