/*
 * Lets the player place a structure group in the world. The static ActivateMode saves the current
 * camera and player mode, then switches to the structure player mode. When this module is
 * activated with StructureModeData, OnSetActive spawns a movable placement cube carrying the
 * group's objects, a placement grid and a tinted visual box; it also disables the player and
 * points an isometric camera at the cube. Every frame, Update turns the cube while a rotate button
 * is held and recolors the box by terrain height and overlap with existing structures. Apply
 * writes the objects into the chunk under the cube, rebuilds that chunk and its neighbours, spends
 * one item and calls DisableMode, which restores the saved modes before the player is moved beside
 * the structure, facing it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Common.Managers;
using Common.GameUI;
using CameraUtils;
using Equipment;
using System;
using Common.Utils;

namespace Menu {
    public class StructurePlacerModule : GameplayModule {
        /// <summary>
        /// Passed to GridMovement as its distance limit and used to scale the placement grid. The
        /// value 5 gives a grid scale of 1.
        /// </summary>
        public float allowedDistance = 5;
        /// <summary>
        /// A YPositionKeeper.lowestValue at or above this counts as a terrain problem and blocks
        /// Apply.
        /// </summary>
        public float allowedYDiff = 6;

        public GameObject cubeVisualizationPrefab;

        public Color allowedColor = Color.white;
        public Color disabledColor = Color.red;
        public Color collidingColor = Color.yellow;

        /// <summary>
        /// This static flag is shared by all instances, so repeated calls to ActivateMode or
        /// DisableMode return at once until the other one has run.
        /// </summary>
        public static bool isActive = false;

        public GameObject placementCube;
        public GameObject placementGrid;
        GameObject cubeInstance;
        GameObject cubeVisual;
        GameObject placementGridInstance;
        YPositionKeeper yKeeper;

        /// <summary>
        /// EnablePlacing overwrites both on the first Update, so these initial values matter only
        /// before then.
        /// </summary>
        bool placingAllowed = true;
        bool inCollision = true;

        public SimpleRepeatButton rotateClockwise;
        public SimpleRepeatButton rotateCounterClockwise;

        public Button cancel;
        public Button apply;

        StructureGroup structureGroup;

        /// <summary>
        /// CreateStructureData pairs item i here with structureGroup.structuresUsed[i], so the two
        /// lists must line up.
        /// </summary>
        List<GameObject> createdGameObjects;

        /// <summary>
        /// Static, saved by ActivateMode and restored by DisableMode.
        /// </summary>
        static CameraType cameraModeToReturn;
        static PlayerMode playerModeToReturn;

        /// <summary>
        /// Set by SetPlayerValidPosition and invoked at the end of OnApply. It is cleared on each
        /// activation.
        /// </summary>
        Action onFinish = null;

        /// <summary>
        /// The bounds are measured once on activation, with square extents. After that only the
        /// center moves, in UpdateAndReturnBounds.
        /// </summary>
        private Bounds cubeBounds;
        private Vector3 boundsCenter;

        public override void Init(GameplayState gameplay) {
            base.Init(gameplay);
            cancel.onClick.AddListener(() => Cancel());
            apply.onClick.AddListener(() => Apply());
        }

        void CreateCube(Vector3 position, Vector3 size) {
            // x and z snap to whole units while y stays: (3.6, 2.2, -1.4) becomes (4, 2.2, -1).
            // Lifting by half the height puts the cube's bottom at that y.
            position = new Vector3(Mathf.RoundToInt(position.x), position.y, Mathf.RoundToInt(position.z));
            cubeInstance = Instantiate(placementCube);
            cubeInstance.transform.position = position + new Vector3(0, size.y * 0.5f, 0);
            GridMovement mover = cubeInstance.AddComponent<GridMovement>();
            mover.origin = cubeInstance.transform.position;
            mover.distanceLimit = allowedDistance;
            mover.item = cubeInstance;
            // The cube reads the player's own input reader, and the player's movement is disabled
            // in OnSetActive.
            mover.inputReader = WorldSupervisor.instance.GetPlayerScript().inputReader;

            yKeeper = cubeInstance.AddComponent<YPositionKeeper>();
            yKeeper.height = 0.01f;
            // Replaces any default points with the center and four corners of the cube's bottom
            // face, at local y -0.5.
            yKeeper.raycastPoints.Clear();
            yKeeper.raycastPoints.Add(new Vector3(0.0f, -0.5f, 0.0f));
            yKeeper.raycastPoints.Add(new Vector3(0.5f, -0.5f, 0.5f));
            yKeeper.raycastPoints.Add(new Vector3(-0.5f, -0.5f, 0.5f));
            yKeeper.raycastPoints.Add(new Vector3(0.5f, -0.5f, -0.5f));
            yKeeper.raycastPoints.Add(new Vector3(-0.5f, -0.5f, -0.5f));

            // The grid is scaled by allowedDistance / 5, and its shader gets allowedDistance /
            // scale, which is 5 whenever allowedDistance is non-zero. For example, allowedDistance
            // 10 gives scale 2 and _Distance 5.
            float scaleValue = allowedDistance / 5;
            placementGridInstance = Instantiate(placementGrid);
            placementGridInstance.transform.position = position + new Vector3(0, 3, 0);
            placementGridInstance.transform.localScale = Vector3.one * scaleValue;
            placementGridInstance.GetComponent<Renderer>().material.SetFloat("_Distance", allowedDistance / scaleValue);

            PositionKeeper keeper = cubeInstance.AddComponent<PositionKeeper>();
            keeper.keptObject = placementGridInstance;

            keeper.allowX = keeper.allowZ = false;
        }

        public override void OnSetActive(ModuleStartData data) {
            // The data is cast with as and then dereferenced, so it must be a StructureModeData. A
            // base structure that is not a StructureGroup ends the mode straight away without
            // spawning anything.
            StructureModeData structData = data as StructureModeData;
            onFinish = null;
            structureGroup = structData.baseStructure as StructureGroup;
            if(structureGroup == null) {
                DisableMode();
                return;
            }

            CreateCube(WorldSupervisor.instance.GetPlayerPosition(),
                       MaximizeVector(structureGroup.size));

            PlayerController controller = WorldSupervisor.instance.GetPlayerScript();
            // The current movement information is passed along. DisableMode later switches to its
            // movementModeToReturn.
            controller.ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.None, false, controller.currentMovementModeInformation));
            EnablePlayer(false);

            // The camera gets the cube as its target and the structure's height plus 10.
            controller.ChangeCameraType(CameraType.Isometric, new IsoCamera.IsoCameraInfo(cubeInstance, structureGroup.size.y + 10));

            // The group's objects become children of the cube, raised 0.5 units, so they move,
            // turn and get destroyed with it.
            createdGameObjects = structureGroup.SpawnToParent(cubeInstance.transform, new Vector3(0, 0.5f, 0));
            cubeBounds = RenderersBounds.MaximumBounds(cubeInstance);
            // Extents are squared the same way as the size: (1, 2, 3) becomes (3, 2, 3).
            cubeBounds.extents = MaximizeVector(cubeBounds.extents);
            boundsCenter = cubeBounds.center;

            CreateCubeVisual(MaximizeVector(structureGroup.size), cubeBounds.center);
        }

        /// <summary>
        /// Squares the footprint using the larger horizontal side: (2, 3, 4) becomes (4, 3, 4), and
        /// y is kept.
        /// </summary>
        private Vector3 MaximizeVector(Vector3 toMaximize) {
            float max = Mathf.Max(toMaximize.x, toMaximize.z);
            return new Vector3(max, toMaximize.y, max);
        }

        void CreateCubeVisual(Vector3 size, Vector3 center) {
            cubeVisual = Instantiate(cubeVisualizationPrefab);
            // The box is 1% larger than the footprint, so a 4-unit side becomes 4.04.
            // GetRegionFromCube later reads this scale back.
            cubeVisual.transform.localScale = size * 1.01f;

            cubeVisual.transform.parent = cubeInstance.transform;
            cubeVisual.transform.localPosition = center.DiffEveryAxis(cubeInstance.transform.localScale);
        }

        void Update() {
            // Rotation is one degree per frame while a button is held, so its speed depends on the
            // frame rate.
            RotateClockwise();
            RotateCounterClockwise();
            CheckIfCanPlace();
        }

        Bounds UpdateAndReturnBounds() {
            // Adds the stored center to the cube's current position. Rotating the cube does not
            // change the box, whose x and z extents are already equal.
            cubeBounds.center = cubeInstance.transform.position + boundsCenter;
            return cubeBounds;
        }

        public void CheckIfCanPlace() {
            Chunk chunk = GetChunk();

            // The test box is moved to the cube's current position every frame before the chunk
            // under the cube is asked about structures in it.
            bool withStructures =
                chunk.structureGenerator.DoesRegionContainsStructures(UpdateAndReturnBounds(), "Player");
            EnablePlacing(yKeeper.lowestValue >= allowedYDiff, withStructures);
        }

        public override void OnDeactivate() {
            // The spawned structure objects are children of the cube, so destroying the cube
            // removes them too. The player then gets movement and children back.
            DestroyUtil.DestroyIfNotNull(cubeInstance);
            DestroyUtil.DestroyIfNotNull(cubeVisual);
            DestroyUtil.DestroyIfNotNull(placementGridInstance);
            EnablePlayer(true);
        }

        private void EnablePlayer(bool enable) {
            PlayerController controller = WorldSupervisor.instance.GetPlayerScript();
            controller.EnableAllChildren(enable);
            controller.EnableMovement(enable);
        }

        /// <summary>
        /// Saves the camera type and player mode in the static fields, switches to the structure
        /// player mode, and asks the player controller to update gameplay.
        /// </summary>
        public static void ActivateMode(BaseStructure baseStructure) {
            if(isActive) {
                return;
            }
            isActive = true;
            PlayerController controller = WorldSupervisor.instance.GetPlayerScript();
            cameraModeToReturn = controller.currentCameraType;
            playerModeToReturn = controller.currentPlayerMode;

            controller.ChangePlayerMode(PlayerMode.GetStructureMode(baseStructure));
            controller.TryToUpdateGameplay();
        }

        public static void DisableMode() {
            if(!isActive) {
                return;
            }
            isActive = false;
            PlayerController controller = WorldSupervisor.instance.GetPlayerScript();
            controller.ChangePlayerMode(playerModeToReturn);
            controller.ChangeCameraType(cameraModeToReturn, null);
            // movementModeToReturn comes from the information passed in when OnSetActive switched
            // movement to None.
            controller.ChangeMovementType(controller.currentMovementModeInformation.movementModeToReturn);
            controller.TryToUpdateGameplay();
        }

        void RotateClockwise() {
            if(cubeInstance != null && rotateClockwise.pressed) {
                cubeInstance.transform.Rotate(0, 1, 0);
            }
        }

        void RotateCounterClockwise() {
            if(cubeInstance != null && rotateCounterClockwise.pressed) {
                cubeInstance.transform.Rotate(0, -1, 0);
            }
        }

        void Cancel() {
            DisableMode();
        }

        /// <summary>
        /// Tint priority is terrain problem (disabledColor), then collision (collidingColor), then
        /// allowedColor. The Apply button is only faded to half alpha, so Apply checks
        /// placingAllowed itself.
        /// </summary>
        void EnablePlacing(bool terrainProblem, bool collision) {
            if(cubeVisual != null) {
                if(terrainProblem) {
                    cubeVisual.GetComponent<MeshRenderer>().material.SetColor("_TintColor", disabledColor);
                } else if(collision) {
                    cubeVisual.GetComponent<MeshRenderer>().material.SetColor("_TintColor", collidingColor);
                } else {
                    cubeVisual.GetComponent<MeshRenderer>().material.SetColor("_TintColor", allowedColor);
                }
            }
            placingAllowed = !terrainProblem;
            inCollision = collision;
            if(placingAllowed) {
                apply.gameObject.ChangeAlphaOfThisAndChildren(1);
            } else {
                apply.gameObject.ChangeAlphaOfThisAndChildren(0.5f);
            }
        }

        StructureInstanceData CreateStructureData(int index) {
            // Every object's grid position is taken relative to the chunk under the cube, not the
            // chunk under that object.
            ChunkIndex reference = ChunkIndex.GetFromPosition(cubeInstance.transform.position,
                                                              WorldSupervisor.instance.worldConfig.sizeOfChunk);
            Vector2 storagePos = reference.RealPositionToGrid(createdGameObjects[index].transform.position,
                                                              WorldSupervisor.instance.worldConfig.sizeOfChunk,
                                                              WorldSupervisor.instance.worldConfig.dataSize);
            // Stores each object's world y rotation, the biom at its position and its lossy scale,
            // marked with true and "Player".
            return new StructureInstanceData(structureGroup.structuresUsed[index].structName,
                                             storagePos, Vector3.zero,
                                             createdGameObjects[index].transform.eulerAngles.y,
                                             BiomChecker.WorldPositionToBiom(createdGameObjects[index].transform.position),
                                             createdGameObjects[index].transform.lossyScale,
                                             true, "Player");
        }

        void Apply() {
            if(!placingAllowed) {
                return;
            }
            // An overlap does not block placement. The popup asks first, and confirming goes
            // ahead.
            if(inCollision) {
                ShowCollisionPopup();
            } else {
                OnApply();
            }
        }

        void ShowCollisionPopup() {
            Manager.Get<StateMachineManager>().PushState<GenericPopupState>(
                GenericPopupState.GenericPopupStart.OnlyTextAndActions(
                    Manager.Get<TranslationsManager>().GetText("error.structureremove", "Placing this structure will remove exsisting"),
                    () => {
                        // Runs on CorutineProvider's instance. PopAndApply closes the popup, waits
                        // for the end of the frame and then applies.
                        CorutineProvider.instance.StartCoroutine(PopAndApply());
                    },
                        () => {
                            // Declining only closes the popup, and placement mode stays on.
                            Manager.Get<StateMachineManager>().PopState();
                        }));
        }

        IEnumerator PopAndApply() {
            Manager.Get<StateMachineManager>().PopState();
            yield return new WaitForEndOfFrame();
            OnApply();
        }

        void OnApply() {
            AffectedRegion placement = GetRegionFromCube();
            List<StructureInstanceData> datas = new List<StructureInstanceData>();
            for(int i = 0; i < createdGameObjects.Count; i++) {
                datas.Add(CreateStructureData(i));
            }
            AddToChunk(placement, datas);
            // SetPlayerValidPosition reads the cube before Cancel calls DisableMode, and its
            // closure copies the values it needs. onFinish then moves the player after the saved
            // modes are restored.
            SetPlayerValidPosition(placement, cubeInstance);

            // Each placement spends one item named after the group.
            Manager.Get<ItemManager>().playerItems.DecreaseItem(structureGroup.structName,1);
            Cancel();
            onFinish();
        }

        IEnumerator RunOnFinish() {
            yield return new WaitForEndOfFrame();
            if(onFinish != null) {
                onFinish();
            }
        }

        Chunk GetChunk() {
            ChunkCreator creator = WorldSupervisor.instance.chunkCreator;
            int sizeOfChunk = WorldSupervisor.instance.worldConfig.sizeOfChunk;

            // The same chunk index is computed in AddToChunk and CreateStructureData.
            ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(cubeInstance.transform.position, sizeOfChunk);
            return creator.TryToGetChunk(chunkIndex);
        }

        void AddToChunk(AffectedRegion region, List<StructureInstanceData> elements) {
            int sizeOfChunk = WorldSupervisor.instance.worldConfig.sizeOfChunk;
            ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(cubeInstance.transform.position, sizeOfChunk);
            Chunk chunk = GetChunk();

            // The affected region is registered with the sector keeper and saved before the
            // structures are added to the chunk's generator and force placed.
            WorldSupervisor.instance.sectorKeeper.UseAffectedRegion(chunkIndex, region);
            WorldSupervisor.instance.sectorKeeper.Save();
            chunk.structureGenerator.AddStructure(region, UpdateAndReturnBounds(), true,elements.ToArray());
            foreach(StructureInstanceData instance in elements) {
                chunk.structureGenerator.ForcePlaceStructure(instance);
            }
            UpdateNeighbourChunks(chunk);
        }

        void UpdateNeighbourChunks(Chunk chunk) {
            // The chunk itself is rebuilt with LOD number 0, and each neighbour with its current
            // LOD number.
            chunk.CreateChunk(0, true);
            ChunkIndex[] grid = chunk.index.neighboursGrid;
            foreach(ChunkIndex neighbour in grid) {
                Chunk neighbourChunk = WorldSupervisor.instance.chunkCreator.TryToGetChunk(neighbour);
                neighbourChunk.CreateChunk(neighbourChunk.currentLodNumber, true);
            }
        }

        AffectedRegion GetRegionFromCube() {
            int sizeOfChunk =  WorldSupervisor.instance.worldConfig.sizeOfChunk;
            int dataSize = WorldSupervisor.instance.worldConfig.dataSize;
            ChunkIndex chunkIndex = ChunkIndex.GetFromPosition(cubeInstance.transform.position, sizeOfChunk);
            // The region is a square whose side is the larger of the box's x and z scale. Example:
            // box scale (4.04, 3, 4.04) centred at y 2 gives a 4.04 square at posY 2 - 1.5 - 0.01
            // = 0.49.
            float xScale = cubeVisual.transform.localScale.x;
            float zScale = cubeVisual.transform.localScale.z;
            Vector2 regionSize = new Vector2(Mathf.Max(xScale, zScale), Mathf.Max(xScale, zScale));
            float yPosition = cubeVisual.transform.position.y - cubeVisual.transform.localScale.y * 0.5f - 0.01f;
            // This is the grid position of the box's lower corner (center minus half its scale).
            // The rect starts one cell before that corner on both axes.
            Vector2 pos = chunkIndex.RealPositionToGrid(cubeVisual.transform.position - cubeVisual.transform.localScale * 0.5f,
                sizeOfChunk, dataSize);
            AffectedRegion region = new AffectedRegion(null, new Rect(pos -Vector2.one, regionSize));
            region.posY = yPosition;
            return region;
        }

        void SetPlayerValidPosition(AffectedRegion placement, GameObject posCenter) {
            GameObject target = WorldSupervisor.instance.GetPlayerObject();
            Rect region = placement.region;
            // The distance is the region's diagonal: a 4 by 4 region gives about 5.66.
            float distance = Mathf.Sqrt(Mathf.Pow(region.width, 2) + Mathf.Pow(region.height, 2));

            // Points from the cube toward the player, so the player ends up on the side they stood
            // on.
            Vector3 toCube = target.transform.position - posCenter.transform.position;
            toCube.Normalize();
            Vector3 cubePos = posCenter.transform.position;

            // cubePos, distance and the direction are captured as values now, and the closure runs
            // later from OnApply.
            onFinish = () => {
                // The player is placed that distance out along the direction, 0.5 above the
                // region's bottom height.
                target.transform.position = (cubePos + distance * toCube).WithY(placement.posY + 0.5f);
                Vector3 diff = (cubePos - target.transform.position).WithY(0);
                // Turns the camera controller and the main camera to face the cube horizontally.
                Quaternion newRot = Quaternion.LookRotation(diff);
                WorldSupervisor.instance.GetPlayerScript().cameraController.SetYRot(newRot.eulerAngles.y); 
                CameraCache.mainCamera.transform.eulerAngles = CameraCache.mainCamera.transform
                    .eulerAngles.WithY(newRot.eulerAngles.y);
            };
        }
    }
}
