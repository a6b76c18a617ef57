/*
 * Builds the catalog screen from CatalogManager's content. For each category it adds a header with
 * the category sprite and one button per entry, then adds a close button. Picking an entry pops
 * the catalog and activates the placing module that matches the entry.
 */
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    /// <summary>
    /// Lists CatalogManager's content: per category a header with its sprite, then one button per
    /// item. Picking an item closes the catalog and starts the placing mode the item asks for.
    /// </summary>
    public class CatalogState : BaseState {
        public List<CatalogTypes> shownCategories = new List<CatalogTypes>();
        public List<BaseStructure> shownItems = new List<BaseStructure>();
        public List<Button> itemButtons = new List<Button>();
        public Button closeButton;

        public override void StartState(StartParameter p) {
            CatalogManager catalog = Manager.Get<CatalogManager>();
            foreach (KeyValuePair<CatalogTypes, List<BaseStructure>> category in catalog.GetCatalogContent()) {
                // The three lists record what was shown, in the same order as the objects built
                // below.
                shownCategories.Add(category.Key);
                GameObject header = new GameObject(category.Key.ToString());
                header.transform.SetParent(transform);
                header.AddComponent<Image>().sprite = catalog.GetSpriteForCategory(category.Key);
                foreach (BaseStructure item in category.Value) {
                    shownItems.Add(item);
                    // Each iteration's loop variable is its own variable in C#, so every button's
                    // lambda picks its own entry.
                    itemButtons.Add(CreateButton(item.structName, () => Pick(item)));
                }
            }
            // The close button is created after all items, so it is the last child.
            closeButton = CreateButton("Close", () => Manager.Get<StateMachineManager>().PopState());
        }

        Button CreateButton(string label, UnityEngine.Events.UnityAction action) {
            GameObject obj = new GameObject(label);
            obj.transform.SetParent(transform);
            obj.AddComponent<Text>().text = label;
            Button button = obj.AddComponent<Button>();
            button.onClick.AddListener(action);
            return button;
        }

        public void Pick(BaseStructure item) {
            // The catalog is popped before the placing mode starts.
            Manager.Get<StateMachineManager>().PopState();
            // Entries placed isometrically go to the structure placer, and all others go to the
            // furniture placer.
            if (item.IsometricPlacement()) {
                StructurePlacerModule.ActivateMode(item);
            } else {
                FurniturePlacingModule.ActivateMode(item);
            }
        }
    }
}
