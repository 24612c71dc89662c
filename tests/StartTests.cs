using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartEnablesSubsystemsLoadsSavedDataAndOpensTheMenu()
    {
        Commands game = Play.Start(() => PlayerPrefs.SetInt("ShowAD", 0));
        game.Run("wait 1");

        Assert.Empty(PlayerLoop.Exceptions);
        Assert.True(PhysicsController.Instance.IsEnabled);
        Assert.True(LevelController.Instance.IsEnabled);
        Assert.True(MenuController.Instance.IsEnabled);
        Assert.True(UIPanelController.Instance.IsEnabled);
        Assert.False(PlayerController.Instance.IsEnabled);
        Assert.False(MapTouchHandler.Instance.IsEnabled);
        Assert.False(LocalPlayerData.ShowAD);
        Assert.False(AdsController.Instance.IsEnabled);
        Assert.Equal("v " + Application.version + " alpha", UIMenu.Instance.txt_version.text);
        Assert.True(UIMenu.Instance.txt_version.gameObject.activeInHierarchy);
        Assert.Contains("[txt_version] v 1.0 alpha", Commands.Show());
    }
}
