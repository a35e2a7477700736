/*
 * Drives the game through GameRun command scripts, with or without a GameServerProcess running,
 * and checks the text each script returns along with singleton state. Tests that span two GameRun
 * instances carry data from the first to the second. For the restart check that is the save
 * folder. For the restore it is the code and password read off the first run's result screen. Each
 * script waits a fixed number of frames after launch before its first click.
 */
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
            // Declared outside the first run's using block so the second GameRun can reopen the
            // same save after the first one is disposed.
            string save_folder;
            using (var game = new GameRun())
            {
                save_folder = game.SaveFolder;
                string shown = game.Do("frames 300\nclick AgreeButton\nframes 30\nshow");
                Assert.Matches(@"userIDLabel: User ID: \d+", shown);
                Assert.DoesNotContain("InitialScreenUIController", shown);
                game.Do("quit");
            }
            // Reusing the folder makes this the same install starting again. The HUD showing with
            // no initial screen means the registration was kept and agreement is not asked for
            // again.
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
        // No GameServerProcess is started, so the registration sent on agree cannot reach a
        // server, and the error pop-up is expected.
        using (var game = new GameRun())
        {
            string shown = game.Do("frames 300\nclick AgreeButton\nframes 10\nshow");
            Assert.Contains("detailLabel: The server could not be reached.", shown);
            shown = game.Do("click OKButton\nframes 10\nshow");
            // Offline mode is read from the UserStatusManager singleton, since the shown text only
            // proves that the HUD came up.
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
            // Both are read from the first run's result screen so the second run can type them in.
            string code, password;
            using (var game = new GameRun())
            {
                game.Do("frames 300\nclick AgreeButton\nframes 30\ncall HudMainGroupUIEvent.MenuButtonClick\nclick DataRestoreBtn");
                // OK on the data restore window moves it to RESULT_STATE, where the code is shown
                // as digits and the password as word characters.
                string shown = game.Do("click OKBtn\nframes 5\nshow");
                Assert.Contains("state=RESULT_STATE", shown);
                code = Regex.Match(shown, @"codeText: (\d+)").Groups[1].Value;
                password = Regex.Match(shown, @"passwordText: (\w+)").Groups[1].Value;
            }
            // Started without the first run's save folder, and it goes to restore from the initial
            // screen instead of agreeing.
            using (var game = new GameRun())
            {
                game.Do("frames 300\nclick RestoreConfirmButton\nframes 2");
                // Three tries in order: both fields empty, then the right code with a wrong
                // password, then the issued pair. Each refused try leaves a pop-up that OK closes
                // before the next try.
                Assert.Contains("detailLabel: Enter the transfer code and the password.", game.Do("click ConfirmButton\nframes 2\nshow"));
                game.Do("click OKButton\ntype restoreCodeLabelInput " + code + "\ntype restorePassLabelInput WRONG");
                Assert.Contains("detailLabel: The transfer code or password is wrong.", game.Do("click ConfirmButton\nframes 2\nshow"));
                game.Do("click OKButton\ntype restorePassLabelInput " + password);
                Assert.Contains("DataRestoreWindowUIController [GameMain.DataRestoreWindow] state=RESULT_STATE", game.Do("click ConfirmButton\nframes 2\nshow"));
                Assert.Matches(@"userIDLabel: User ID: \d+", game.Do("click ApplyDataButton\nframes 30\nshow"));
            }
        }
    }
    [Fact]
    public void AnnouncementsComeFiveAPageAndOpenOneAtATime()
    {
        using (new GameServerProcess())
        using (var game = new GameRun())
        {
            game.Do("frames 300\nclick AgreeButton\nframes 30\ncall HudMainGroupUIEvent.MenuButtonClick\nclick AnnounceBtn");
            string shown = game.Do("frames 2\nshow");
            // Seven announcements in all: five on the first page, among them number 7, and two on
            // the second.
            Assert.Equal(5, Regex.Matches(shown, "TitleLabel: Announcement").Count);
            Assert.Contains("TitleLabel: Announcement 7", shown);
            shown = game.Do("click NextPageButton\nframes 2\nshow");
            Assert.Equal(2, Regex.Matches(shown, "TitleLabel: Announcement").Count);
            // Paging through the list does not mark the announcements as read.
            Assert.False(SingletonNode<UserStatusManager>.Instance.IsNoNewAnnounce());
            shown = game.Do("click DetailButton 1\nframes 2\nshow");
            Assert.Contains("state=ITEM_STATE", shown);
            Assert.Contains("detailLabel: Placeholder text of announcement 1 ", shown);
            // Each back steps out one level, first from the item to the list, then from the list
            // to the menu pop-up.
            Assert.Contains("state=LIST_STATE", game.Do("back\nframes 2\nshow"));
            Assert.Contains("MenuPopUpUIController [", game.Do("back\nframes 2\nshow"));

            game.Do("back\nframes 2");
            // The same list is then reached from My Page, where the second page reports
            // LIST_STATE_LAST.
            SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToMyPage");
            game.Do("frames 30\ncall MyPageScreenUIEvent.ToAnnounceButtonClick\nwait 1");
            shown = game.Do("click NextPageButton\nframes 2\nshow");
            Assert.Contains("state=LIST_STATE_LAST", shown);
            Assert.Equal(2, Regex.Matches(shown, "TitleLabel: Announcement").Count);
            Assert.Contains("TitleLabel: Announcement 7", game.Do("click PrevPageButton\nframes 2\nshow"));
        }
    }

    [Fact]
    public void TheHudMenuLinksCarryTheUserIdAndBackClosesIt()
    {
        using (new GameServerProcess())
        using (var game = new GameRun())
        {
            game.Do("frames 300\nclick AgreeButton\nframes 30");
            Assert.Contains("SNSTools: PostTwitter", game.Do("call HudMainGroupUIEvent.TweetMessage"));
            game.Do("call HudMainGroupUIEvent.MenuButtonClick\nclick InquiryBtn\nframes 2");
            string user_id = SingletonNode<UserStatusManager>.Instance.GetUserID();
            // The inquiry link must carry this user's ID as its entry_id query value.
            Assert.Contains("entry_id=" + user_id + "&", game.Do("click OKBtn\nframes 2"));
            game.Do("back\nframes 2");
            Assert.Contains("OpenURL: http://google.co.jp", game.Do("call MenuPopUpUIEvent.GameCenterButtonClick\nframes 2"));
            // Back after the Game Center call closes the menu pop-up.
            Assert.DoesNotContain("MenuPopUpUIController [", game.Do("back\nframes 2\nshow"));
        }
    }
}
