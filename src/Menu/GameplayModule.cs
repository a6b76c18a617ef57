/*
 * Base for gameplay screen modules: Init stores the owning GameplayState, OnSetActive,
 * RefreshModule and OnDeactivate are hooks for subclasses, and when snapToModel is set,
 * transformToSnapToModel follows the world point from GetModelPosition on activation and in every
 * LateUpdate.
 */
using UnityEngine;

namespace Menu
{
    public class GameplayModule : MonoBehaviour {
        public GameplayModules moduleType;
        public RectTransform transformToSnapToModel;
        public bool snapToModel;

        protected GameplayState gameplay;

        public virtual void Init(GameplayState gameplay) {
            this.gameplay = gameplay;
        }

        public virtual void OnSetActive(ModuleStartData data) {
            SnapToModel();
        }

        public virtual void RefreshModule(ModuleStartData data) {
        }

        public virtual void OnDeactivate() {
        }

        public virtual Vector3 GetModelPosition() {
            return Vector3.zero;
        }

        public virtual void LateUpdate() {
            SnapToModel();
        }

        public void SnapToModel() {
            if (snapToModel) {
                SetButtonPosition(GetModelPosition(), transformToSnapToModel);
            }
        }

        private void SetButtonPosition(Vector3 pos, RectTransform rectTrans) {
            Vector2 screenPoint = CameraCache.mainCamera.WorldToViewportPoint(pos);

            // Viewport coordinates run 0 to 1, so using them as both anchors with zero offset pins
            // the element there; screen centre gives (0.5, 0.5).
            rectTrans.anchorMin = rectTrans.anchorMax = screenPoint;
            rectTrans.anchoredPosition = Vector2.zero;
        }
    }
}
