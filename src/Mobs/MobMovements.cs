using Common.BehaviourTrees;
using UnityEngine;

namespace Mobs
{
	/// <summary>
	/// Walks to random points around the mob's home, one after another.
	/// </summary>
	public class MovementWander : MobMovement
	{
		public float range = 5f;
		private Vector3? target;

		public MovementWander()
		{
		}

		public override void ConstructLogic(Mob mob, ParallelNode topNode)
		{
			var loopNode = new LoopNode();
			loopNode.Add(new ActionNode(() =>
			{
				if (target == null)
					target = mob.home + new Vector3(Random.Range(-range, range), 0, Random.Range(-range, range));
				var status = mob.MoveTo(target.Value, 0.1f);
				if (status == NodeStatus.Success)
					target = null;
				return status;
			}));
			topNode.Add(loopNode);
		}
	}

	/// <summary>
	/// Walks towards the player once it is within sightRange, until within Mob.FOLLOW_DISTANCE.
	/// </summary>
	public class MovementFollowPlayer : MobMovement
	{
		public float sightRange = 15f;

		public MovementFollowPlayer()
		{
		}

		public override void ConstructLogic(Mob mob, ParallelNode topNode)
		{
			var loopNode = new LoopNode();
			loopNode.Add(new ActionNode(() =>
			{
				var player = WorldSupervisor.instance.GetPlayerPosition();
				if (Vector3.Distance(mob.transform.position, player) > sightRange)
					return NodeStatus.Running;
				return mob.MoveTo(player, Mob.FOLLOW_DISTANCE);
			}));
			topNode.Add(loopNode);
		}
	}
}
