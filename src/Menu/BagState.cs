/*
 * Shows the player's items as one Text row per held item, and its close button pops the state.
 * shownItems keeps the same lines for reading back.
 */
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States;
using Equipment;
using UnityEngine;
using UnityEngine.UI;

namespace Menu {
    // Lists the items the player holds, one Text line each; the close button pops it.
    public class BagState : BaseState {
        public List<string> shownItems = new List<string>();
        public Button closeButton;

        public override void StartState(StartParameter startParameter) {
            base.StartState(startParameter);
            // The listener is added on each StartState call.
            closeButton.onClick.AddListener(() => Manager.Get<StateMachineManager>().PopState());
            foreach (KeyValuePair<string, int> item in Manager.Get<ItemManager>().playerItems.counts) {
                // Items whose count has dropped to zero stay in the dictionary but are skipped
                // here.
                if (item.Value <= 0) {
                    continue;
                }
                string line = item.Key + " x" + item.Value;
                shownItems.Add(line);
                GameObject row = new GameObject(line);
                row.transform.SetParent(transform, false);
                row.AddComponent<Text>().text = line;
            }
        }
    }
}
