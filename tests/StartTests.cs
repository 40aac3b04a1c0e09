/*
 * Checks the launch and the music button. A launch shows the splash page, which is gone after 3 s,
 * leaving the city with the game music playing. The music button turns sound off, and after
 * Player.Reset and a new start the city still has it off until clicked again.
 */
using UnityEngine;
using UnityStandIn;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartShowsSplashThenCityWithMusic()
    {
        GameHost.Launch();
        Player.RunFrame(1f / 60f);
        Assert.NotNull(GameHost.Find("Page_splash(Clone)"));
        Player.RunFor(3);
        Assert.Null(GameHost.Find("Page_splash(Clone)"));
        Assert.Contains("Btn_Music [button] sprite=btn_5", Run("show"));
        Assert.True(AudioManager.instance.GetAudio("bgm_game")[0].Target.isPlaying);
    }

    [Fact]
    public void MusicButtonSwitchesSoundAndRemembersIt()
    {
        StartGame();
        Do("click Page_City/SafePanel/Btn_Music");
        Assert.Contains("Btn_Music [button] sprite=btn_6", Run("show"));
        Assert.False(AudioManager.instance.CanPlayEffectAudio);
        Assert.False(AudioManager.instance.GetAudio("bgm_game")[0].Target.isPlaying);

        Player.Reset();
        StartGame();
        Assert.Contains("Btn_Music [button] sprite=btn_6", Run("show"));
        Do("click Page_City/SafePanel/Btn_Music");
        Assert.Contains("Btn_Music [button] sprite=btn_5", Run("show"));
        Assert.True(AudioManager.instance.GetAudio("bgm_game")[0].Target.isPlaying);
    }
}
