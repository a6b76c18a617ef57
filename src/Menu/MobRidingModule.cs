/*
 * Keeps the Rideable of the mob from MobStartData, set on activation and again on refresh, and
 * dismounts it when the dismount button is clicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Menu {
    public class MobRidingModule : GameplayModule {

        public Button dismountButton;
        public Rideable rideableScript;

        public override void Init(GameplayState gameplay) {
            base.Init(gameplay);

            dismountButton.onClick.AddListener(() => DismountButton());
        }

        public override void OnSetActive(ModuleStartData data) {
            // This override does not call the base, so snapping happens only in LateUpdate.
            MobStartData mobData = data as MobStartData;
            rideableScript = mobData.obj.GetComponent<Rideable>();
        }

        public override void RefreshModule(ModuleStartData data) {
            MobStartData mobData = data as MobStartData;
            rideableScript = mobData.obj.GetComponent<Rideable>();
        }

        void DismountButton() {
            rideableScript.Dismount();
        }

    }
}
