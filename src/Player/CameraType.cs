/// <summary>
/// CameraController places its view by this; any value other than FirstPerson or Isometric gets
/// third person.
/// </summary>
public enum CameraType {
    FirstPerson,
    ThirdPerson,
    Isometric
}
