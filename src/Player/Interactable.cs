using UnityEngine;

// Something in the world the player can act on with the Interact button when in reach.
public abstract class Interactable : MonoBehaviour {
    public abstract void Interact();
}
