/*
 * Pairs a badge type with a number that defaults to 1.
 */
using UnityEngine;

public struct IconBadgeSettings {
	public IconBadgeType type;
	public int number;
	
	public IconBadgeSettings(IconBadgeType type, int number = 1) {
		this.type = type;
		this.number = number;
	}
}
