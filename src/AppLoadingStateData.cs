/*
 * Pairs one loading state with a localized description, both serialized for the Unity inspector
 * and read through two getters.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AppLoadingStateData
{
    #region Properties

    [SerializeField]
    LocalizedString str_description;

    /// <summary>
    /// Stays NoState unless set in the inspector.
    /// </summary>
    [SerializeField]
    AppLoadingState state = AppLoadingState.NoState;

    #endregion

    #region Constructor

    public AppLoadingStateData() { }

    #endregion

    #region Public Methods

    public AppLoadingState GetState()
    {
        return state;
    }

    public string GetDescription()
    {
        // Text is fetched from the localized string on each call.
        return str_description.GetText();
    }

    #endregion
}
