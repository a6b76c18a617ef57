/*
 * Each movement button sets the player's movement mode and then refreshes the gameplay HUD from
 * the player.
 */
namespace Menu {
    // The HUD's movement buttons: each changes the player's movement, then the HUD follows.
    public class MovementButtons {
        GameplayState gameplay;

        public MovementButtons(GameplayState gameplay) {
            this.gameplay = gameplay;
        }

        public void Fly() {
            // Fly toggles the mode: walking if the player is already flying, otherwise flying with
            // the time limit.
            bool flying = Player().currentMovementModeInformation.mode == PlayerMovement.MovementMode.Flying;
            Change(flying ? PlayerMovement.MovementMode.Walking : PlayerMovement.MovementMode.Flying, false);
        }

        public void Jump() {
            // Jump only sets the input reader's jump flag, so the player's movement code handles
            // the jump itself.
            Player().inputReader.jump = true;
        }

        // Flies without the time limit.
        public void DebugFly() {
            Change(PlayerMovement.MovementMode.Flying, true);
        }

        public void Walk() {
            Change(PlayerMovement.MovementMode.Walking, false);
        }

        PlayerController Player() {
            return WorldSupervisor.instance.GetPlayerScript();
        }

        /// <summary>
        /// The second argument to GetSimpleType is the unlimited flag. It is true only for
        /// DebugFly.
        /// </summary>
        void Change(PlayerMovement.MovementMode mode, bool unlimited) {
            Player().ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(mode, unlimited));
            gameplay.TryToUpdateFromPlayer();
        }
    }
}
