/*
 * Shows one player's name, giant count, avatar, defeat marker and network status on Unity UI
 * widgets, tinting them with the color of the team that teamClass selects through the
 * TeamController singleton. Changing the team does not recolor anything until UpdateColor runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGamePlayer : MonoBehaviour {

    [SerializeField] private Text txt_name;
    [SerializeField] private Text txt_giantsCount;
    [SerializeField] private Image img_avatar;
    [SerializeField] private Image img_giant;
    [SerializeField] private Image img_defeat;

    [SerializeField] private Text txt_networkState;

    [SerializeField] private TeamClass teamClass = TeamClass.Red;

    Color GetColor()
    {
        return TeamController.Instance.GetTeam(teamClass).GetColor();
    }

    /// <summary>
    /// Looks the color up again on each call and applies it only to the name text and the giant
    /// icon.
    /// </summary>
    public void UpdateColor()
    {
        var color = GetColor();
        txt_name.color = color;
        img_giant.color = color;
    }

    /// <summary>
    /// Only stores the team, so call UpdateColor afterwards to recolor.
    /// </summary>
    public void SetTeamClass(TeamClass teamClass)
    {
        this.teamClass = teamClass;
    }

    public void SetName(string name)
    {
        txt_name.text = name;
    }

    public void SetGiantsCount(int count)
    {
        txt_giantsCount.text = count.ToString();
    }

    public void SetAvatar(Sprite sprite)
    {
        img_avatar.sprite = sprite;
    }

    public void SetIsDefeat(bool defeat)
    {
        // Shows or hides the whole defeat image object.
        img_defeat.gameObject.SetActive(defeat);
    }

    public void SetNetworkState(string text, Color color)
    {
        txt_networkState.text = text;
        txt_networkState.color = color;
    }

    public void EnableNetworkState(bool enable)
    {
        // Only toggles visibility, so text set by SetNetworkState is kept while hidden.
        txt_networkState.gameObject.SetActive(enable);
    }

}
