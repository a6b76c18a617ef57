/*
 * Drives the in-game HUD from the player's runtime state. GameplayState reads a RuntimePlayerState
 * and turns its interactable, movement mode, camera type and player mode into a set of
 * GameplayButtons, which GameplayStateConnector then shows while hiding the rest. It also shows,
 * refreshes or hides GameplayModule instances keyed by GameplayModules, creating each one from a
 * prefab list the first time it is needed. The connector owns the Unity UI: Init wires each
 * button's click to the movement, menu and camera handlers, FreezeState and UnfreezeState toggle
 * the event eater, and UpdateState refreshes the fly slider. Developer mode adds extra buttons and
 * panels, and both are recomputed when developer mode activates.
 */
using UnityEngine;
using System.Collections.Generic;
using Common.Managers;
using UnityEngine.UI;
using Common.Behaviours;
using Common.Managers.States;
using System.Linq;
using Equipment;

namespace Menu {
    /// <summary>
    /// StartState casts its parameter to this type, so any parameter passed to GameplayState must
    /// be one. showWait pushes a WaitState, with black as its color, on top when gameplay starts.
    /// </summary>
    public class GameplayStateStartParameter : StartParameter {
        public bool showWait = true;
    }

    public class GameplayState : LowPolyState<GameplayStateConnector> {
        /// <summary>
        /// Holds one instance per GameplayModules key and is filled lazily by EnableModule. Entries
        /// stay while hidden, so reactivating a module reuses the same object.
        /// </summary>
        private Dictionary<GameplayModules, GameplayModule> spawnedModules = new Dictionary<GameplayModules, GameplayModule>();
        /// <summary>
        /// CreateModule searches these prefabs by moduleType, so a key needs a matching prefab here
        /// before it can be enabled.
        /// </summary>
        public List<GameplayModule> possibleGamePlaymodules;
        /// <summary>
        /// These buttons are shown when the player mode has showMenuButtons. StartState appends
        /// BagMenu on each call, and the HashSet built from this list collapses the duplicates.
        /// </summary>
        List<GameplayButtons> menuButtons = new List<GameplayButtons>();

        public override void StartState(StartParameter startParameter) {
            base.StartState(startParameter);
            menuButtons.Add(GameplayButtons.BagMenu);
            // The click handlers are wired first. Buttons and modules are then synced with the
            // player's current state.
            connector.Init(new MovementButtons(this), new GameplayMenuButtons(),
                new CameraButtons(this));
            TryToUpdateFromPlayer();
            // The cast throws if the parameter is of any other StartParameter type.
            if(((GameplayStateStartParameter) startParameter).showWait) {
                Manager.Get<StateMachineManager>().PushState<WaitState>(
                    new WaitState.WaitStartParameter(true, Color.black, 1));
            }

            WorldSupervisor.instance.GetPlayerScript().Reinitialize();

            connector.EnableEventEater(false);
            // Each time developer mode activates, the button set, which has developer-only
            // entries, and the teleport and FPS panels are recomputed.
            MonoBehaviourSingleton<DeveloperModeBehaviour>.get.AddOnActivatedCallback(() => {
                TryToUpdateFromPlayer();
                UpdateDev();
            });
            UpdateDev();
        }

        public override float GetTimescaleValue() {
            return 1;
        }

        public override void FreezeState() {
            // Runs while another state is in front. It moves this UI to the last sibling and turns
            // the event eater on.
            transform.SetAsLastSibling();
            connector.EnableEventEater(true);
        }

        public override void UnfreezeState() {
            // Reverses FreezeState and sets Time.timeScale back to GetTimescaleValue, which is 1.
            transform.SetAsFirstSibling();
            connector.EnableEventEater(false);
            Time.timeScale = GetTimescaleValue();
            UpdateDev();
        }

        private void UpdateDev() {
            connector.teleportPanel.SetActive(MonoBehaviourSingleton<DeveloperModeBehaviour>.get.isDeveloper);
            connector.fpsPanel.SetActive(MonoBehaviourSingleton<DeveloperModeBehaviour>.get.isDeveloper);
        }

        public override void UpdateState() {
            base.UpdateState();
            // Runs on every state update, so the fly slider follows the remaining fly time.
            connector.UpdateFlySlider();
        }

        public static GameplayState GetGameplayIfCurrent() {
            // Returns null when the state machine's current state is not a GameplayState.
            return Manager.Get<StateMachineManager>().currentState as GameplayState;
        }

        /// <summary>
        /// The button set is rebuilt from scratch. The active module, if any, and every module the
        /// player mode lists are shown with their start data, and every other spawned module is
        /// hidden. A key listed twice is activated the first time and refreshed with the second
        /// data.
        /// </summary>
        public void UpdateBasedOnPlayerState(RuntimePlayerState playerState) {

            List<GameplayModules> enabledModules = new List<GameplayModules>();
            connector.EnableOnlyTheseButtons(
                ButtonsFromPlayerState(playerState));
            // Only a non-null interactable is passed on, so the connector keeps the last one it
            // received. The Interact button is hidden while there is none.
            if(playerState.activeInteractable != null) {
                connector.CheckInteractions(playerState);
            }
            if(playerState.activeModule != null) {
                EnableModule(playerState.activeModule.moduleToShow, true, playerState.activeModule.mobData);
                enabledModules.Add(playerState.activeModule.moduleToShow);
            }
            foreach(KeyValuePair<GameplayModules, ModuleStartData> module in playerState.playerMode.modulesToActivate) {
                EnableModule(module.Key, true, module.Value);
                enabledModules.Add(module.Key);
            }
            DisableRestOfModules(enabledModules);
        }

        /// <summary>
        /// Only modules already spawned are visited, so keys that were never created are left
        /// alone.
        /// </summary>
        private void DisableRestOfModules(List<GameplayModules> modulesEnabled) {
            foreach(KeyValuePair<GameplayModules, GameplayModule> module in spawnedModules) {
                if(!modulesEnabled.Contains(module.Key)) {
                    EnableModule(module.Key, false, null);
                }
            }
        }

        private void DisableAllModules() {
            foreach(KeyValuePair<GameplayModules, GameplayModule> module in spawnedModules) {
                EnableModule(module.Key, false, null);
            }
        }

        private HashSet<GameplayButtons> ButtonsFromPlayerState(RuntimePlayerState playerState) {
            HashSet<GameplayButtons> buttonSet = new HashSet<GameplayButtons>();
            AddButtonsForPlayerState(playerState, buttonSet);
            return buttonSet;
        }

        /// <summary>
        /// Example: walking, third-person camera, developer mode off, no interactable and
        /// showMenuButtons true gives {Fly, Jump, Catalog, BagMenu}.
        /// </summary>
        private void AddButtonsForPlayerState(RuntimePlayerState playerState, HashSet<GameplayButtons> toAdd) {
            ButtonsFromInteractable(playerState.activeInteractable).ForEach((GameplayButtons type) => {
                toAdd.Add(type);
            });

            ButtonsFromMovement(playerState.moveMode).ForEach((GameplayButtons type) => {
                toAdd.Add(type);
            });
            ButtonsFromCamera(playerState.cameraType).ForEach((GameplayButtons type) => {
                toAdd.Add(type);
            });
            if(playerState.playerMode.showMenuButtons) {
                ButtonsMenu().ForEach((GameplayButtons type) => {
                    toAdd.Add(type);
                });
            }
        }

        private List<GameplayButtons> ButtonsMenu() {
            return menuButtons;
        }

        public GameObject GetButton(GameplayButtons buttonType) {
            return connector.GetButton(buttonType);
        }

        private List<GameplayButtons> ButtonsFromInteractable(Interactable interactable) {
            List<GameplayButtons> ret = new List<GameplayButtons>();
            if(interactable != null) {
                ret.Add(GameplayButtons.Interact);
            }
            return ret;
        }

        /// <summary>
        /// Camera buttons exist only in developer mode. FirstPerson gives {CameraThird,
        /// IsometricCamera}, ThirdPerson gives {CameraFirst, IsometricCamera}, Isometric gives
        /// none, and any other type gives IsometricCamera alone.
        /// </summary>
        private List<GameplayButtons> ButtonsFromCamera(CameraType cameraType) {
            List<GameplayButtons> ret = new List<GameplayButtons>();
            if(!MonoBehaviourSingleton<DeveloperModeBehaviour>.get.isDeveloper) {
                return ret;
            }
            if(cameraType == CameraType.Isometric) {
                return ret;
            }
            if(cameraType == CameraType.FirstPerson) {
                ret.Add(GameplayButtons.CameraThird);
            }
            if(cameraType == CameraType.ThirdPerson) {
                ret.Add(GameplayButtons.CameraFirst);
            }
            ret.Add(GameplayButtons.IsometricCamera);

            return ret;
        }

        /// <summary>
        /// Outside developer mode, Riding gets no buttons at all. Flying and Swimming get Fly but
        /// not Jump, and every mode except Riding gets Catalog.
        /// </summary>
        private List<GameplayButtons> ButtonsFromMovement(PlayerMovement.MovementMode movementMode) {
            List<GameplayButtons> ret = new List<GameplayButtons>();
            if(movementMode == PlayerMovement.MovementMode.Walking) {
                ret.Add(GameplayButtons.Fly);
                ret.Add(GameplayButtons.Jump);
            } else if(movementMode == PlayerMovement.MovementMode.Flying) {
                ret.Add(GameplayButtons.Fly);
            } else if(movementMode == PlayerMovement.MovementMode.Swimming) {
                ret.Add(GameplayButtons.Fly);
            }
            if(movementMode != PlayerMovement.MovementMode.Riding) {
                ret.Add(GameplayButtons.Catalog);
            }
            if(MonoBehaviourSingleton<DeveloperModeBehaviour>.get.isDeveloper) {
                ret.Add(GameplayButtons.DebugFly);
                ret.Add(GameplayButtons.Walk);
            }
            return ret;
        }

        /// <summary>
        /// Returns without changing anything when there is no WorldSupervisor instance or player
        /// script yet.
        /// </summary>
        public void TryToUpdateFromPlayer() {
            if(WorldSupervisor.instance == null) {
                return;
            }
            PlayerController controller = WorldSupervisor.instance.GetPlayerScript();
            if(controller == null) {
                return;
            }
            RuntimePlayerState state = controller.GetPlayerState();
            UpdateBasedOnPlayerState(state);
        }

        public bool IsSpawnedAndActive(GameplayModules module) {
            if(spawnedModules.ContainsKey(module)) {
                return spawnedModules[module].gameObject.IsActive();
            }
            return false;
        }

        /// <summary>
        /// An existing module has four cases. Hidden with activate shows it and calls
        /// OnSetActive(data); shown without activate hides it and calls OnDeactivate; shown with
        /// activate calls RefreshModule(data); hidden without activate does nothing. A missing key,
        /// or an entry Unity reports as destroyed (== null), is created and started only when
        /// activate is true. The stored instance is returned.
        /// </summary>
        public GameplayModule EnableModule(GameplayModules module, bool activate, ModuleStartData data) {
            if(spawnedModules.ContainsKey(module) && spawnedModules[module] != null) {
                if(!spawnedModules[module].gameObject.activeSelf && activate) {
                    spawnedModules[module].gameObject.SetActive(true);
                    spawnedModules[module].OnSetActive(data);
                } else if(spawnedModules[module].gameObject.activeSelf) {
                    if(activate == false) {
                        spawnedModules[module].gameObject.SetActive(false);
                        spawnedModules[module].OnDeactivate();
                    } else {
                        spawnedModules[module].RefreshModule(data);
                    }
                }
            } else if(activate) {
                spawnedModules[module] = CreateModule(module);
                spawnedModules[module].OnSetActive(data);
            }
            return spawnedModules[module];
        }

        GameplayModule CreateModule(GameplayModules module) {
            GameplayModule prefab = possibleGamePlaymodules.Find((GameplayModule mod) => {
                return mod.moduleType == module;
            });
            GameplayModule instance = GameObject.Instantiate(prefab);
            // SetParent keeps the world transform, so the anchored position and scale are reset
            // afterwards to put the module at the connector's anchor at unit size.
            instance.transform.SetParent(this.connector.transform);
            instance.Init(this);

            instance.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            instance.transform.localScale = Vector3.one;
            return instance;
        }
    }

    /// <summary>
    /// The gameplay HUD: one button per GameplayButtons value (buttons[(int) type]), the pause
    /// button, the developer panels, the event eater shown while frozen and the fly-time slider.
    /// </summary>
    public class GameplayStateConnector : MonoBehaviour {
        /// <summary>
        /// Indexed by (int)GameplayButtons, so the list order must match the enum's values, with an
        /// entry for each value wired in Init.
        /// </summary>
        public List<Button> buttons = new List<Button>();
        public Button pauseButton;
        public GameObject teleportPanel;
        public GameObject fpsPanel;
        public GameObject eventEater;
        public Slider flySlider;
        /// <summary>
        /// Set by CheckInteractions and read when Interact is clicked, not when the button is
        /// wired.
        /// </summary>
        Interactable interactable;

        public void Init(MovementButtons movement, GameplayMenuButtons menu, CameraButtons cameras) {
            Wire(GameplayButtons.BagMenu, menu.OpenBagState);
            Wire(GameplayButtons.Catalog, menu.OpenCatalogState);
            pauseButton.onClick.AddListener(menu.OpenPauseState);
            Wire(GameplayButtons.Fly, movement.Fly);
            Wire(GameplayButtons.Jump, movement.Jump);
            Wire(GameplayButtons.DebugFly, movement.DebugFly);
            Wire(GameplayButtons.Walk, movement.Walk);
            Wire(GameplayButtons.CameraThird, cameras.CameraThird);
            Wire(GameplayButtons.CameraFirst, cameras.CameraFirst);
            Wire(GameplayButtons.IsometricCamera, cameras.IsometricCamera);
            // The lambda reads the field at click time, so it uses whichever interactable was
            // stored last.
            Wire(GameplayButtons.Interact, () => interactable.Interact());
        }

        void Wire(GameplayButtons type, System.Action action) {
            buttons[(int) type].onClick.AddListener(() => action());
        }

        public void EnableEventEater(bool enable) {
            eventEater.SetActive(enable);
        }

        // Shown only while flying with a time limit: the share of the flying time left.
        public void UpdateFlySlider() {
            PlayerController player = WorldSupervisor.instance.GetPlayerScript();
            PlayerMovement.MovementModeInformation info = player.currentMovementModeInformation;
            flySlider.gameObject.SetActive(info.mode == PlayerMovement.MovementMode.Flying && !info.unlimited);
            if (flySlider.gameObject.activeSelf) {
                // Example: 3 of 10 seconds left gives 0.3.
                flySlider.value = player.movement.flyTimeLeft / player.movement.flyTime;
            }
        }

        public void EnableOnlyTheseButtons(HashSet<GameplayButtons> toEnable) {
            for (int i = 0; i < buttons.Count; i++) {
                // Each index is cast back to the enum, so every button in the list is explicitly
                // shown or hidden and none keeps its previous state.
                buttons[i].gameObject.SetActive(toEnable.Contains((GameplayButtons) i));
            }
        }

        public void CheckInteractions(RuntimePlayerState state) {
            interactable = state.activeInteractable;
        }

        public GameObject GetButton(GameplayButtons type) {
            return buttons[(int) type].gameObject;
        }
    }
}
