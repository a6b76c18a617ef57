/*
 * Declares remotely configurable game settings as model modules and puts together the set of
 * modules the model manager uses. Each settings module registers its keys and default values in
 * FillModelDescription and reads them with the same defaults through settings.GetFloat.
 * ConstructModelModules creates the modules and also stores the ones the game reads directly in
 * public fields, such as resourcesSettings, which ItemManager uses for gather and refresh times.
 */
using Common.Managers;
using System.Collections.Generic;
using UnityEngine;

public class PromoSettingsModule : ModelModule
{
    #region ModelModule

    public PromoSettingsModule() { }

    private string keyFlyingTime()
    {
        return "promo.flyingtime";
    }

    public override void FillModelDescription(Common.Model.ModelDescription descriptions)
    {
        // The default given here matches the fallback in GetFlyingTime, so the value is 300
        // whether or not a model was downloaded.
        descriptions.AddDescription(keyFlyingTime(), 300.0f);
    }

    public override void OnModelDownloaded()
    {

    }

    #endregion

    #region Public

    public float GetFlyingTime()
    {
        // The fallback of 300 applies when no value is stored under the key.
        return settings.GetFloat(keyFlyingTime(), 300.0f);
    }    

    #endregion
}

public class ResourcesSettingsModule : ModelModule
{
    #region ModelModule

    public ResourcesSettingsModule() { }

    private string keyResourcesGatherTime()
    {
        return "resources.gather";
    }

    private string keyResourcesRefresh()
    {
        return "resources.refresh";
    }

    /// <summary>
    /// Two keys are registered, gather with a default of 4 and refresh with a default of 10. The
    /// getters below use the same defaults.
    /// </summary>
    public override void FillModelDescription(Common.Model.ModelDescription descriptions)
    {
        descriptions.AddDescription(keyResourcesGatherTime(), 4.0f);
        descriptions.AddDescription(keyResourcesRefresh(), 10.0f);
    }

    public override void OnModelDownloaded()
    {

    }

    #endregion

    #region Public

    /// <summary>
    /// ItemManager.GetGatherTime reads this value.
    /// </summary>
    public float GetResourcesGatherTime()
    {
        return settings.GetFloat(keyResourcesGatherTime(), 4.0f);
    }

    /// <summary>
    /// ItemManager.GetRefreshRate reads this value, and CollectableKeeper stores it as each entry's
    /// refreshTime.
    /// </summary>
    public float GetResourcesRefresh()
    {
        return settings.GetFloat(keyResourcesRefresh(), 10.0f);
    }

    #endregion
}

public class ModelManager : AbstractModelManager
{
    public TimeBasedRateUsReminderModule timeBasedRateUs;
    public ChatBotSettingsModule chatbotSettings;
    public PromoSettingsModule promoSettings;
    public GlobalBannerModule globalBanner;
    public SeeOtherGamesModule sog;
    public AdsFreeModule adsFree;
    public IOSAppURLModule iOSAppURL;
    public ResourcesSettingsModule resourcesSettings;

    #region AbstractModelManager implementation

    protected override int modelVersion
    {
        get { return 0; }
    }

    /// <summary>
    /// Each module field is set only as a side effect of building this list, so the fields stay
    /// null until this method has run. The Tapjoy placements module and the ad waterfall module are
    /// added to the list but kept in no field.
    /// </summary>
    protected override List<ModelModule> ConstructModelModules()
    {
        var modules = new List<ModelModule>();
        modules.Add(timeBasedRateUs = new TimeBasedRateUsReminderModule());
        modules.Add(chatbotSettings = new ChatBotSettingsModule());
        modules.Add(promoSettings = new PromoSettingsModule());
        modules.Add(sog = new SeeOtherGamesModule());
        modules.Add(adsFree = new AdsFreeModule());
        modules.Add(iOSAppURL = new IOSAppURLModule());
        modules.Add(resourcesSettings = new ResourcesSettingsModule());

        modules.Add(new TapjoyPlacementsModule(new string[] { "Common", "Rewarded" }));
        modules.Add(new AdWaterfallOrdersModule());
        modules.Add(globalBanner = new GlobalBannerModule());

        return modules;
    }
    #endregion
}
