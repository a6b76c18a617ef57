/*
 * Each camera button sets the player's camera type and then asks the gameplay HUD to refresh from
 * the player.
 */
namespace Menu {
    // The HUD's camera buttons: each changes the player's camera, then the HUD follows.
    public class CameraButtons {
        GameplayState gameplay;

        public CameraButtons(GameplayState gameplay) {
            this.gameplay = gameplay;
        }

        public void CameraThird() {
            Change(CameraType.ThirdPerson);
        }

        public void CameraFirst() {
            Change(CameraType.FirstPerson);
        }

        public void IsometricCamera() {
            Change(CameraType.Isometric);
        }

        /// <summary>
        /// Null is passed as the second argument of ChangeCameraType.
        /// </summary>
        void Change(CameraType cameraType) {
            WorldSupervisor.instance.GetPlayerScript().ChangeCameraType(cameraType, null);
            gameplay.TryToUpdateFromPlayer();
        }
    }
}
