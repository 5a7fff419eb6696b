/*
 * Looks up main-menu sprites by name in a list filled in the inspector; a failed lookup logs an
 * error and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MiscSpriteVO
{
	public string name;
	public Sprite sprite;

	/// <summary>
	/// Returns the sprite only on an exact name match, otherwise null; the library's lookup
	/// compares names itself and does not call this.
	/// </summary>
	public Sprite GetSpriteWithName(string argName)
	{
		if(argName == name)
		{ return sprite; }

		return null;
	}
}

public class CNMiscSpriteLib : MonoBehaviour
{

	[Header("MainMenu")]
	public List<MiscSpriteVO> mainMenuSpritesList;

	public Sprite GetMainMenuSpriteWithName(string argName)
	{
		return GetSpriteWithListAndName(mainMenuSpritesList,argName);
	}

	private Sprite GetSpriteWithListAndName(List<MiscSpriteVO> sList, string argName)
	{
		// Linear scan where the first entry whose name equals argName wins, so a duplicate name
		// hides later entries.
		for (int i = 0; i < sList.Count; i++) 
		{
			if(string.Equals(argName, sList[i].name))
			{ return sList[i].sprite; }
		}
		Debug.LogError("Shop Sprite Lib Can't find sprite!!!");
		return null;
	}
}
