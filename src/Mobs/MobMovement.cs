/*
 * Base for mob movement that builds behaviour-tree nodes under a parallel node. The default adds
 * only an empty loop node.
 */
using Common.BehaviourTrees;

namespace Mobs
{
	public abstract class MobMovement
	{
		protected MobMovement()
		{
		}

		public virtual void ConstructLogic(Mob mob, ParallelNode topNode)
		{
			var loopNode = new LoopNode();
			topNode.Add(loopNode);
		}
	}
}
