// Replacement of the studio's shared framework: the manager registry, the state machine and the translations.
using System;
using System.Collections.Generic;
using Common.Managers.States;
using UnityEngine;

namespace Common.Managers
{
    // Reachable by its concrete type through Get/Contains while it lives.
    public abstract class Manager : MonoBehaviour
    {
        static readonly Dictionary<Type, Manager> managers = new Dictionary<Type, Manager>();

        protected virtual void Awake() { managers[GetType()] = this; }

        protected virtual void OnDestroy()
        {
            if (managers.TryGetValue(GetType(), out Manager m) && m == this)
                managers.Remove(GetType());
        }

        public virtual void Init() { }

        public static T Get<T>() where T : Manager => managers.TryGetValue(typeof(T), out Manager m) ? (T)m : null;

        public static bool Contains<T>() where T : Manager => managers.ContainsKey(typeof(T));
    }

    // A stack of states made from the state prefabs; only the top one is updated.
    public class StateMachineManager : Manager
    {
        public List<BaseState> statePrefabs = new List<BaseState>();
        readonly List<BaseState> stack = new List<BaseState>();

        public BaseState currentState => stack.Count > 0 ? stack[stack.Count - 1] : null;

        public void PushState<T>(StartParameter param) where T : BaseState
        {
            BaseState state = Instantiate(statePrefabs.Find(s => s is T), transform);
            currentState?.FreezeState();
            // On the stack before StartState, so a state pushed from StartState lands above it.
            stack.Add(state);
            state.StartState(param);
        }

        public void PopState()
        {
            BaseState top = currentState;
            stack.RemoveAt(stack.Count - 1);
            Destroy(top.gameObject);
            currentState?.UnfreezeState();
        }

        void Update()
        {
            currentState?.UpdateState();
            if (currentState != null)
                Time.timeScale = currentState.GetTimescaleValue();
        }
    }

    public class TranslationsManager : Manager
    {
        public string GetText(string key, string defaultText) => defaultText;
    }
}
