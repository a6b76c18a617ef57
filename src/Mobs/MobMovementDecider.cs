/*
 * Maps each MobLogic value to a movement type and creates a new movement object on every request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mobs
{
	public static class MobMovementDecider
	{
		public static Dictionary<MobLogic, MobMovement> movements = new Dictionary<MobLogic, MobMovement>()
		{
			{MobLogic.WANDER, new MovementWander()},
			{MobLogic.FOLLOW_PLAYER, new MovementFollowPlayer()},
		};

		public static MobMovement GetMovementForLogic(MobLogic logic)
		{
			if (movements.ContainsKey(logic))
			{
				// Each call creates a new instance of the registered type, so mobs do not share
				// one object. This needs a public parameterless constructor.
				return (MobMovement) Activator.CreateInstance(movements[logic].GetType());
			}
			else
			{
				Debug.LogError("MOB LOGIC NOT FOUND, RETURNING DEFAULT WANDER");
				return new MovementWander();
			}
		}
	}
}
