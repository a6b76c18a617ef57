/*
 * Lets the player place a furniture structure in the world. The static ActivateMode saves the
 * player's current mode and movement, then switches to furniture mode on walking; DisableMode
 * restores them, and both are guarded by the shared static isActive flag. When activated with
 * StructureModeData, the module spawns a preview of the structure's prefab parented to the player,
 * with its own colliders disabled, wrapped in a tinted trigger box that carries a
 * TriggerIndicator. Each frame Update rotates the preview while the repeat buttons are held,
 * slides it along the camera ray between minDistance and maxDistance ahead of the player, and
 * tints the box from the indicator. Apply adds the structure to the chunk under the preview,
 * removes one of that item from the player's items and leaves the mode; deactivation destroys the
 * preview.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Menu {
    public class FurniturePlacingModule : GameplayModule {
        /// <summary>
        /// Static and shared across instances; ActivateMode and DisableMode each return early when
        /// it already holds the value they would set, so a second activation does not overwrite the
        /// saved modes.
        /// </summary>
        public static bool isActive = false;

        public float raycastRange = 20f;
        /// <summary>
        /// The inspector value is replaced in SpawnPrefab by twice the prefab's largest bounds
        /// axis.
        /// </summary>
        public float maxDistance = 5f;
        public float allowedYDiff = 6f;
        /// <summary>
        /// Set in SpawnPrefab to the smallest bounds axis; SetObjectPosition clamps the preview's
        /// local z between this and maxDistance.
        /// </summary>
        public float minDistance;

        /// <summary>
        /// Init forces the alpha of both colors to 0.25, so the box is drawn translucent over the
        /// model.
        /// </summary>
        public Color allowedColor = Color.green;
        public Color disabledColor = Color.red;

        private GameObject prefabInstance;
        private YPositionKeeper yKeeper;

        /// <summary>
        /// Sits on the preview box; CheckIfCanPlace reads its active flag every frame and allows
        /// placing only while it is false.
        /// </summary>
        private TriggerIndicator addedCollider;
        private GameObject box;

        public Common.GameUI.SimpleRepeatButton rotateClockwise;
        public Common.GameUI.SimpleRepeatButton rotateCounterClockwise;

        public Button cancel;
        public Button apply;

        /// <summary>
        /// Gate checked by Apply, rewritten every frame through EnablePlacing.
        /// </summary>
        private bool placingAllowed = true;

        private StructureInfo structureInfo;

        /// <summary>
        /// Combined renderer bounds of the spawned prefab; drives the box size, both distances, the
        /// height offset on a raycast hit and the terrain region.
        /// </summary>
        private Bounds instanceBounds;

        public override void Init(GameplayState gameplay) {
            allowedColor.a = 0.25f;
            disabledColor.a = 0.25f;

            base.Init(gameplay);

            // Button listeners are wired here, while rotation buttons are polled in Update
            // instead.
            cancel.onClick.AddListener(() => Cancel());
            apply.onClick.AddListener(() => Apply());
        }

        private void SpawnPrefab(GameObject prefab, Vector3 position) {
            position = new Vector3(Mathf.RoundToInt(position.x), position.y, Mathf.RoundToInt(position.z));
            prefabInstance = Instantiate(prefab);

            instanceBounds = Common.Utils.RenderersBounds.MaximumBounds(prefabInstance);

            // Collected before the box is created, so only the prefab's own colliders are disabled
            // and the box's trigger stays on.
            Collider[] cols = prefabInstance.GetComponentsInChildren<Collider>();

            foreach (Collider col in cols) {
                col.enabled = false;
            }

            box = GameObject.CreatePrimitive(PrimitiveType.Cube);
            box.transform.parent = prefabInstance.transform;
            box.transform.localPosition = instanceBounds.center;

            // Scaled one percent past the bounds so the box surface lies just outside the model.
            box.transform.localScale = instanceBounds.size * 1.01f;

            // The additive particle shader exposes the _TintColor property that EnablePlacing
            // sets.
            box.GetComponent<MeshRenderer>().material.shader = Shader.Find("Particles/Additive");

            BoxCollider collider = box.GetOrAddComponent<BoxCollider>();
            collider.isTrigger = true;
            // The trigger is shrunk to 85 percent of the visible box, so contacts near its edges
            // do not reach it.
            collider.size *= 0.85f;

            addedCollider = box.AddComponent<TriggerIndicator>();

            // Recomputed on every spawn from the bounds size, replacing the inspector values.
            maxDistance = instanceBounds.size.BiggestAxis() * 2;
            minDistance = instanceBounds.size.SmallestAxis();

            // Parented to the player, so the local position below means half its height up and
            // maxDistance straight ahead.
            prefabInstance.transform.SetParent(WorldSupervisor.instance.GetPlayerObject().transform);

            prefabInstance.transform.localPosition = new Vector3(0, instanceBounds.size.y * 0.5f, maxDistance);
            // Local scale is reset after parenting, so the preview takes the player's scale;
            // CreateStructureData stores the resulting lossyScale.
            prefabInstance.transform.localScale = Vector3.one;

            yKeeper = prefabInstance.AddComponent<YPositionKeeper>();
            yKeeper.upSpeed = 0.1f;
            yKeeper.height = 0.01f;

            // Default raycast points are cleared so the keeper samples only these five: the centre
            // and four diagonal corners at plus or minus 0.5.
            yKeeper.raycastPoints.Clear();

            yKeeper.raycastPoints.Add(new Vector3(0, 0, 0));
            yKeeper.raycastPoints.Add(new Vector3(0.5f, 0, 0.5f));
            yKeeper.raycastPoints.Add(new Vector3(-0.5f, 0, 0.5f));
            yKeeper.raycastPoints.Add(new Vector3(0.5f, 0, -0.5f));
            yKeeper.raycastPoints.Add(new Vector3(-0.5f, 0, -0.5f));
        }
        
        public override void OnSetActive(ModuleStartData data) {
            StructureModeData modeData = data as StructureModeData;
            structureInfo = modeData.baseStructure as StructureInfo;
            // A base structure that is not a StructureInfo leaves the mode at once and nothing is
            // spawned.
            if (structureInfo == null) {
                DisableMode();
                return;
            }
            SpawnPrefab(structureInfo.prefab, WorldSupervisor.instance.GetPlayerPosition());
        }

        /// <summary>
        /// Per frame: rotate, reposition, then recolor the box and set placingAllowed from the
        /// indicator's current state.
        /// </summary>
        private void Update() {
            RotateClockwise();
            RotateCounterClockwise();
            SetObjectPosition();
            CheckIfCanPlace();
        }

        public void CheckIfCanPlace() {
            EnablePlacing(!addedCollider.active);
        }

        public void SetObjectPosition() {
            if (prefabInstance == null) {
                return;
            }

            RaycastHit hit;
            // Casts from the main camera along its view against the furniture mask up to
            // raycastRange; on a hit the preview keeps its x, takes the hit's z and is raised half
            // its bounds height above the hit point.
            if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, raycastRange, LayerConst.GetFurnitureMask())) {
                prefabInstance.transform.position = new Vector3(prefabInstance.transform.position.x, hit.point.y + instanceBounds.extents.y, hit.point.z);
            }

            // Then, in player space, x is zeroed and z clamped, keeping the preview straight
            // ahead; with minDistance 0.5 and maxDistance 4, a hit giving local z 7 is pulled back
            // to 4.
            prefabInstance.transform.localPosition = new Vector3(0, prefabInstance.transform.localPosition.y, Mathf.Clamp(prefabInstance.transform.localPosition.z, minDistance, maxDistance));
        }

        public override void OnDeactivate() {
            if (prefabInstance != null) {
                // The box is a child and the keeper a component of the preview, so both go with
                // it.
                Destroy(prefabInstance);
            }
        }

        private static CameraType cameraModeToReturn;

        /// <summary>
        /// Saved by ActivateMode and restored by DisableMode; being static they hold one placing
        /// session at a time.
        /// </summary>
        private static PlayerMode playerModeToReturn;
        private static PlayerMovement.MovementModeInformation movementModeToReturn;

        public static void ActivateMode(BaseStructure baseStructure) {
            if (isActive) {
                return;
            }

            isActive = true;
            PlayerController playerScript = WorldSupervisor.instance.GetPlayerScript();

            playerModeToReturn = playerScript.currentPlayerMode;
            movementModeToReturn = playerScript.currentMovementModeInformation;

            // Switches to furniture mode for this structure and forces walking, then asks the
            // player to update the gameplay once both changes are made.
            playerScript.ChangePlayerMode(PlayerMode.GetFurnitureMode(baseStructure));
            playerScript.ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.Walking));
            playerScript.TryToUpdateGameplay();
        }

        public static void DisableMode() {
            if (!isActive) {
                return;
            }

            isActive = false;
            PlayerController playerScript = WorldSupervisor.instance.GetPlayerScript();
            playerScript.ChangePlayerMode(playerModeToReturn);
            playerScript.ChangeMovementType(movementModeToReturn);
            playerScript.TryToUpdateGameplay();
        }

        void RotateClockwise() {
            if (prefabInstance != null && rotateClockwise.pressed) {
                // One degree around y per frame while held, so turning speed follows the frame
                // rate.
                prefabInstance.transform.Rotate(0, 1, 0);
            }
        }

        void RotateCounterClockwise() {
            if (prefabInstance != null && rotateCounterClockwise.pressed) {
                prefabInstance.transform.Rotate(0, -1, 0);
            }
        }

        /// <summary>
        /// Only leaves the mode; nothing is placed and no item is used.
        /// </summary>
        void Cancel() {
            DisableMode();
        }

        void EnablePlacing(bool placing) {
            if (prefabInstance != null) {
                // Tints only when a preview exists, but placingAllowed is updated either way.
                box.GetComponent<MeshRenderer>().material.SetColor("_TintColor", placing ? allowedColor : disabledColor);
            }
            placingAllowed = placing;
        }

        StructureInstanceData CreateStructureData() {
            // The position is stored as grid coordinates inside the preview's chunk, together with
            // the y rotation, biome, world scale and the world height in yPosition.
            ChunkIndex chunkPos = ChunkIndex.GetFromPosition(prefabInstance.transform.position, WorldSupervisor.instance.worldConfig.sizeOfChunk);
            Vector2 localPos = chunkPos.RealPositionToGrid(prefabInstance.transform.position, WorldSupervisor.instance.worldConfig.sizeOfChunk, WorldSupervisor.instance.worldConfig.dataSize);

            return new StructureInstanceData(
                structureInfo.structName,
                localPos,
                Vector3.zero,
                prefabInstance.transform.eulerAngles.y,
                BiomChecker.WorldPositionToBiom(prefabInstance.transform.position),
                prefabInstance.transform.lossyScale,
                true
            ) { yPosition = prefabInstance.transform.position.y };
        }

        /// <summary>
        /// Steps: build the terrain region from the preview, add the one new structure to its
        /// chunk, take one of the item from the player's items, then leave the mode.
        /// </summary>
        void Apply() {
            if (!placingAllowed) {
                return;
            }

            AffectedRegion regionToDamage = GetRegionFromObject();

            List<StructureInstanceData> newObjects = new List<StructureInstanceData>();
            newObjects.Add(CreateStructureData());
            AddToChunk(regionToDamage, newObjects);

            Common.Managers.Manager.Get<Equipment.ItemManager>().playerItems.DecreaseItem(structureInfo.structName, 1);

            Cancel();
        }

        void AddToChunk(AffectedRegion region, List<StructureInstanceData> elements) {
            ChunkCreator chunkCreator = WorldSupervisor.instance.chunkCreator;

            int regionSize = WorldSupervisor.instance.worldConfig.sizeOfChunk;

            // The chunk is picked from the preview's world position, the same way
            // CreateStructureData picks it for the grid position.
            ChunkIndex currentChunk = ChunkIndex.GetFromPosition(prefabInstance.transform.position, regionSize);

            Chunk chunk = chunkCreator.TryToGetChunk(currentChunk);

            // Registers the new structures with the given region and an empty Bounds, then places
            // the first one at once.
            chunk.structureGenerator.AddStructure(region, default(Bounds), false, elements.ToArray());
            chunk.structureGenerator.ForcePlaceStructure(elements[0]);
        }

        AffectedRegion GetRegionFromObject() {
            int regionSize = WorldSupervisor.instance.worldConfig.sizeOfChunk;
            int dataSize = WorldSupervisor.instance.worldConfig.dataSize;

            ChunkIndex currentChunk = ChunkIndex.GetFromPosition(prefabInstance.transform.position, regionSize);

            //Max size of item on x or z
            float maxScaleSize = Mathf.Max(instanceBounds.size.x, instanceBounds.size.z);

            //Size of hole, sizef 1 - hole of one chunk, size 0.5 - each chunk half
            Vector2 holeSize = new Vector2(maxScaleSize, maxScaleSize);

            //Calculate y downside
            float yPosition = prefabInstance.transform.position.y - instanceBounds.size.y * 0.5f - 0.01f;

            //Calculate point0 at terrain to avoir hole in terrain
            Vector2 position0 = currentChunk.RealPositionToGrid(prefabInstance.transform.position - instanceBounds.size * 0.5f, regionSize, dataSize) - Vector2.one;

            // Square rect of side maxScaleSize, anchored one grid cell below the grid position of
            // the bounds' lower corner; bounds x 2 and z 3 give a 3 by 3 rect.
            AffectedRegion region = new AffectedRegion(null, new Rect(position0, holeSize));

            // A preview at y 5 with bounds height 2 gives posY 5 - 1 - 0.01 = 3.99.
            region.posY = yPosition;

            Vector3 spherePos = new Vector3(region.region.center.x, yPosition, region.region.center.y);

            // Marks the region centre at posY with a sphere kept in the DebugSphereDrawer
            // singleton's list.
            MonoBehaviourSingleton<DebugSphereDrawer>.get.debugSpheres.Add(new DebugSphere(spherePos));

            return region;
        }
    }
}
