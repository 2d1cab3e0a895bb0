/*
 * Installs the scene's Zenject bindings: the root object, id-keyed pools, parsed plot and upgrade
 * tables, settings, services and the loaded player save. Order matters. PlotDatas is parsed before
 * the upgrade tables that take it. The SaveLoad instance is bound and injected before Load is
 * called, and the loaded player is bound before the services that follow.
 */
using FarmAway;
using Zenject;
using UnityEngine;
using UniRx;

/// <summary>
/// Dependency injection binding setup with the Zenject framework.
/// </summary>
public class DependencyInstaller : AbstractDependencyInstaller
{
    /// <summary>
    /// Inspector-assigned pools, each bound under its own id so consumers request them by that id.
    /// </summary>
    public PoolManager coinPool, shoeBoxAnimPool, shoeBoxCollectablesPool, gemPool, seedPool;

    /// <summary>
    /// Created with the installer rather than by the container, so Container.Inject must fill its
    /// dependencies before Load runs.
    /// </summary>
    SaveLoad saveload = new SaveLoad();

    public override void InstallBindings()
    {
        Container.Bind<GameObject>().WithId("Root").FromInstance(gameObject);
        
        Container.Bind<GameInstantiator>().AsSingle();
        Container.Bind<PoolManager>().WithId("CoinPool").FromInstance(coinPool);
        Container.Bind<PoolManager>().WithId("ShoeBoxAnimPool").FromInstance(shoeBoxAnimPool);
        Container.Bind<PoolManager>().WithId("ShoeBoxCollectablesPool").FromInstance(shoeBoxCollectablesPool);
        Container.Bind<PoolManager>().WithId("GemPool").FromInstance(gemPool);
        Container.Bind<PoolManager>().WithId("SeedPool").FromInstance(seedPool);
        
        PlotDatas datas = PlotDatas.parse();
        Container.Bind<PlotDatas>().FromInstance(datas);
        
        bindSingle<TimeService>();
		bindSingle<GameService>();

        CashUpgrades upgrades = CashUpgrades.parse(datas);
        Container.Bind<CashUpgrades>().FromInstance(upgrades);
        
        SeedUpgrades seedUpgrades = SeedUpgrades.parse(datas);
        Container.Bind<SeedUpgrades>().FromInstance(seedUpgrades);

        bindEncryptor();
        
        bindSingle<PlayerDataLoader>();
        bindSingle<StringCache>();
        
        // GameSettingsFactory builds one GameSettings instance, bound to the class and all its
        // interfaces.
        Container.BindAllInterfacesAndSelf<GameSettings>().FromFactory<GameSettings, GameSettingsFactory>().AsSingle();
        
        Container.Bind<SaveLoad>().FromInstance(saveload);
        Container.Inject(saveload);
        
        // Uses the object passed to the last SceneManager load as MainArguments, or a new instance
        // when that is null or of another type.
        var mainArguments = FarmAway.SceneManager.Arguments (defaultMainArguments);
        Container.Bind<MainArguments>().FromInstance(mainArguments);

        bindPlayerData ((PlayerData)saveload.Load ()); 
        
        bindSingle<AchievementService>();
        bindSingle<OmniataChannels>();
        bindSingle<GlobalAnalyticsParameters>();
        bindSingle<AnalyticsService>();
        bindSingle<IAPService>();
        bindSingle<GameAnalytics>();
        bindSingle<GemShopManager>();
        bindSingle<FacebookService>();
        bindSingle<NotificationService>();
        bindSingle<PlayerGoals>();
        bindSingle<SessionStartService>();
        bindSingle<CloudSaveManager>();

        bindSingle<UnityAdProvider>();
        bindSingle<AdColonyProvider>();
        bindSingle<AppLovinProvider>();
        bindSingle<ChartboostProvider>();
        bindSingle<AdService>();
        bindAudio ();
        Container.Bind<BoosterTexts>().AsSingle();
        bindSingle<LocalizationService>();
		
		bindSingle<FrequencyCaps>();
		bindSingle<GachaService>();
		bindSingle<AutoSaver>();
		bindSingle<OfferManager>();
		bindSingle<GiftingService>();
		bindSingle<SessionService>();
		bindSingle<AppsFlyerRunner>();
		bindSingle<XPromoService>();
		bindSingle<TouchDetector>();
    }
    
    /// <summary>
    /// One instance is bound to both types, so either injection receives the same player object.
    /// </summary>
    private void bindPlayerData(PlayerData player)
    {
        Container.Bind<PlayerData> ().FromInstance (player);
        Container.Bind<BaseData> ().FromInstance (player);
    }
    
    protected MainArguments defaultMainArguments()
    {
        return new MainArguments();
    }
}
