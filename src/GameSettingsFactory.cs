/*
 * Zenject factory that makes GameSettings by laying the JSON cached under "Settings" over a new
 * default instance.
 */
using Zenject;
using System;

public class GameSettingsFactory : IFactory<GameSettings> {
    [Inject]
    StringCache cache;
    
    public GameSettings Create()
    {
        return customizedSettings(new GameSettings());
    }

    public GameSettings customizedSettings(GameSettings defaultSettings)
    {
        return Customized(defaultSettings, this.cache);
    }

    public static GameSettings Customized(GameSettings defaultSettings, StringCache c)
    {
        try {
            var json = c.Get ("Settings");
            var jsonNode = JSONObject.Create(json);

            return GameSettings.JSONToSettings(jsonNode, defaultSettings);
        } catch (Exception) {
        }
        return defaultSettings;
    }
}
