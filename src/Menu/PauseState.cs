/*
 * Pauses the game through a time scale value of zero until Resume pops the state.
 */
using Common.Managers;
using Common.Managers.States;
using UnityEngine.UI;

namespace Menu {
    // Stops time until Resume pops it.
    public class PauseState : BaseState {
        public Button resumeButton;

        public override void StartState(StartParameter startParameter) {
            base.StartState(startParameter);
            resumeButton.onClick.AddListener(Resume);
        }

        /// <summary>
        /// Returns zero as this state's time scale value.
        /// </summary>
        public override float GetTimescaleValue() {
            return 0;
        }

        public void Resume() {
            Manager.Get<StateMachineManager>().PopState();
        }
    }
}
