/*
 * Save hook whose chunk index follows the object's current position, and which registers itself
 * with its module.
 */
using UnityEngine;
using WorldGenerator;

public class SaveTransform : AbstractSaveTransform
{
    public override IVector3Index chunkIndex
    {
        // Recomputed on every read from the current position and the chunk size, so it follows the
        // object as it moves.
        get { return ChunkIndex.GetFromPosition(transform.position, WorldSupervisor.instance.worldConfig.sizeOfChunk); }
    }

    public void Register()
    {
        module.Register(this);
    }

    public void Unregister()
    {
        module.Unregister(this);
    }
}
