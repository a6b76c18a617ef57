/*
 * Inspector settings for a mob turning its head toward the player.
 */
using UnityEngine;

namespace Mobs
{
	[System.Serializable]
	public class MobLookConfig
	{
		public bool looksAtPlayer;
		public Transform headTransform;
		public bool hasHead = true;

		public float lookingSpeed = 5;
		public float minDotToLook = 0.1f;
	}
}
