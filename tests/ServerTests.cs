using System.Text.RegularExpressions;
using Xunit;

/// <summary>Jobs 2, 3, 5 and 7: first launch against the game server stand-in, offline mode, transfer codes.</summary>
public class ServerTests
{
    [Fact]
    public void AgreeingRegistersAndTheNextStartGoesStraightOn()
    {
        using (new GameServerProcess())
        {
            string save_folder;
            using (var game = new GameRun())
            {
                save_folder = game.SaveFolder;
                string shown = game.Do("frames 300\nclick AgreeButton\nframes 30\nshow");
                Assert.Matches(@"userIDLabel: User ID: \d+", shown);
                Assert.DoesNotContain("InitialScreenUIController", shown);
                game.Do("quit");
            }
            using (var game = new GameRun(save_folder))
            {
                string shown = game.Do("frames 300\nshow");
                Assert.Contains("HudMainGroupUIController", shown);
                Assert.DoesNotContain("InitialScreenUIController", shown);
            }
        }
    }

    [Fact]
    public void WithTheServerDownTheErrorPopUpLeadsOnOffline()
    {
        using (var game = new GameRun())
        {
            string shown = game.Do("frames 300\nclick AgreeButton\nframes 10\nshow");
            Assert.Contains("detailLabel: The server could not be reached.", shown);
            shown = game.Do("click OKButton\nframes 10\nshow");
            Assert.True(SingletonNode<UserStatusManager>.Instance.IsOFFLINEMode);
            Assert.Contains("HudMainGroupUIController", shown);
            Assert.DoesNotContain("SharedTextPopUpUIController", shown);
        }
    }

    [Fact]
    public void ATransferCodeBringsTheSaveBackOnlyForItsPassword()
    {
        using (new GameServerProcess())
        {
            string code, password;
            using (var game = new GameRun())
            {
                game.Do("frames 300\nclick AgreeButton\nframes 30\ncall HudMainGroupUIEvent.MenuButtonClick\nclick DataRestoreBtn");
                string shown = game.Do("click OKBtn\nframes 5\nshow");
                Assert.Contains("state=RESULT_STATE", shown);
                code = Regex.Match(shown, @"codeText: (\d+)").Groups[1].Value;
                password = Regex.Match(shown, @"passwordText: (\w+)").Groups[1].Value;
            }
            using (var game = new GameRun())
            {
                game.Do("frames 300\nclick RestoreConfirmButton\nframes 2");
                Assert.Contains("detailLabel: Enter the transfer code and the password.", game.Do("click ConfirmButton\nframes 2\nshow"));
                game.Do("click OKButton\ntype restoreCodeLabelInput " + code + "\ntype restorePassLabelInput WRONG");
                Assert.Contains("detailLabel: The transfer code or password is wrong.", game.Do("click ConfirmButton\nframes 2\nshow"));
                game.Do("click OKButton\ntype restorePassLabelInput " + password);
                Assert.Contains("DataRestoreWindowUIController [GameMain.DataRestoreWindow] state=RESULT_STATE", game.Do("click ConfirmButton\nframes 2\nshow"));
                Assert.Matches(@"userIDLabel: User ID: \d+", game.Do("click ApplyDataButton\nframes 30\nshow"));
            }
        }
    }
}
