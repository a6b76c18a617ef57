using Common.BehaviourTrees;
using UnityEngine;

namespace Mobs
{
	public enum MobLogic
	{
		WANDER,
		FOLLOW_PLAYER
	}

	/// <summary>
	/// A spawned mob: ticks the behaviour tree built from its MobInfo.movementLogic, or follows the
	/// player while isFollowingPlayer; a mounted mob is steered by its rider's input.
	/// </summary>
	public class Mob : MonoBehaviour
	{
		public const float FOLLOW_DISTANCE = 2f;

		public MobInstanceData runtimeData;
		public MobInfo info;
		public ChunkIndex chunkIndex;
		/// <summary>
		/// Wandering stays around this point: the placed position, or the spawn position of a pet.
		/// </summary>
		public Vector3 home;
		public bool isFollowingPlayer;

		private ParallelNode logic;
		private Rideable rideable;
		private bool canMove = true;

		public void Init(MobInstanceData data, int lod, ChunkIndex index)
		{
			runtimeData = data;
			chunkIndex = index;
			info = data.ProvideInfo();
			home = transform.position;
			logic = new ParallelNode();
			MobMovementDecider.GetMovementForLogic(info.movementLogic).ConstructLogic(this, logic);
			rideable = GetComponent<Rideable>();
			GetComponent<ModuleOnHover>()?.Init();
			LoadLod(lod);
		}

		void Update()
		{
			if (logic == null)
				return;
			if (rideable != null && rideable.isMounted)
			{
				// The rider steers: the same input that walks the player, along the player's facing.
				var rider = WorldSupervisor.instance.GetPlayerScript();
				var move = rider.inputReader.move;
				transform.position += (rider.transform.forward * move.y + rider.transform.right * move.x) * info.moveSpeed * Time.deltaTime;
			}
			else if (isFollowingPlayer)
				MoveTo(WorldSupervisor.instance.GetPlayerPosition(), FOLLOW_DISTANCE);
			else if (canMove)
				logic.Tick();
		}

		/// <summary>
		/// Steps towards target on the mob's own height; Success once within stopDistance.
		/// </summary>
		public NodeStatus MoveTo(Vector3 target, float stopDistance)
		{
			target.y = transform.position.y;
			if (Vector3.Distance(transform.position, target) <= stopDistance)
				return NodeStatus.Success;
			transform.position = Vector3.MoveTowards(transform.position, target, info.moveSpeed * Time.deltaTime);
			return NodeStatus.Running;
		}

		/// <summary>
		/// Also called before Init, when a pet spawned back is registered to its chunk.
		/// </summary>
		public void LoadLod(int lod)
		{
			foreach (var r in GetComponentsInChildren<Renderer>(true))
				r.enabled = lod <= 3;
		}

		public void Place(Vector3 position, bool animate, Plane terrainPlane)
		{
			transform.position = position;
			transform.rotation = Quaternion.Euler(0, runtimeData.yRot, 0);
			home = position;
		}

		/// <summary>
		/// Without the chunk's collider there is no ground to walk on, so the mob's own logic stops.
		/// </summary>
		public void OnChunkColliderEnable(bool enable)
		{
			canMove = enable;
		}

		public void SwitchFollow()
		{
			isFollowingPlayer = !isFollowingPlayer;
		}
	}
}
