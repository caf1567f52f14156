/*
 * Serializable record that pairs a package type with its list of powerups.
 */
using UnityEngine;

[System.Serializable]
public class PowerupPackage{
	public bool superSpeedIfAlone;
	public PowerupPackageTypes type;
	public PowerupTypes[] powerups;
}
