// Replacement of the studio's shared framework: the component singleton, developer mode and behaviour-tree nodes.
using System;
using System.Collections.Generic;
using UnityEngine;

// get: the live instance of T, created on its own object when there is none.
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T get
    {
        get
        {
            if (instance == null)
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            return instance;
        }
    }

    protected virtual void Awake() { instance = this as T; }

    protected virtual void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}

namespace Common.Behaviours
{
    public class DeveloperModeBehaviour : MonoBehaviourSingleton<DeveloperModeBehaviour>
    {
        public bool isDeveloper;
        readonly List<Action> onActivated = new List<Action>();

        public void AddOnActivatedCallback(Action callback) { onActivated.Add(callback); }

        public void Activate()
        {
            isDeveloper = true;
            foreach (Action callback in onActivated.ToArray())
                callback();
        }
    }
}

namespace Common.BehaviourTrees
{
    public enum NodeStatus { Running, Success }

    public abstract class Node
    {
        public abstract NodeStatus Tick();
    }

    // Ticks every child each tick; never finishes.
    public class ParallelNode : Node
    {
        readonly List<Node> children = new List<Node>();

        public void Add(Node node) { children.Add(node); }

        public override NodeStatus Tick()
        {
            foreach (Node child in children)
                child.Tick();
            return NodeStatus.Running;
        }
    }

    // Runs its children one after another, forever: a success moves to the next child.
    public class LoopNode : Node
    {
        readonly List<Node> children = new List<Node>();
        int current;

        public void Add(Node node) { children.Add(node); }

        public override NodeStatus Tick()
        {
            if (children.Count == 0)
                return NodeStatus.Running;
            NodeStatus status = children[current].Tick();
            if (status == NodeStatus.Success)
                current = (current + 1) % children.Count;
            return NodeStatus.Running;
        }
    }

    public class ActionNode : Node
    {
        readonly Func<NodeStatus> action;

        public ActionNode(Func<NodeStatus> action) { this.action = action; }

        public override NodeStatus Tick() => action();
    }
}
