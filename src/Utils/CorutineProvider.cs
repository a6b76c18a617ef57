using UnityEngine;

/// <summary>
/// A live object to run coroutines on that outlives the states and modules starting them.
/// </summary>
public class CorutineProvider : MonoBehaviour
{
    public static CorutineProvider instance => MonoBehaviourSingleton<CorutineProvider>.get;
}
