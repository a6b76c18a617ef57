using UnityEngine;

namespace Menu
{
    /// <summary>
    /// The mob a mob panel acts on.
    /// </summary>
    public class MobStartData : ModuleStartData
    {
        public GameObject obj;

        public MobStartData(GameObject obj)
        {
            this.obj = obj;
        }
    }
}
