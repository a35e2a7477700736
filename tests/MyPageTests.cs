/*
 * Drives the game through GameRun command scripts, then checks both the printed show output and
 * the UserStatusManager singleton directly. Most tests start from Open, which advances 600 frames,
 * asks GameMainState through GameRoot for a screen and advances 30 more. Restart tests reuse one
 * save folder across two GameRun instances, and the first run always ends with quit. The
 * assertions match fixed substrings of what the game prints, so changing its wording or its
 * starting data breaks them. Console output, environment variables and singletons are
 * process-wide, so these tests rely on the assembly-wide setting that turns off parallel runs.
 */
using System.Globalization;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Jobs 4, 8 to 12, 16 and 20: the title's start and the story, My Page, its menus, the shop and the character book.</summary>
public class MyPageTests
{
    /// <summary>Past the splash, then the game's main state is told to open the screen (the title, My Page).</summary>
    static GameRun Open(string message, string save_folder = null)
    {
        // With save_folder null, GameRun creates a new temporary folder. Passing a folder instead
        // reopens what an earlier run saved there.
        var game = new GameRun(save_folder);
        game.Do("frames 600");
        // The message goes straight to the state machine rather than through button clicks, so a
        // test starts on the wanted screen without depending on the title's flow.
        SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>(message);
        // These extra frames let the requested screen open before the caller inspects it.
        game.Do("frames 30");
        return game;
    }

    static UserStatusManager Status
    {
        // Instance is read on every access rather than cached, so each call sees the manager
        // current at that moment, including after a new GameRun.
        get { return SingletonNode<UserStatusManager>.Instance; }
    }

    /// <summary>A save folder where the title's first start and its story are done.</summary>
    static string AfterTheStory()
    {
        using (var game = Open("GoToTitle"))
        {
            // Presses Start, pages through the three story lines and quits. The folder outlives
            // Dispose, which only restores the console and resets the engine.
            game.Do("click StartButton\nframes 30\nclick NextButton\nclick NextButton\nclick NextButton\nframes 30\nquit");
            return game.SaveFolder;
        }
    }

    [Fact]
    public void FirstStartPlaysTheStoryLineByLineThenTheStageAndLaterStartsOpenMyPage()
    {
        string save_folder;
        using (var game = Open("GoToTitle"))
        {
            save_folder = game.SaveFolder;
            // First run: the opening line is shown with the king sprite, and one NextButton later
            // the second line with biisuto.
            string shown = game.Do("click StartButton\nframes 30\nshow");
            Assert.Contains("StoryWindowUIController [Title.StoryWindow]", shown);
            Assert.Contains("Text: Hero, monsters have carried the villagers off.", shown);
            Assert.Contains("sprite Character: king", shown);
            shown = game.Do("click NextButton\nshow");
            Assert.Contains("Text: Then I will go and bring every one of them home.", shown);
            Assert.Contains("sprite Character: biisuto", shown);
            // Two more clicks finish the story, and 60 frames give the stage screen time to
            // appear.
            game.Do("click NextButton\nclick NextButton\nframes 60");
            Assert.Contains("StageScreenUIController [Stage.Main]", game.Show());
            // The run ends with quit before the same folder is reopened, as in the other restart
            // tests.
            game.Do("quit");
        }
        using (var game = Open("GoToTitle", save_folder))
        {
            // On the second start from the saved folder the story must not reappear, and Start
            // leads straight to My Page.
            string shown = game.Do("click StartButton\nframes 30\nshow");
            Assert.DoesNotContain("[Title.StoryWindow]", shown);
            Assert.Contains("MyPageScreenUIController [MyPage.Main]", shown);
        }
    }

    [Fact]
    public void TheStoryReadsItsDotDecimalNumbersWhereTheLocaleWritesAComma()
    {
        string data = Path.Combine(Path.GetTempPath(), "story-data-" + System.Guid.NewGuid().ToString("N"));
        // Copies the whole data tree into a fresh folder, so the story file can be replaced
        // without touching the shared data. Each copy's path is the source path with the
        // FindDataPath prefix swapped for the new folder.
        foreach (string file in Directory.GetFiles(Program.FindDataPath(), "*", SearchOption.AllDirectories))
        {
            string copy = data + file.Substring(Program.FindDataPath().Length);
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // The one-entry story uses dot-decimal numbers such as 0.5, -1.5 and 2.5. The test expects
        // a single NextButton click after its line to reach the stage.
        File.WriteAllText(Path.Combine(data, "scenario", "opening.txt"), "[CV:100:(0.5,-1.5,0):0:2.5]{Hero, monsters have carried the villagers off.}\n[ED:0:(0,0,0):0:]\n");
        CultureInfo culture = CultureInfo.CurrentCulture;
        // GAME_DATA_PATH is set before Open because GameRun looks up the data path when it is
        // constructed. The fr-FR culture writes decimals with a comma, so a culture-following
        // parse would misread 0.5.
        System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        try
        {
            using (var game = Open("GoToTitle"))
            {
                Assert.Contains("Text: Hero, monsters have carried the villagers off.", game.Do("click StartButton\nframes 30\nshow"));
                Assert.Contains("StageScreenUIController [Stage.Main]", game.Do("click NextButton\nframes 60\nshow"));
            }
        }
        finally
        {
            // Both process-wide settings are restored even when an assertion fails, since later
            // tests run in the same process.
            CultureInfo.CurrentCulture = culture;
            System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
        }
    }

    [Fact]
    public void MyPageShowsCoinsItemsAndCharactersAndAVillagersDetail()
    {
        using (var game = Open("GoToMyPage"))
        {
            string shown = game.Show();
            // A new save starts with 100 coins and no bombs.
            Assert.Contains("coinText: 100", shown);
            Assert.Contains("bomText: 0", shown);
            Assert.Contains("character Hero: BIISUTO", shown);
            Assert.Contains("character Shopper: RIN", shown);
            MyPageScreenUIController my_page = Object.FindObjectOfType<MyPageScreenUIController>();
            // The character in slot 2 must be one of the villagers. Its name is then used to check
            // the detail popup's title and its book entry.
            CharacterAssetManager.CharacterNameEnum villager = my_page.GetCharData(2).NameID;
            Assert.Contains(SingletonNode<CharacterAssetManager>.Instance.GetVilagers(), x => x.Name == villager);

            // Touching that villager opens its detail popup and marks its book entry NEW.
            shown = game.Do("send MyPageScreenUIEvent CharClicked Villager1\nframes 3\nshow");
            Assert.Contains("CharacterDetailPopUpUIController [MyPage.CharacterDetailPopUp]", shown);
            Assert.Contains("uiTitle: " + SingletonNode<CharacterAssetManager>.Instance.GetCharSet(villager).Label, shown);
            Assert.Equal((int)CharacterCollectionScreenUIListItem.BookStatusEnum.NEW, Status.CharacterCollectionBookStatus[(int)villager]);
        }
    }

    [Fact]
    public void AnUnreadAnnouncementAnimatesTheTreasureBoxFromItsClosedFrame()
    {
        // A bare GameRun is used instead of Open because the announcement entry must be recorded
        // after the splash but before My Page opens.
        using (var game = new GameRun())
        {
            game.Do("frames 600");
            Status.AddAnnounceCheckEntry(7);
            SingletonNode<GameRoot>.Instance.SendInterStateMessage<GameMainState>("GoToMyPage");
            // Twenty frames after opening, the box shows its Closed frame, and half a second later
            // it has moved on to Shining.
            Assert.Contains("selector treasureBoxAnimator: Closed", game.Do("frames 20\nshow"));
            Assert.Contains("selector treasureBoxAnimator: Shining", game.Do("wait 0.5\nshow"));
        }
    }

    [Fact]
    public void OthersMenuReachesSettingsTutorialAgreementAndTitle()
    {
        using (var game = Open("GoToMyPage"))
        {
            Assert.Contains("SettingsPopUpUIController", game.Do("click ToOtherButton\nframes 3\nclick OptionBtn\nframes 3\nshow"));
            Assert.Contains("OthersMenuPopUpUIController", game.Do("click BackBtn\nframes 3\nshow"));
            // The agreement button is checked only by the URL it asks to open, as printed on the
            // output.
            Assert.Contains("OpenURL: http://localhost:18650/villagegame/agreement", game.Do("click UserAgreementBtn"));
            // NextPage moves the tutorial to its second background, and back must then close the
            // popup entirely.
            string shown = game.Do("click TutorialBtn\nframes 3\ncall TutorialPopUpUIEvent.NextPage\nshow");
            Assert.Contains("sprite targetBackground: tutorial_2", shown);
            Assert.DoesNotContain("[MyPage.TutorialPopUp]", game.Do("back\nframes 3\nshow"));
            // Going to the title from the others menu must replace My Page rather than stack on
            // it.
            shown = game.Do("click ToOtherButton\nframes 3\nclick GoToTitleBtn\nframes 30\nshow");
            Assert.Contains("TitleGroupUIController [Title.Main]", shown);
            Assert.DoesNotContain("[MyPage.Main]", shown);
        }
    }

    [Fact]
    public void BgmOffMutesWhatPlaysNextAndStaysOffAfterARestartUntilTurnedOn()
    {
        // Starts from a folder where the story is done, so each Open lands on My Page with a
        // finished save.
        string save_folder = AfterTheStory();
        using (var game = Open("GoToMyPage", save_folder))
        {
            // Turning BGM off mutes the track already playing.
            Assert.Contains("bgmEnableLabel: OFF", game.Do("click ToOtherButton\nframes 3\nclick OptionBtn\nframes 3\nclick BGMToggle\nshow"));
            Assert.Contains("bgm: bgm_mypage (muted)", game.Show());
            // After leaving the menus, the book screen starts its own track, which must also come
            // up muted.
            Assert.Contains("bgm: bgm_opening01 (muted)", game.Do("click BackBtn\nback\nframes 3\nclick ToCollectionButton\nframes 10\nshow"));
            game.Do("quit");
        }
        using (var game = Open("GoToMyPage", save_folder))
        {
            // The OFF setting survives the restart. Toggling it on again restores the My Page
            // track at volume 0.6.
            Assert.Contains("bgm: bgm_mypage (muted)", game.Show());
            game.Do("click ToOtherButton\nframes 3\nclick OptionBtn\nframes 3\nclick BGMToggle");
            Assert.Contains("bgm: bgm_mypage vol=0.6", game.Show());
        }
    }

    [Fact]
    public void ShopSellsABombForItsPriceRefusesWhenCoinsAreShortAndCancels()
    {
        using (var game = Open("GoToMyPage"))
        {
            // Worked coins: the save starts at 100, and the bomb (item 0) costs 30, leaving 70.
            Assert.Contains("Welcome to my shop!", game.Do("call MyPageScreenUIEvent.GoToShopClick\nwait 3\nshow"));
            Assert.Contains("Bomb for 30 coins. Buy it?", game.Do("click ItemButton 0\nwait 2\nshow"));
            string shown = game.Do("click ConfirmYesBtn\nshow");
            Assert.Contains("coinText: 70", shown);
            Assert.Contains("bomText: 1", shown);
            // Answering No leaves the coins at 70.
            Assert.Contains("Maybe next time, then.", game.Do("click ItemButton 1\nwait 2\nclick ConfirmNoBtn\nshow"));
            Assert.Equal(70, Status.GetCurrentCoin());
            // Buying item 1 takes the coins from 70 to 20, so the potion costs 50. The next bomb
            // at 30 is then refused, and the potion count reads 1.
            game.Do("click ItemButton 1\nwait 2\nclick ConfirmYesBtn");
            shown = game.Do("click ItemButton 0\nwait 3\nshow");
            Assert.Contains("Bomb costs 30 coins. You do not have enough.", shown);
            Assert.Contains("coinText: 20", shown);
            Assert.Contains("potionText: 1", shown);
            // BackBtn must close the shop window.
            Assert.DoesNotContain("[MyPage.ShopWindow]", game.Do("click BackBtn\nframes 3\nshow"));
        }
    }

    [Fact]
    public void TheBookPagesOpensANewEntryAndShowsAnOpenedOnesDetail()
    {
        using (var game = Open("GoToMyPage"))
        {
            // Touching Hero first marks book entry 0 NEW. The book's first page then shows that
            // entry as NEW and the others as LOCKED.
            string shown = game.Do("send MyPageScreenUIEvent CharClicked Hero\nframes 3\nback\nframes 3\nclick ToCollectionButton\nframes 10\nshow");
            Assert.Contains("titleText: Character book 1/7", shown);
            Assert.Contains("CharName: Biisuto", shown);
            Assert.Contains("selector UISelector: NEW", shown);
            Assert.Contains("selector UISelector: LOCKED", shown);
            // The first ItemSelected on a NEW entry turns it OPENED in both the display and the
            // saved status.
            Assert.Contains("selector UISelector: OPENED", game.Do("call CharacterCollectionScreenUIEvent.ItemSelected 0\nshow"));
            Assert.Equal((int)CharacterCollectionScreenUIListItem.BookStatusEnum.OPENED, Status.CharacterCollectionBookStatus[0]);
            // A second ItemSelected on the now OPENED entry opens its detail.
            Assert.Contains("uiTitle: Biisuto", game.Do("call CharacterCollectionScreenUIEvent.ItemSelected 0\nframes 3\nshow"));
            // Paging works both by a left swipe and by PrevPage.
            Assert.Contains("titleText: Character book 2/7", game.Do("back\nframes 3\nswipe left\nshow"));
            Assert.Contains("titleText: Character book 1/7", game.Do("call CharacterCollectionScreenUIEvent.PrevPage\nshow"));
            Assert.Contains("MyPageScreenUIController [MyPage.Main]", game.Do("back\nframes 10\nshow"));
        }
    }

    [Fact]
    public void CoinsItemsCharactersAndTheBookAreStillThereAfterARestart()
    {
        string save_folder;
        using (var game = Open("GoToMyPage"))
        {
            save_folder = game.SaveFolder;
            // Buys one bomb (100 to 70 coins), then touches Pet and quits. Quitting must leave
            // ds.dat in the save folder.
            game.Do("call MyPageScreenUIEvent.GoToShopClick\nwait 3\nclick ItemButton 0\nwait 2\nclick ConfirmYesBtn\nclick BackBtn\nframes 3");
            game.Do("send MyPageScreenUIEvent CharClicked Pet\nframes 3\nquit");
            Assert.True(File.Exists(Path.Combine(save_folder, "ds.dat")));
        }
        using (var game = Open("GoToMyPage", save_folder))
        {
            string shown = game.Show();
            // After the restart the coins, the bomb and a character list holding only 0 remain.
            // The entry the Pet touch marked, BURIIZA's, must still be NEW.
            Assert.Contains("coinText: 70", shown);
            Assert.Contains("bomText: 1", shown);
            Assert.Equal(new[] { 0 }, Status.UserCharacterList);
            Assert.Equal((int)CharacterCollectionScreenUIListItem.BookStatusEnum.NEW, Status.CharacterCollectionBookStatus[(int)CharacterAssetManager.CharacterNameEnum.BURIIZA]);
        }
    }

    [Fact]
    public void TouchingAnOpenedCharacterAgainLeavesItOpened()
    {
        using (var game = Open("GoToMyPage"))
        {
            // Sets entry 0 to OPENED directly, then touches Hero. Touching must not drop an OPENED
            // entry back to NEW.
            Status.UpdateCharacterCollection(0, (int)CharacterCollectionScreenUIListItem.BookStatusEnum.OPENED);
            game.Do("send MyPageScreenUIEvent CharClicked Hero");
            Assert.Equal((int)CharacterCollectionScreenUIListItem.BookStatusEnum.OPENED, Status.CharacterCollectionBookStatus[0]);
        }
    }

    [Fact]
    public void ACharacterIsAddedOnceAndItsAutoItemTogglesBack()
    {
        using (var game = Open("GoToMyPage"))
        {
            // AddCharacterList returns true only on the first add of a character. RIZA is appended
            // as 5 after the starting 0.
            Assert.True(Status.AddCharacterList(CharacterAssetManager.CharacterNameEnum.RIZA));
            Assert.False(Status.AddCharacterList(CharacterAssetManager.CharacterNameEnum.RIZA));
            Assert.Equal(new[] { 0, 5 }, Status.UserCharacterList);
            // ToggleAutoEquippedItem returns the new state: on the first call and off on the
            // second. The potion's flag is not affected by the bomb's.
            Assert.True(Status.ToggleAutoEquippedItem(ShopItemListAsset.ItemIDEnum.BOM));
            Assert.False(Status.IsAutoEquippedItem(ShopItemListAsset.ItemIDEnum.POTION));
            Assert.False(Status.ToggleAutoEquippedItem(ShopItemListAsset.ItemIDEnum.BOM));
        }
    }

    [Fact]
    public void ATransferCodesDataBringsCoinsItemsCharactersAndTheBookToAnotherDevice()
    {
        string exported;
        using (var game = Open("GoToMyPage"))
        {
            // Worked values: coins 100 - 55 = 45 and potions 0 + 2 = 2, MINA (9) is added and made
            // main, and entry 9 is OPENED.
            Status.AdjustUserCoin(-55);
            Status.AdjustUserItem(ShopItemListAsset.ItemIDEnum.POTION, 2);
            Status.AddCharacterList(CharacterAssetManager.CharacterNameEnum.MINA);
            Status.SetMainCharacter(CharacterAssetManager.CharacterNameEnum.MINA);
            Status.UpdateCharacterCollection(9, (int)CharacterCollectionScreenUIListItem.BookStatusEnum.OPENED);
            exported = SingletonNode<DataStorageManager>.Instance.ExportData();
        }
        using (var game = new GameRun())
        {
            // The import happens in a fresh run on a new folder, standing for the other device.
            game.Do("frames 600");
            // failed starts true, so the test also fails if the callback never runs.
            bool failed = true;
            SingletonNode<DataStorageManager>.Instance.ImportDataFromJSON(exported, (is_error) => failed = is_error);
            // LoadUserData is called after the import so that the manager reads the imported
            // values before they are checked.
            Status.LoadUserData();
            Assert.False(failed);
            Assert.Equal(45, Status.GetCurrentCoin());
            Assert.Equal(2, Status.GetCurrentPotion());
            Assert.Equal(new[] { 0, 9 }, Status.UserCharacterList);
            Assert.Equal(CharacterAssetManager.CharacterNameEnum.MINA, Status.GetMainCharacter());
            Assert.Equal((int)CharacterCollectionScreenUIListItem.BookStatusEnum.OPENED, Status.CharacterCollectionBookStatus[9]);
        }
    }
}
