/*
 * Makes a game object show a gameplay module while it is hovered and hide it afterwards, passing
 * along data built from that object.
 */
using Menu;
using UnityEngine;

public class ModuleOnHover : MonoBehaviour
{    
    public GameplayModules moduleToShow;
    public MobStartData _mobData;

    /// <summary>
    /// Built lazily from this game object when first read, so ShowModule still has data if Init
    /// never ran.
    /// </summary>
    public MobStartData mobData
    {
        get {
            if (_mobData == null)
                _mobData = new MobStartData(this.gameObject);
            return _mobData; }
        set => _mobData = value;
    }

    /// <summary>
    /// Replaces any existing data and moves the object onto the interactable layer.
    /// </summary>
    public virtual void Init()
    {
        mobData = new MobStartData(this.gameObject);

        gameObject.layer = LayerConst.GetInteractableLayer();
    }

    public virtual void ShowModule()
    {
        GameplayState.GetGameplayIfCurrent().EnableModule(moduleToShow, true, mobData);
    }

    public virtual void HideModule()
    { 
       // Hiding passes null instead of the mob data.
       GameplayState.GetGameplayIfCurrent().EnableModule(moduleToShow, false, null); 
    }
}
