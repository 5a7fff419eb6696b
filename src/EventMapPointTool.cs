/*
 * Holds a save path and a file name as editable strings on a scene component.
 */
using UnityEngine;

public class EventMapPointTool: MonoBehaviour
{
	public string savePath = "/_Events/_Map Points Tool";
	public string filename = "MapPoints";
}
