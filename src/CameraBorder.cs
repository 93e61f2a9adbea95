/*
 * Draws a cyan wire box in the Scene view outlining the main camera's visible area, centred on
 * this object.
 */
using UnityEngine;

public class CameraBorder : MonoBehaviour
{
	void OnDrawGizmos ()
	{
		// Orthographic size is half the view height, so doubling gives the full height; the width
		// is that height times the aspect ratio.
		float orthographicSize = (Camera.main.orthographicSize*2);
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireCube(transform.position, new Vector3 (orthographicSize * Camera.main.aspect, orthographicSize, 0));
	}
}
