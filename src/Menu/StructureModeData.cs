namespace Menu
{
    /// <summary>
    /// Start data of the two placing modules: the catalog item being placed.
    /// </summary>
    public class StructureModeData : ModuleStartData {
        public BaseStructure baseStructure;

        public StructureModeData(BaseStructure baseStructure = null) {
            this.baseStructure = baseStructure;
        }
    }
}
