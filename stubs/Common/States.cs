// Replacement of the studio's shared framework: the state base, the wait and popup states and the repeat button.
using System;
using Common.Managers;
using Common.Managers.States;
using UnityEngine;
using UnityEngine.UI;

namespace Common.Managers.States
{
    public class StartParameter { }

    public abstract class BaseState : MonoBehaviour
    {
        public virtual void StartState(StartParameter startParameter) { }
        public virtual float GetTimescaleValue() => 1;
        public virtual void FreezeState() { }
        public virtual void UnfreezeState() { }
        public virtual void UpdateState() { }
    }

    // Covers everything below it for its time, then pops itself.
    public class WaitState : BaseState
    {
        public class WaitStartParameter : StartParameter
        {
            public float time;

            public WaitStartParameter(bool showBlack, Color color, float time)
            {
                this.time = time;
            }
        }

        float timeLeft;

        public override void StartState(StartParameter startParameter)
        {
            timeLeft = ((WaitStartParameter)startParameter).time;
        }

        public override void UpdateState()
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0)
                Manager.Get<StateMachineManager>().PopState();
        }
    }
}

namespace Common.GameUI
{
    // A text with confirm and cancel buttons. A press runs the button's action; the action pops
    // the popup (the callers' actions call PopState themselves).
    public class GenericPopupState : BaseState
    {
        public Text text;
        public Button confirmButton;
        public Button cancelButton;

        public class GenericPopupStart : StartParameter
        {
            public string text;
            public Action onConfirm, onCancel;

            public static GenericPopupStart OnlyTextAndActions(string text, Action onConfirm, Action onCancel)
            {
                return new GenericPopupStart { text = text, onConfirm = onConfirm, onCancel = onCancel };
            }
        }

        public override void StartState(StartParameter startParameter)
        {
            GenericPopupStart start = (GenericPopupStart)startParameter;
            text.text = start.text;
            confirmButton.onClick.AddListener(() => start.onConfirm());
            cancelButton.onClick.AddListener(() => start.onCancel());
        }
    }

    // Reports whether it is held; the input side (host or test) sets pressed.
    public class SimpleRepeatButton : MonoBehaviour
    {
        public bool pressed;
    }
}
