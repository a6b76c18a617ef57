/*
 * Button handlers that push the bag, pause or catalog state onto the shared state machine.
 */
using Common.Managers;
using Menu;

public class GameplayMenuButtons {
	
	public void OpenBagState() {
		Manager.Get<StateMachineManager>().PushState<BagState>(null);
	}
	
	public void OpenPauseState() {
		Manager.Get<StateMachineManager>().PushState<PauseState>(null);
	}
	
	public void OpenCatalogState() {
		// Placing modes are left before the catalog opens; FurniturePlacingModule.DisableMode
		// returns at once when its mode is not active.
		StructurePlacerModule.DisableMode();
		Menu.FurniturePlacingModule.DisableMode();
		Manager.Get<StateMachineManager>().PushState<CatalogState>(null);
	}
}
