using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Job 1: the boot through the splash to the first-launch screen, and quitting from it.</summary>
public class StartTests
{
    [Fact]
    public void TheSplashEndsByItselfOnTheInitialScreen()
    {
        using (var game = new GameRun())
        {
            string shown = game.Do("frames 600\nshow");
            Assert.DoesNotContain("SplashScreenUIController", shown);
            Assert.Contains("InitialScreenUIController [GameMain.InitialScreen] state=INITIAL_STATE", shown);
        }
    }

    [Fact]
    public void SkippingTheSplashGoesOnAtOnce()
    {
        using (var game = new GameRun())
        {
            // Still on the splash, so the later change comes from the skip.
            Assert.Contains("SplashScreenUIController", game.Do("frames 2\nshow"));
            string shown = game.Do("send SplashScreenUIEvent OnSkip\nframes 2\nshow");
            Assert.DoesNotContain("SplashScreenUIController", shown);
            Assert.Contains("InitialScreenUIController", shown);
        }
    }

    [Fact]
    public void BackAsksWhetherToQuitAndOkQuitsWritingTheSaveFile()
    {
        using (var game = new GameRun())
        {
            // 600 frames let the splash end by itself.
            game.Do("frames 600");
            Assert.Contains("SharedTwoButtonsPopUpUIController", game.Do("back\nframes 2\nshow"));
            string save_file = Path.Combine(game.SaveFolder, "ds.dat");
            // FileInfo.Length throws on a missing file, so the save file must exist here, still
            // empty; the later nonzero length ties the write to OK.
            Assert.Equal(0, new FileInfo(save_file).Length);
            game.Do("click OKButton");
            Assert.True(Engine.QuitRequested);
            Assert.NotEqual(0, new FileInfo(save_file).Length);
        }
    }
}
