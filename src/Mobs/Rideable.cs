using UnityEngine;

/// <summary>
/// Mounting hands the movement to the player's riding mode until Dismount.
/// </summary>
public class Rideable : MonoBehaviour
{
    public bool isMounted;

    public void Mount()
    {
        isMounted = true;
        WorldSupervisor.instance.GetPlayerScript().StartRiding(this);
    }

    public void Dismount()
    {
        isMounted = false;
        WorldSupervisor.instance.GetPlayerScript().StopRiding();
    }
}
