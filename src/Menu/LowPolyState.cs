using Common.Managers.States;
using UnityEngine;

namespace Menu {
    // A state whose screen is reached through its connector component.
    public abstract class LowPolyState<T> : BaseState where T : MonoBehaviour {
        public T connector;
    }
}
