/*
 * Loads a tab-separated "texts" resource into a key-to-text table for one language and formats
 * localized strings from it. Init parses the rows and then records whether the resolved language
 * is Arabic, which Text uses to reshape its output. The language is chosen in priority order: the
 * player's saved choice, then the OS language, then English. A new language is applied in two
 * steps: SelectLanguage stages it, then ChangeLanguage saves it on the player and calls Init again
 * to reload the table.
 */
using System;
using System.Collections.Generic;
using TSVParser;
using System.Linq;
using Zenject;
using UnityEngine;
using ArabicSupport;

public class LocalizationService {

    [Inject] public BaseData player;
    [Inject] private SaveLoad saveLoad;

    public Dictionary<string, string> texts = new Dictionary<string, string>();
    public List<string> SupportedLanguages = new List<string>();
    private bool isArabic;
    private string selectedLanguageName;

    /// <summary>
    /// Zenject calls this after the fields are injected, so player is already set when Language()
    /// reads it.
    /// </summary>
    [Inject]
    public void Init() {
        var rows = parser.parseResource("texts");
        texts = parse(rows);
        isArabic = Language() == "Arabic";
    }

    public Dictionary<string, string> parse(IEnumerable<string[]> rows) {
        // This must run before Language() below, because Language() only accepts names found in
        // this list.
        SupportedLanguages = rows.First().Skip(1)                         // row 0, no column 0
            .Select(s => s.Trim()).Where(s => s != "Description").ToList();   // column 1 onwards, no 'Description' column
        var localizedTexts = new Dictionary<string, string>();
        // The +1 skips the key column. For example, the header "Key, English, French" with French
        // chosen gives index 1, which is column 2.
        var localeIndex = SupportedLanguages.IndexOf(Language()) + 1;
        foreach (var columns in rows.Skip(1).Where(r => r[0] != string.Empty)) {    // rows 1 onwards, skip empty key rows
            var key = columns[0];
            try {
                // A duplicate key or a row too short for localeIndex throws here; the row is
                // logged and skipped, so the first value for a key wins.
                localizedTexts.Add(key, columns[localeIndex]);
            } catch (Exception e) {
                Debuggable.debug(rows, "Unable to get localized: " + string.Join(",", columns) + "|index: " + localeIndex + ", len: " + columns.Length + ", exception: " + e.Message);
            }
        }
        // This entry makes Text("") return an empty string instead of throwing.
        localizedTexts.Add("", "");    // safest to have an entry for empty key
        return localizedTexts;
    }

    protected virtual string selectedLanguage() {
        return player.Language == null ? string.Empty : player.Language;
    }

    protected virtual string defaultLanguage() {
        return SystemLanguage.English.ToString();
    }

    protected virtual string osLanguage() {
        var systemLanguage = Application.systemLanguage.ToString();

        // Unity reports only "Chinese", so the OS locale string decides the variant; any locale
        // not matching a Simplified tag is treated as Traditional.
        if (systemLanguage == "Chinese") {
            var localeString = SysLocalePlugin.SysLocale.getSystemLocale();

            //ChineseSimplified: zh-CN, zh_CN, zh-SG, zh_SG, zh-Hans, zh_Hans
            //ChineseTraditional: zh-HK, zh_HK, zh_TW, zh-TW, zh_MO, zh-MO, zh-Hant, zh_Hant
            if (localeString.Contains("zh-CN")
                    || localeString.Contains("zh_CN")
                    || localeString.Contains("zh-SG")
                    || localeString.Contains("zh_SG")
                    || localeString.Contains("zh-Hans")
                    || localeString.Contains("zh_Hans")) {

                systemLanguage = "ChineseSimplified";
            } else {
                systemLanguage = "ChineseTraditional";
            }
        }

        return systemLanguage;
    }

    public string Language() {
        // First throws if none of the three candidates is in SupportedLanguages.
        return new[] { selectedLanguage(), osLanguage(), defaultLanguage() }
            .First(l => SupportedLanguages.Contains(l));
    }

    /// <summary>
    /// Only stages the choice; ChangeLanguage applies it.
    /// </summary>
    public void SelectLanguage(int index) {
        // An index outside SupportedLanguages throws from the list indexer.
        selectedLanguageName = SupportedLanguages[index];
    }

    /// <summary>
    /// Applies the staged language to the player, saves it and reloads the texts in it.
    /// </summary>
    public void ChangeLanguage() {
        player.Language = selectedLanguageName;
        saveLoad.Save(player, "language");
        Init();
    }

    public string Text(string key, params object[] args) {
        // Unknown keys throw instead of falling back, and the message includes the arguments.
        if (!texts.ContainsKey(key)) {
            throw new SystemException("Unknown localization key: " + key + " (params: " +
                string.Join(",", args.Select(a => "" + a).ToArray()) + ")");
        }

        string localized;
        try {
            // Format placeholders such as {0} that have no matching argument throw, and that error
            // is rethrown with the raw text.
            localized = String.Format(texts[key], args);
        } catch (Exception) {
            throw new SystemException("Error localizing: \"" + texts[key] + "\", " + key + " (" +
                string.Join(",", args.Select(s => "" + s).ToArray()) + ")");
        }
        if (isArabic) {
            localized = ArabicFixer.Fix(localized, showTatweel: true, useHinduNumbers: true);
        }
        return localized;
    }

}
