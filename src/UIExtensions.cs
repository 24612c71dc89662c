/*
 * Helpers that set a Toggle or Dropdown value, with or without triggering its persistent listener.
 * They also wrap a string in a rich-text color tag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public static class UIExtensions
{
    //Toggle extensions
    public static void SetToggleValue(this Toggle toggle, bool value, bool sendCallBack = false)
    {
        if (!sendCallBack)
        {
            // Only the persistent listener at index 0 is muted; any others, and listeners added at
            // runtime, still fire. Afterwards index 0 is set to RuntimeOnly whatever its earlier
            // state.
            toggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);
            toggle.isOn = value;
            toggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
        }
        else toggle.isOn = value;
    }

    //Dropdown extensions
    public static void SetDropdownValue(Dropdown dropdown, int value, bool sendCallBack = false)
    {
        // Lacks the this modifier, so this is called as UIExtensions.SetDropdownValue rather than
        // as an extension method.
        if (!sendCallBack)
        {
            dropdown.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);
            dropdown.value = value;
            dropdown.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
        }
        else dropdown.value = value;
    }

    //Convert RGB to HEX web
    public static string SetStringColor(this string str, Color color)
    {
        // ToHtmlStringRGBA returns eight hex digits without '#', e.g. opaque red gives "FF0000FF".
        string hexOutput = ColorUtility.ToHtmlStringRGBA(color);
        return "<color=#" + hexOutput + ">" + str + "</color>";
    }
    
    public static string SetStringColor(this string str, string hexColor)
    {
        // The hex text is inserted as given, so it should not include a leading '#'.
        return "<color=#" + hexColor + ">" + str + "</color>";
    }
    
}
