/*
 * Drives the game-main state. On Init it reads the saved title-flow step and shows one of three
 * things: the first-install screen, the story window, or a loading popup that registers and checks
 * the user before spawning the Title state machine. Update then drains each known UI's event queue
 * in turn and answers each event by switching popups, opening URLs or starting the
 * register-and-check chain. InterStateMessage lets other states ask for scene changes or shared
 * popups. Every UI lookup casts CurrentState to GameMainState, and nearly every handler and
 * callback overwrites the shared cur_data field, so later code reads whichever UI was assigned
 * last.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;
using UIHelpers;

/// <summary>
/// A StateNode whose work happens in Init, Update and InterStateMessage. Destroy and UpdatePerFrame
/// are empty, so per-frame timing plays no part here and all reactions come from the event polling
/// in Update.
/// </summary>
public class GameMainLoopNode : StateNode {

    /// <summary>
    /// Shared scratch slot for the UIData being handled. It is reassigned by the window flow, by
    /// each event handler and by async callbacks. Any code that reads it after an await-style
    /// callback gets the value written most recently, not the one present when the callback was
    /// registered.
    /// </summary>
    UIData cur_data;

    /*
     * Window Title flow state enumeration
     */
    
    enum FirstInstallWindowTitleStateEnum{
        /// <summary>
        /// The values are persisted as ints under "TitleFlowState": FIRST_INIT is 0, USER_AGREEMENT
        /// 1, STORY 2 and COMPLETED 3. Reordering or inserting members would change what
        /// already-saved values mean.
        /// </summary>
        FIRST_INIT,
        USER_AGREEMENT,
        STORY,
        COMPLETED
    }

    /*
     * Default constructor
     */

    public GameMainLoopNode() {

    }

    /// <summary>
    /// Stores the owning state before anything else runs, because every helper below reads
    /// CurrentState as a GameMainState to find its UI data. If the cast fails, those lookups throw.
    /// </summary>
    public override void Init(StateMachine current_state) {

        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, this.GetType().Name, MethodBase.GetCurrentMethod().Name));
        CurrentState = current_state;

        // Shows the first window straight away, chosen from the persisted flow step, so the user
        // sees something before the first Update poll.
        showNextWindow();
    }

    /*
     * GooglePlayService manipulate
     */

    void authenticationSucceededEvent(string param){

        //disabling delegate
        GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
        // Both handlers are removed whichever outcome arrives, so each subscription made in
        // initGooglePlayService yields at most one callback.
        GPGManager.authenticationFailedEvent -= authenticationFailedEvent;

        // After sign-in succeeds, the locally held trophy status is pushed to the play service.
        SingletonNode<UserStatusManager>.Instance.PushAllSNSThropyStatus();

        // The HUD's play-service button is refreshed only when the HUD prefab is already loaded.
        // Otherwise there is no controller to update yet.
        UIData data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.HudMain");
        if (data != null && data.IsLoaded) {
            ((HudMainGroupUIController)data.ControllerObject).UpdatePlayServiceButton();
        }
    }

    /// <summary>
    /// Failure only unsubscribes and logs the error. No retry is started here, so sign-in is
    /// attempted again only when showHud calls initGooglePlayService another time.
    /// </summary>
    void authenticationFailedEvent(string error){
        //disabling delegate
        GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
        GPGManager.authenticationFailedEvent -= authenticationFailedEvent;

        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]Error:{3}", DateTime.UtcNow, this.GetType().Name, MethodBase.GetCurrentMethod().Name, error));
    }

    /// <summary>
    /// Starts sign-in only when the user is not signed in already; a signed-in user triggers
    /// neither event nor callback.
    /// </summary>
    void initGooglePlayService(){

        if (!PlayGameServices.isSignedIn()){
            GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
            GPGManager.authenticationFailedEvent += authenticationFailedEvent;
            // The result arrives asynchronously through the two handlers subscribed just above, so
            // they must be attached before authenticate is called.
            PlayGameServices.authenticate();
        }
    }

    /*
     * Cheat HUD manipulate
     */

    void showCheatHud() {
        // The cheat HUD is shown only if the state's UI list defines it. When it exists, its
        // prefab is loaded into the notification layer on first use and appended above the current
        // view.
        UIData data = (CurrentState as GameMainState).ListOfUI.GetUIData("_CHEAT_MODE_HUD");

        if (data != null) {
            HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]CHEAT MODE ENABLED!!!", DateTime.UtcNow, this.GetType().Name, MethodBase.GetCurrentMethod().Name));
            if (!data.IsLoaded) {
                data.LoadPrefabs(SingletonNode<ViewManager>.Instance.NotificationLayer);
            }
            SingletonNode<ViewManager>.Instance.AppendView(data.ControllerObject);
        }
    }
    
    /*
     * HUD manipulate
     */
    
    void showHud() {
        // The HUD is appended rather than swapped in, so it sits alongside whatever view is
        // current.
        UIData data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.HudMain");
        
        if (data != null) {
            // Unlike most loads in this class, this one is guarded by a null controller instead of
            // IsLoaded. The prefab is created once and reused on later calls.
            if (data.ControllerObject == null) {
                data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
            }
            
            SingletonNode<ViewManager>.Instance.AppendView(data.ControllerObject);
            
            // Play-service sign-in is tied to the HUD appearing, so it starts each time the Title
            // flow brings the HUD up.
            initGooglePlayService();
        }
    }
    
    /// <summary>
    /// Detaches the HUD view without unloading its prefab. A later showHud therefore reuses the
    /// same controller.
    /// </summary>
    void RemoveHud() {
        UIData data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.HudMain");
        
        // Both checks keep this harmless when the HUD was never defined or never loaded.
        if (data != null && data.ControllerObject != null) {
            SingletonNode<ViewManager>.Instance.RemoveView(data.ControllerObject);
        }
    }
    
    // MARK: spawn methods
    
    void spawnTitle() {
        // Title is the only spawn that brings the HUD back; Stage, MyPage and CharacterCollection
        // all remove it first.
        showHud();
        (CurrentState as GameMainState).CurrentStateMachineManager.SpawnStateMachine("Title");
    }
    
    void spawnStage() {
        // The HUD is removed before the Stage machine spawns, so it is gone when that machine
        // starts.
        RemoveHud();
        (CurrentState as GameMainState).CurrentStateMachineManager.SpawnStateMachine("Stage");
    }
    
    void spawnMyPage() {
        RemoveHud();
        (CurrentState as GameMainState).CurrentStateMachineManager.SpawnStateMachine("MyPage");
    }
    
    void spawnCharacterCollection() {
        RemoveHud();
        (CurrentState as GameMainState).CurrentStateMachineManager.SpawnStateMachine("CharacterCollection");
    }
    
    /*
     * Sharedの通知型POP-Up
     */
    void showErrorPopUp(string message, string title, Action callback){
        // Generic one-button popup used through InterStateMessage. The prefab loads into the
        // notification layer on first use, and later calls only rewrite its texts and callback.
        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.NotificationPopUp");
        if (cur_data != null) {
            
            if (!cur_data.IsLoaded) {
                cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.NotificationLayer);
            }
            
            // The callback is kept both in the UIData parameters and on the controller itself. A
            // null callback is stored as given.
            cur_data.ParameterData["callback"] = callback;
            ((SharedTextPopUpUIController)cur_data.ControllerObject).CompleteCB = callback;
            ((SharedTextPopUpUIController)cur_data.ControllerObject).TitleText = title;
            ((SharedTextPopUpUIController)cur_data.ControllerObject).DetailText = message;
            
            SingletonNode<ViewManager>.Instance.ShowPopUp(cur_data.ControllerObject);
        }
    }
    
    /*
     * Sharedの確認型POP-Up
     */
    void showConfirmPopUp(string title, string message, ViewManager.ConfirmButtonTypeEnum dialog_type = ViewManager.ConfirmButtonTypeEnum.BUTTON_TYPE_BUY_PRESENT, Action<int> callback = null){
        // Two-button popup that reuses one prefab, like the one above. When callers omit them, the
        // confirm type defaults to BUTTON_TYPE_BUY_PRESENT and the callback to null.
        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.TwoButtonsPoUp");
        if (cur_data != null) {
            
            if (!cur_data.IsLoaded) {
                cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.NotificationLayer);
            }
            
            ((SharedTwoButtonsPopUpUIController)cur_data.ControllerObject).CallBack = callback;
            ((SharedTwoButtonsPopUpUIController)cur_data.ControllerObject).TitleText = title;
            ((SharedTwoButtonsPopUpUIController)cur_data.ControllerObject).DetailText = message;
            ((SharedTwoButtonsPopUpUIController)cur_data.ControllerObject).ConfirmType = dialog_type;
            
            SingletonNode<ViewManager>.Instance.ShowPopUp(cur_data.ControllerObject);
        }
    }
    
    
    void showNextWindow(){
        
        // The saved int is cast straight to the enum. A stored value outside 0 to 3 matches no
        // case below, and no window is shown.
        FirstInstallWindowTitleStateEnum first_install_state = (FirstInstallWindowTitleStateEnum)SingletonNode<DataStorageManager>.Instance.Read<int>("TitleFlowState");
        
        switch (first_install_state){
                
        case FirstInstallWindowTitleStateEnum.FIRST_INIT:
        case FirstInstallWindowTitleStateEnum.USER_AGREEMENT:
            
            // FIRST_INIT and USER_AGREEMENT both use the initial screen and differ only in the
            // state the screen starts in.
            cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.InitialScreen");
            
            //Window画面のLoad
            cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
            if (cur_data != null && cur_data.ControllerObject != null) {
                
                // With a saved step of 1 (USER_AGREEMENT) the screen reopens on the agreement
                // page; with 0 it starts from INITIAL_STATE.
                if (first_install_state == FirstInstallWindowTitleStateEnum.USER_AGREEMENT){
                    //データ復元先から戻った時
                    ((InitialScreenUIController)cur_data.ControllerObject).ActiveState = InitialScreenUIController.UIStateEnum.USERAGREEMENT_STATE;
                }
                else{
                    ((InitialScreenUIController)cur_data.ControllerObject).ActiveState = InitialScreenUIController.UIStateEnum.INITIAL_STATE;
                }
                
                // ChangeView replaces the current view, whereas the HUD code above appends.
                SingletonNode<ViewManager>.Instance.ChangeView(cur_data.ControllerObject);
            }

            break;
            
        case FirstInstallWindowTitleStateEnum.STORY:
            
            // The story window is loaded and shown with no initial state set, and it is not
            // wrapped by any of Update's event blocks.
            cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.StoryWindow");
            
            if (cur_data != null) {
                cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.WindowLayer);
                SingletonNode<ViewManager>.Instance.ChangeView(cur_data.ControllerObject);
            }
            
            break;
        case FirstInstallWindowTitleStateEnum.COMPLETED:
            
            // Step 3 (COMPLETED) skips first-install screens and shows the loading popup in the
            // splash layer while the user is verified with the server.
            cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.LoadingStatusPopUp");
            
            if(!cur_data.IsLoaded){
                cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.SplashLayer);
            }
            
            SingletonNode<ViewManager>.Instance.ChangeView(cur_data.ControllerObject);
            
            // Defined as a lambda so the same check runs either right away, for a known user ID,
            // or after a fresh registration succeeds.
            Action check_user = () => {
                SingletonNode<UserStatusManager>.Instance.CheckUser((bool is_error, string err_message) => {
                    cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.LoadingStatusPopUp");
                    // The loading popup is removed before branching, so both success and error
                    // continue with it already gone.
                    SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () => {
                        if (!is_error) {
                            SingletonNode<GameRoot>.Instance.InitOmotenashi();
                            spawnTitle();
                        } else {
                            // When the check supplies no error message, the generic server-failure
                            // text is shown. Dismissing the popup switches to offline mode and
                            // still reaches Title.
                            SingletonNode<ViewManager>.Instance.ShowErrorPopUp(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_TITLE_TEXT, GameTextAsset.LocalizationTargetEnum.JP), err_message == null ? SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_SERVER_FAILURE_TEXT, GameTextAsset.LocalizationTargetEnum.JP) : err_message, () => {
                                //Going Offline mode
                                HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]OFFLINE MODE", DateTime.UtcNow, this.GetType().Name, MethodBase.GetCurrentMethod().Name));
                                // The flow step is already COMPLETED on this path, so nothing is
                                // saved here, unlike the registration-failure branch below.
                                SingletonNode<UserStatusManager>.Instance.IsOFFLINEMode = true;
                                spawnTitle();
                            });
                        }
                    });
                });
            };
            
            // A null user ID means this device has no server account yet, so it must register
            // before the check can run.
            if (SingletonNode<UserStatusManager>.Instance.GetUserID()==null) {
                SingletonNode<UserStatusManager>.Instance.RegisterUser((bool is_error) => {
                    if (!is_error) {
                        check_user();
                    } else {
                        // Registration failure offers no error message of its own, so the fixed
                        // server-failure text is used. Here the loading popup stays up until this
                        // popup is dismissed.
                        SingletonNode<ViewManager>.Instance.ShowErrorPopUp(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_TITLE_TEXT, GameTextAsset.LocalizationTargetEnum.JP), SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_SERVER_FAILURE_TEXT, GameTextAsset.LocalizationTargetEnum.JP), () => {
                            //Going Offline mode
                            HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]OFFLINE MODE", DateTime.UtcNow, this.GetType().Name, MethodBase.GetCurrentMethod().Name));
                            SingletonNode<UserStatusManager>.Instance.IsOFFLINEMode = true;
                            cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.LoadingStatusPopUp");
                            SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () => {
                                // The save happens only after the loading view has been removed,
                                // right before Title spawns.
                                SingletonNode<DataStorageManager>.Instance.Save("TitleFlowState",(int)FirstInstallWindowTitleStateEnum.COMPLETED);
                                spawnTitle();
                            });
                        });
                    }
                });
            } else {
                // A user ID exists, so registration is skipped and the check runs directly.
                check_user.Invoke();
            }

            break;
        }
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    public override void Update() {
        
        /*
         * HUD Group
         */
        
        //HUD メインHUD
        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.HudMain");
        // Each block below looks up one UI and, if it is defined, drains every queued event for
        // its controller before moving to the next UI. The blocks run in a fixed order every
        // Update.
        if (cur_data != null) {
            
            UIEventData event_data;
            
            //イベントがある限り繰り返す
            while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data)) {
                
                switch (event_data.EventName) {
                // Any OnClick from the HUD opens the menu popup; the HUD sends no other event name
                // that is handled.
                case "OnClick":
                    
                    HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]", DateTime.UtcNow, this.GetType().Name, MethodBase.GetCurrentMethod().Name));
                    
                    //POPUP MenuPopUp画面を移す
                    cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.MenuPopUp");
                    // The menu prefab is loaded on each open, then shown through the popup
                    // container, which replaces the current popup.
                    if (cur_data != null) {
                        cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
                        
                        SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
                    }
                    
                    break;
                }
            }
        }

        //POPUP アナウンス画面
        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.AnnouncementListPopUp");
        
        // The announcement popup has two pages. OnBack steps from the item detail back to the
        // list, and from the list back to the menu.
        if (cur_data != null) {
            
            UIEventData event_data;
            
            //イベントがある限り繰り返す
            while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data)) {
                
                switch (event_data.EventName) {
                case "OnBack":
                    
                    // The action for OnBack depends on the page currently shown, so the same
                    // button event has different effects.
                    switch(((AnnouncementListPopUpUIController)cur_data.ControllerObject).ActiveState){
                        
                    case AnnouncementListPopUpUIController.UIStateEnum.ITEM_STATE:
                        
                        //戻るボタンはアイテムステートの時は戻るを置く変えるけど
                        ((AnnouncementListPopUpUIController)cur_data.ControllerObject).ActiveState = AnnouncementListPopUpUIController.UIStateEnum.LIST_STATE;
                        ((AnnouncementListPopUpUIController)cur_data.ControllerObject).UpdateUI();
                        
                        break;
                        
                    case AnnouncementListPopUpUIController.UIStateEnum.LIST_STATE:
                        //POPUP MenuPopUp画面を移す
                        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.MenuPopUp");
                        if (cur_data != null) {
                            cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
                            
                            SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
                        }
                        break;
                    }
                    
                    break;
                    
                // The event carries the tapped row in EventParam["ItemIndex"], which must be a
                // boxed int for the unboxing cast to succeed. The page switches to ITEM_STATE
                // before the detail is filled in.
                case "ListItemClick":
                    //アイテム候補の方で変える
                    ((AnnouncementListPopUpUIController)cur_data.ControllerObject).ActiveState = AnnouncementListPopUpUIController.UIStateEnum.ITEM_STATE;
                    ((AnnouncementListPopUpUIController)cur_data.ControllerObject).ShowDetail((int)event_data.EventParam["ItemIndex"]);
                    break;
                }
            }
        }
        
        /*
         * 問い合わせ画面
         */
        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.InquiryPopUp");
        
        // The inquiry popup returns to the menu on OnBack or opens support in the external browser
        // on OnInquiry.
        if (cur_data != null) {
            UIEventData event_data;
            
            //イベントがある限り繰り返す
            while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data)) {
                
                switch (event_data.EventName) {
                case "OnBack":
                    
                    //POPUP MenuPopUp画面を移す
                    cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.MenuPopUp");
                    if (cur_data != null) {
                        cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
                        
                        SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
                    }
                    
                    break;
                case "OnInquiry":
                    
                    // The support URL is built from the current user ID, which can still be null
                    // if registration has not finished.
                    Application.OpenURL(SingletonNode<CommunicationManager>.Instance.GetCustomerSupportUrl(SingletonNode<UserStatusManager>.Instance.GetUserID()));
                    
                    break;
                }
            }
        }
        
        /*
         * 初回起動画面
         */
        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.InitialScreen");
        
        // The initial screen drives first-install consent: agree or start fresh, decline, read the
        // terms, go back, or restore existing data.
        if (cur_data != null) {
            UIEventData event_data;
            
            //イベントがある限り繰り返す
            while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data)) {
                
                switch (event_data.EventName) {
                // Both events run the same sign-up chain: show the loading popup, register, check
                // the user, then save COMPLETED and spawn Title.
                case "OnFreshInit":
                case "OnAgree":
                    // The removed controller is the initial screen's, read now. The lambda reads
                    // cur_data only later, inside its own callback.
                    SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () => {
                        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.LoadingStatusPopUp");
                        if(!cur_data.IsLoaded){
                            cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.SplashLayer);
                        }
                        
                        SingletonNode<ViewManager>.Instance.ChangeView(cur_data.ControllerObject);
                        
                        //ユーザーIDアクセス中
                        
                        SingletonNode<UserStatusManager>.Instance.IsOFFLINEMode = false; //Enable online
                        // Registration always runs on this path, even if a user ID already exists;
                        // it is not gated the way showNextWindow gates it.
                        SingletonNode<UserStatusManager>.Instance.RegisterUser((bool is_error) => {
                            if (!is_error) {
                                // Runs only after registration succeeds. Its result decides
                                // between the normal start and the offline fallback.
                                SingletonNode<UserStatusManager>.Instance.CheckUser((bool is_check_error, string check_err_message) => {
                                    
                                    
                                    if(!is_check_error){
                                        SingletonNode<GameRoot>.Instance.InitOmotenashi();
                                        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.LoadingStatusPopUp");
                                        SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () => {
                                            // Saving COMPLETED means the next launch takes the
                                            // loading path in showNextWindow instead of this
                                            // screen.
                                            SingletonNode<DataStorageManager>.Instance.Save("TitleFlowState",(int)FirstInstallWindowTitleStateEnum.COMPLETED);
                                            spawnTitle();
                                        });
                                        
                                    }else{
                                        // On a failed check, dismissing the error popup still
                                        // saves COMPLETED and spawns Title, with offline mode set
                                        // to true.
                                        SingletonNode<ViewManager>.Instance.ShowErrorPopUp(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_TITLE_TEXT, GameTextAsset.LocalizationTargetEnum.JP), check_err_message == null ? SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_SERVER_FAILURE_TEXT, GameTextAsset.LocalizationTargetEnum.JP) : check_err_message, () => {
                                            //Going Offline mode
                                            HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]OFFLINE MODE", DateTime.UtcNow, this.GetType().Name, MethodBase.GetCurrentMethod().Name));
                                            SingletonNode<UserStatusManager>.Instance.IsOFFLINEMode = true;
                                            cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.LoadingStatusPopUp");
                                            SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () => {
                                                SingletonNode<DataStorageManager>.Instance.Save("TitleFlowState",(int)FirstInstallWindowTitleStateEnum.COMPLETED);
                                                spawnTitle();
                                            });
                                
                                        });
                                    }
                                });
                            } else {
                                // Registration failure takes the same offline fallback as a failed
                                // check, but always with the fixed server-failure text.
                                SingletonNode<ViewManager>.Instance.ShowErrorPopUp(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_TITLE_TEXT, GameTextAsset.LocalizationTargetEnum.JP), SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_SERVER_FAILURE_TEXT, GameTextAsset.LocalizationTargetEnum.JP), () => {
                                    //Going Offline mode
                                    HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]OFFLINE MODE", DateTime.UtcNow, this.GetType().Name, MethodBase.GetCurrentMethod().Name));
                                    SingletonNode<UserStatusManager>.Instance.IsOFFLINEMode = true;
                                    cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.LoadingStatusPopUp");
                                    SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () => {
                                        SingletonNode<DataStorageManager>.Instance.Save("TitleFlowState",(int)FirstInstallWindowTitleStateEnum.COMPLETED);
                                        spawnTitle();
                                    });

                                });
                            }
                        });
                    });
                    
                    break;
                // Declining moves the screen to its caution page instead of leaving it, so the
                // user stays in the consent flow.
                case "OnNotAgree":
                    //利用規約の画面へ
                    
                    ((InitialScreenUIController)cur_data.ControllerObject).ActiveState = InitialScreenUIController.UIStateEnum.CAUTION_STATE;
                    ((InitialScreenUIController)cur_data.ControllerObject).UpdateUI();
                    break;
                    
                // Opens the agreement terms in the external browser; the screen's state is left
                // unchanged.
                case "OnUserAgreement":
                    
                    Application.OpenURL(SingletonNode<CommunicationManager>.Instance.GetUserAgreementUrl());
                    break;
                // Back only steps from the caution page to the agreement page. In every other
                // state the event is ignored.
                case "OnBack":
                    switch(((InitialScreenUIController)cur_data.ControllerObject).ActiveState){
                        
                    case InitialScreenUIController.UIStateEnum.CAUTION_STATE:
                        
                        ((InitialScreenUIController)cur_data.ControllerObject).ActiveState = InitialScreenUIController.UIStateEnum.USERAGREEMENT_STATE;
                        ((InitialScreenUIController)cur_data.ControllerObject).UpdateUI();
                        
                        break;
                        
                    default:
                        
                        break;
                    }
                    
                    
                    break;
                // Opens the data-restore window in the popup layer in its entry state. ChangeView
                // replaces the initial screen.
                case "OnRestoreConfirmed":
                    cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.DataRestoreWindow");
                    
                    if (cur_data != null) {
                        cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
                        
                        ((DataRestoreWindowUIController)cur_data.ControllerObject).ActiveState = DataRestoreWindowUIController.UIStateEnum.ENTRY_STATE;
                        
                        SingletonNode<ViewManager>.Instance.ChangeView(cur_data.ControllerObject);
                    }
                    
                    break;
                }
            }
        }
            
        /*
         * データ復旧ウィンドウ初回起動
         */
        
        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.DataRestoreWindow");
        
        if (cur_data != null){
            UIEventData event_data;
            
            while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data)) {
                
                switch (event_data.EventName) {                    
                // Validation may show an error popup or start the restore. The window stays open
                // on either error.
                case "OnConfirmed":
                    //バリデーションして、もしvalidならば値を受け継ぎ、ってかんじか
                    validateDataRestoreWindowValue((DataRestoreWindowUIController)cur_data.ControllerObject);
                    break;
                case "OnBack":
                    
                    // Rebuilds the window from the saved flow step. For example, a stored 1
                    // reopens the initial screen on its agreement page.
                    showNextWindow();
                    
                    break;
                // Emitted once restored data is ready to apply. The window is removed first, and
                // the import runs in the removal callback.
                case "OnApplyData":
                    
                    HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]ApplyData", DateTime.UtcNow, this.GetType().Name, MethodBase.GetCurrentMethod().Name));
                    
                    SingletonNode<ViewManager>.Instance.RemoveView(cur_data.ControllerObject, () => {
                        //At this point, load the data, serverから取ってくる。
                        dummyDataRestore();
                    });
                    
                    break;
                }
            }
        }
        
        /*
         * データ復旧ウィンドウPOPUP
         */
        
        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.DataRestorePopUp");
        
        // The restore popup reached from the menu has a confirm page and a result page, moved
        // between by OnConfirmed and OnBack.
        if (cur_data != null) {
            UIEventData event_data;
            
            while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data)) {
                
                switch (event_data.EventName) {
                // Completion returns to the menu popup, the same way as OnBack from the confirm
                // page below.
                case "OnCompleted":
                    //MenuPopUpへ戻る
                    //POPUP MenuPopUp画面を移す
                    cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.MenuPopUp");
                    if (cur_data != null) {
                        cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
                        
                        SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
                    }
                    break;
                // Confirming only flips the page to the result state and redraws it. No restore
                // call is made from this handler.
                case "OnConfirmed":
                    
                    ((DataRestorePopUpUIController)cur_data.ControllerObject).ActiveState = DataRestorePopUpUIController.UIStateEnum.RESULT_STATE;
                    ((DataRestorePopUpUIController)cur_data.ControllerObject).UpdateUI();
                    
                    break;
                case "OnBack":
                    
                    // From CONFIRM_STATE, Back returns to the menu; from RESULT_STATE it returns
                    // to the code-entry confirm page.
                    switch(((DataRestorePopUpUIController)cur_data.ControllerObject).ActiveState){
                        
                    case DataRestorePopUpUIController.UIStateEnum.CONFIRM_STATE:
                        
                        //POPUP MenuPopUp画面を移す
                        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.MenuPopUp");
                        
                        if (cur_data != null) {
                            cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
                            
                            SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
                        }
                        
                        break;
                        
                    case DataRestorePopUpUIController.UIStateEnum.RESULT_STATE:
                        //引き継ぎコード入力状態へ戻す
                        ((DataRestorePopUpUIController)cur_data.ControllerObject).ActiveState = DataRestorePopUpUIController.UIStateEnum.CONFIRM_STATE;
                        ((DataRestorePopUpUIController)cur_data.ControllerObject).UpdateUI();
                        
                        break;
                    }
                    
                    break;
                }
            }
        }
        
        /*
         * Menu画面POPUP
         */
        
        cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.MenuPopUp");
        
        // The menu popup is the hub that the other popups return to. Each click swaps the
        // container's popup for the chosen one.
        if (cur_data != null) {
            UIEventData event_data;
            
            while (SingletonNode<ViewManager>.Instance.GetEventData(cur_data.ControllerObject, out event_data)) {
                
                switch (event_data.EventName) {
                // The announcement popup always opens on its list page, whatever page it last
                // showed.
                case "OnAnnounceClicked":
                    //お知らせ画面へ移動
                    
                    cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.AnnouncementListPopUp");
                    
                    if (cur_data != null) {
                        cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
                        ((AnnouncementListPopUpUIController)cur_data.ControllerObject).ActiveState = AnnouncementListPopUpUIController.UIStateEnum.LIST_STATE;
                        SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
                    }
                    
                    break;
                // The restore popup always opens on its confirm page.
                case "OnDataRestoreClicked":
                    //データ連携画面へ移動
                    
                    cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.DataRestorePopUp");
                    
                    if (cur_data != null) {
                        cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
                        ((DataRestorePopUpUIController)cur_data.ControllerObject).ActiveState = DataRestorePopUpUIController.UIStateEnum.CONFIRM_STATE;
                        
                        SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
                    }
                    
                    break;
                case "OnInquiryClicked":
                    //問い合わせ画面へ移動
                    cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.InquiryPopUp");
                    
                    if (cur_data != null) {
                        cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.PopUpLayer);
                        
                        SingletonNode<ViewManager>.Instance.ChangePopUpWithContainer(cur_data.ControllerObject);
                    }
                    
                    break;
                // Opens a fixed web address in the external browser instead of any in-game screen.
                case "OnGameCenterClicked":
                    //ゲームセンターWEBへ
                    Application.OpenURL("http://google.co.jp");
                    break;
                // Other menu events are consumed and dropped, so they do not stay queued.
                default:
                    
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// GAMEを終了する時はDestroyを呼ぶ、けどstateのDestroyを呼んだから直ちにGCってわけじゃない。
    /// Nodeレベルのメモリー開放処理は記載しておこう。
    /// </summary>
    public override void Destroy() {
        
    }

    /// <summary>
    /// Updates the per frame.
    /// </summary>
    public override void UpdatePerFrame(float delta_time) {
        
    }

    /*
     * データ復旧ロジック
     */
    void validateDataRestoreWindowValue(DataRestoreWindowUIController ui_controller){
        
        // Checks run in order and stop at the first failure. Blank fields give the empty-field
        // message even when the password would also be wrong, and ReStoreData runs only after both
        // checks pass.
        if (!ui_controller.CheckNonEmptyField()){
            cur_data =(CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.NotificationPopUp");
            if (cur_data != null) {
                cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.NotificationLayer);
                ((SharedTextPopUpUIController)cur_data.ControllerObject).TitleText = ui_controller.GetUIParameter(DataRestoreWindowUIController.UIParameterListEnum.DataRestoreErrorTitle);
                ((SharedTextPopUpUIController)cur_data.ControllerObject).DetailText = SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_EMPTY_FIELD_TEXT, GameTextAsset.LocalizationTargetEnum.JP);
                SingletonNode<ViewManager>.Instance.ShowPopUp(cur_data.ControllerObject);
            }
            
            // Returning leaves the restore window open under the error popup, so the user can
            // correct the input.
            return;
            
        }else if (!ui_controller.CheckPassword()){
            //エラーならエラーを出す
            cur_data = (CurrentState as GameMainState).ListOfUI.GetUIData("GameMain.NotificationPopUp");
            if (cur_data != null) {
                cur_data.LoadPrefabs(SingletonNode<ViewManager>.Instance.NotificationLayer);
                ((SharedTextPopUpUIController)cur_data.ControllerObject).TitleText = ui_controller.GetUIParameter(DataRestoreWindowUIController.UIParameterListEnum.DataRestoreErrorTitle);
                ((SharedTextPopUpUIController)cur_data.ControllerObject).DetailText = SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_WRONG_PASSWORD, GameTextAsset.LocalizationTargetEnum.JP);
                SingletonNode<ViewManager>.Instance.ShowPopUp(cur_data.ControllerObject);
            }
            
            return;
            
        }else{
            // Both checks passed, so the controller performs the restore itself. This method gets
            // no result back from it.
            ui_controller.ReStoreData();
        }
    }
    
    /// <summary>
    /// Inters the state message.
    /// </summary>
    /// <returns>The state message.</returns>
    /// <param name="key">Key.</param>
    /// <param name="data">Data.</param>
    public override void InterStateMessage(string key, object data) {
        
        // The as cast gives null for non-dictionary data. Only the two popup cases index
        // data_dict, so every other key accepts any data, null included.
        Dictionary<string, object> data_dict = data as Dictionary<string, object>;
        
        switch (key) {
        case "GoToMyPage":
            spawnMyPage();
            break;
        case "GoToTitle":
            spawnTitle();
            break;
        case "GoToStage":
            spawnStage();
            break;
        case "RemoveHud":
            RemoveHud();
            break;
        case "GoToCharacterCollection":
            
            spawnCharacterCollection();
            
            break;
        
        case "ShowErrorPopUp":
            // The dictionary must contain the keys message, title and callback, or the indexer
            // throws. Values of the wrong type become null through the as casts.
            showErrorPopUp(data_dict["message"] as string, data_dict["title"] as string, data_dict["callback"] as Action);
            break;
            
        case "ShowConfirmPopUp":
            
            // confirm_type must be a boxed int, because unboxing any other boxed type throws
            // before the enum cast. Note that title comes first here, while showErrorPopUp takes
            // message first.
            showConfirmPopUp(data_dict["title"] as string, data_dict["message"] as string, (ViewManager.ConfirmButtonTypeEnum)((int)data_dict["confirm_type"]), data_dict["callback"] as Action<int>);
            
            break;
            
        }
    }


    private void dummyDataRestore(){

        // Logs the raw restored payload held by the user status manager before importing it.
        HelperTools.DebugLog(string.Format("{0} :p[{1}::{2}]RawData:{3}", DateTime.UtcNow, this.GetType().Name, MethodBase.GetCurrentMethod().Name,SingletonNode<UserStatusManager>.Instance.RestoredUserRawData));

        // The callback flag is true on failure. Only a clean import goes on to save state and
        // re-register.
        SingletonNode<DataStorageManager>.Instance.ImportDataFromJSON(SingletonNode<UserStatusManager>.Instance.RestoredUserRawData, (bool err) => {
            
            if (!err) {
                // Marks the install as not first-time and sets the flow step to COMPLETED before
                // any server call, so these values persist even if the registration below fails.
                SingletonNode<DataStorageManager>.Instance.Save("Game.IsNotFirstTimeInstalled", true);
                SingletonNode<DataStorageManager>.Instance.Save("TitleFlowState", (int)FirstInstallWindowTitleStateEnum.COMPLETED);

                // Sound settings and user data are reloaded from the newly imported storage before
                // the user is registered and checked.
                SingletonNode<SoundManager>.Instance.LoadSettingData();
                SingletonNode<UserStatusManager>.Instance.LoadUserData();
                
                // Same register-then-check order as the first-install path, but nothing here
                // removes a loading popup.
                SingletonNode<UserStatusManager>.Instance.RegisterUser((bool is_error) => {
                    if (!is_error) {
                        SingletonNode<UserStatusManager>.Instance.CheckUser((bool is_check_error, string check_err_message) => {
                            if (!is_check_error) {
                                SingletonNode<GameRoot>.Instance.InitOmotenashi();
                                spawnTitle();
                            } else {
                                // The error popup's callback is empty, so dismissing it leads
                                // nowhere further from this method: no offline switch and no Title
                                // spawn.
                                SingletonNode<ViewManager>.Instance.ShowErrorPopUp(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_TITLE_TEXT, GameTextAsset.LocalizationTargetEnum.JP), check_err_message == null ? SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_SERVER_FAILURE_TEXT, GameTextAsset.LocalizationTargetEnum.JP) : check_err_message, () => {
                                    
                                });
                            }
                        });
                    } else {
                        SingletonNode<ViewManager>.Instance.ShowErrorPopUp(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_TITLE_TEXT, GameTextAsset.LocalizationTargetEnum.JP), SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_SERVER_FAILURE_TEXT, GameTextAsset.LocalizationTargetEnum.JP), () => {
                            
                        });
                    }
                });
                
            } else {

                // An import failure shows the error with a null callback and does nothing else, so
                // the saved flow step is unchanged.
                SingletonNode<ViewManager>.Instance.ShowErrorPopUp(SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_TITLE_TEXT, GameTextAsset.LocalizationTargetEnum.JP), SingletonNode<GameRoot>.Instance.MasterGameText.GetLocalizationText(GameTextAsset.GameTextIDEnum.ERROR_DATA_RESTORE_SERVER_FAILURE_TEXT, GameTextAsset.LocalizationTargetEnum.JP), null);
                
                return;
            }
        });
    }
}
