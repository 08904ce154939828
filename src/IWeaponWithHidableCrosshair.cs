/*
 * Contract for a weapon whose crosshair visibility can be read and set.
 */
using UnityEngine;

public interface IWeaponWithHidableCrosshair {
	bool crosshairIsVisible{get;set;}
}
