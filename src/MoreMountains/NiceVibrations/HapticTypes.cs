using UnityEngine;

namespace MoreMountains.NiceVibrations
{
	/// <summary>
	/// The different haptic types available
	/// </summary>
	public enum HapticTypes
	{
		/// <summary>
		/// Values follow declaration order from 0, so Selection is 0 and HeavyImpact is 6.
		/// </summary>
		Selection,
		Success,
		Warning,
		Failure,
		LightImpact,
		MediumImpact,
		HeavyImpact
	}
}
