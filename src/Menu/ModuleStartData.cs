namespace Menu {
    // Data a gameplay module is started or refreshed with.
    public class ModuleStartData {
    }
}
