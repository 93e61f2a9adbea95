/*
 * Identifies a track by ID, version and name; a null movieIntro makes Intro go straight to the
 * map, and help starts non-null.
 */
using UnityEngine;

public class TrackData
{
	public string ID;
	public string version;
	public string name;
	public string movieIntro;
    public HelpData help;

    public TrackData() {
        help = new HelpData();
    }
}
