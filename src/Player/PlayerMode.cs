/*
 * Describes what the HUD shows: which gameplay modules start, with what data, and whether the menu
 * buttons show. The default mode starts no modules and keeps the buttons. The furniture, structure
 * and riding modes each start one module through With. Only riding keeps the menu buttons.
 */
using System.Collections.Generic;
using Menu;
using UnityEngine;

// The modules the HUD shows for what the player is doing, and whether the menu buttons show.
public class PlayerMode {
    public Dictionary<GameplayModules, ModuleStartData> modulesToActivate = new Dictionary<GameplayModules, ModuleStartData>();
    public bool showMenuButtons = true;

    public static PlayerMode GetDefaultMode() {
        return new PlayerMode();
    }

    public static PlayerMode GetFurnitureMode(BaseStructure baseStructure) {
        return With(GameplayModules.FurniturePlacing, new StructureModeData(baseStructure), false);
    }

    public static PlayerMode GetStructureMode(BaseStructure baseStructure) {
        return With(GameplayModules.StructurePlacer, new StructureModeData(baseStructure), false);
    }

    public static PlayerMode GetRidingMode(GameObject mount) {
        return With(GameplayModules.MobRiding, new MobStartData(mount), true);
    }

    static PlayerMode With(GameplayModules module, ModuleStartData data, bool menuButtons) {
        PlayerMode mode = new PlayerMode { showMenuButtons = menuButtons };
        // The indexer sets the entry, so each mode built here holds exactly one module.
        mode.modulesToActivate[module] = data;
        return mode;
    }
}
