/*
 * Shows interaction buttons for the mob passed in MobStartData and routes each button to its
 * Pettable, Rideable, Chattable or Mob component. OnSetActive looks those components up and shows
 * the tamed indicator, then RefreshButtons chooses the visible buttons; every action calls it
 * again so the menu follows the mob's new state. RefreshModule runs deactivate then activate for
 * the new data.
 */
using Common.Managers;
using Mobs;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Common.GameUI;

namespace Menu
{
    public class MobInteractionModule : GameplayModule {

        public SimpleRepeatButton petButton;
        public Button rideButton;
        public Button followButton;
        public Button chatButton;
        public float petButtonClickInterval = 0.5f;
        /// <summary>
        /// Grows by frame time in Update; PetButton acts only once it reaches
        /// petButtonClickInterval, so holding the pet button tames at most once per 0.5 seconds by
        /// default.
        /// </summary>
        private float timeSinceLastPetClick = 0f;

        private Mob mobToInteract;
        private Pettable pettableScript;
        private Rideable rideableScript;
        private Chattable chattableScript;

        public Image mobFollowIcon;
        public Sprite mobFollowSprite;
        public Sprite mobUnfollowSprite;

        public override void Init(GameplayState gameplay) {
            base.Init(gameplay);

            rideButton.onClick.AddListener(() => RideButton());
            followButton.onClick.AddListener(() => FollowButton());
            chatButton.onClick.AddListener(() => ChatButton());
        }
        
        public override void OnSetActive(ModuleStartData data) {
            MobStartData mobData = data as MobStartData;
            mobToInteract = mobData.obj.GetComponent<Mob>();
            pettableScript = mobToInteract.GetComponent<Pettable>();
            rideableScript = mobToInteract.GetComponent<Rideable>();
            chattableScript = mobToInteract.GetComponent<Chattable>();

            if (pettableScript != null) {
                pettableScript.ShowTamedIndicator();
            }

            RefreshButtons();
        }

        public override void RefreshModule(ModuleStartData data) {
            OnDeactivate();
            OnSetActive(data);
        }

        void RefreshButtons() {
            // Pet shows only for an untamed pettable mob and follow only for a tamed one; ride
            // also needs a Rideable that is not mounted, and chat needs a Chattable with the web
            // chatbot enabled.
            petButton.gameObject.SetActive(pettableScript != null && !pettableScript.isTamed);
            followButton.gameObject.SetActive(pettableScript != null && pettableScript.isTamed);

            if (followButton.gameObject.activeSelf) {
                // The icon shows what a press will do: the unfollow sprite while the mob follows
                // the player.
                mobFollowIcon.sprite = mobToInteract.isFollowingPlayer ? mobUnfollowSprite : mobFollowSprite;
            }

            rideButton.gameObject.SetActive(rideableScript != null && !rideableScript.isMounted && pettableScript != null && pettableScript.isTamed);
            chatButton.gameObject.SetActive(chattableScript != null && Common.Managers.Manager.Get<ModelManager>().chatbotSettings.IsWebChatBotEnabled());
        }

        void Update() {
            timeSinceLastPetClick += Time.deltaTime;
            // The pet button is a repeat button polled each frame, not given a listener in Init.
            if (petButton.gameObject.activeSelf && petButton.pressed) {
                PetButton();
            }
        }

        public override void OnDeactivate() {
            if (pettableScript != null) {
                pettableScript.HideTamedIndicator();
            }
        }

        void PetButton() {
            if (timeSinceLastPetClick < petButtonClickInterval) {
                return;
            }

            timeSinceLastPetClick = 0f;
            pettableScript.Tame();
            RefreshButtons();
        }

        void RideButton() {
            rideableScript.Mount();

            // The tamed indicator is hidden once the mob is mounted.
            if (pettableScript != null) {
                pettableScript.HideTamedIndicator();
            }

            RefreshButtons();
        }

        void ChatButton() {
            chattableScript.OnTalkClicked();
            RefreshButtons();
        }
        
        void FollowButton() {
            mobToInteract.SwitchFollow();
            RefreshButtons();
        }

        public override Vector3 GetModelPosition() {
            return mobToInteract.transform.position;
        }
    }
}
