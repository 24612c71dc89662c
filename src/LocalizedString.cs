/*
 * Serializable set of per-language texts whose GetText returns the entry for the current game
 * language. The chosen entry is cached and looked up again only when the controller's language
 * differs from the cached entry's, and it returns an empty string when the list is empty or no
 * GameSettingsController instance exists.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LocalizedString
{
    private LocalizationData _currentLocalizationData;

    [SerializeField]
    List<LocalizationData> _localizationDataList = new List<LocalizationData>() {
        new LocalizationData(GameLanguage.Russian), new LocalizationData(GameLanguage.English)
    };

    public string GetText()
    {
        if(_localizationDataList == null || _localizationDataList.Count == 0 || GameSettingsController.Instance == null)
        {
            return string.Empty;
        }

        GameSettingsController controller = GameSettingsController.Instance;
        // The cache is checked on every call, so a language change is picked up by the next
        // GetText without any event subscription.
        if(_currentLocalizationData == null || _currentLocalizationData.GetLanguage() != controller.Language())
        {
            if(controller == null)
            {
                _currentLocalizationData = _localizationDataList[0];
            }
            else
            {
                // Picks the first entry for the language; when none matches, the previously cached
                // entry is kept.
                foreach(LocalizationData data in _localizationDataList)
                {
                    if(data.GetLanguage() == controller.Language())
                    {
                        _currentLocalizationData = data;
                        break;
                    }
                }
                if(_currentLocalizationData == null)
                {
                    _currentLocalizationData = _localizationDataList[0];
                }
            }
        }

        // If no entry matches the language, a cached entry for another language, or the first, is
        // used here.
        return _currentLocalizationData.GetText();
    }
}
