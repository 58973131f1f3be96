// The two scenes of the app, built in code as a Unity scene would hold them: scene 0 (logo, update
// check, loading bar) and scene 1 (main). Each builder creates its root objects inactive, adds the
// components (their creation order is the order Start runs in), wires the references the scripts
// follow, fills the remaining unassigned reference fields with fresh child objects, and then
// activates the roots (Awake and OnEnable run then, with the fields already set, as in Unity).
using System;
using System.Collections.Generic;
using System.Reflection;
using TMS;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Scenes
    {
        /// <summary>
        /// Copied as-is into both MainControl's and LocalizationFunction's version string fields
        /// when the main scene is built.
        /// </summary>
        public const string AppVersion = "1.0.12";
        /// <summary>
        /// Given to UI_Logo as an int and to MainControl as its string form, so both scenes report
        /// the same build number.
        /// </summary>
        public const int BuildNumber = 12;
        /// <summary>
        /// Only used to form the dev domain string handed to VertionTool in the logo scene.
        /// </summary>
        public const string DevHost = "dev.localhost";   // NetProtocol counts a domain with "dev" as the dev service

        /// <summary>
        /// Stays null until Register runs, and every domain field takes whatever value it holds
        /// when a builder runs.
        /// </summary>
        static string s_url;
        /// <summary>
        /// Each builder replaces this list, Root appends to it, and Finish walks it and sets it
        /// back to null. Root called outside a builder finds it null and throws. A builder started
        /// while another was running would replace the other's list.
        /// </summary>
        static List<GameObject> s_roots;

        /// <summary>Registers both builders; the service URL goes into every domain field.</summary>
        public static void Register(string serviceUrl)
        {
            // Stored before the builders are registered, so any later call to either builder sees
            // the URL.
            s_url = serviceUrl;
            // Index 0 is the logo builder and index 1 the main builder.
            SceneManager.Register(0, BuildLogo);
            SceneManager.Register(1, BuildMain);
        }

        // ---------------- scene 0: logo ----------------

        static void BuildLogo()
        {
            // A fresh list, so on the next line s_roots[0] is the DebugLog root just created. Its
            // console Text starts inactive under that root.
            s_roots = new List<GameObject>();
            // The app-wide log; it stays when the main scene loads (the logo scene's objects stay).
            Root("DebugLog").AddComponent<DebugLog>().m_ConsoleText = Txt("Console", s_roots[0], "", false);

            // The cheat tool's production domain and current domain both end up holding the
            // service URL. The chained assignment sets m_Domain first, then copies that value.
            var cheat = Root("CheatObj").AddComponent<VertionTool>();
            cheat.m_DomainProduction = cheat.m_Domain = s_url;
            cheat.m_DomainDev = "http://" + DevHost;   // the same service (host map), named as a dev domain is

            // The name matters: the main builder looks the logo canvas up with
            // GameObject.Find("LogoCanvas"). If it is renamed, the main scene falls back to
            // building its own LogoCover.
            var canvas = Root("LogoCanvas");
            // This root gets only a Canvas. The main builder's ScenesTool setup adds a CanvasGroup
            // to it later when one is absent.
            canvas.AddComponent<Canvas>();
            // The logo script lives on a child of the canvas, so it wakes only when the canvas
            // root is activated in Finish.
            var logo = Go<UI_Logo>("Logo", canvas);
            logo.m_Domain = s_url;
            logo.m_BuildNumber = BuildNumber;
            // The log panel gets a CanvasGroup of its own, so its alpha can be changed apart from
            // the rest of the canvas.
            logo.m_LogPanel = Go("LogPanel", canvas);
            logo.m_LogPanel.AddComponent<CanvasGroup>();
            logo.m_errPanel = Go("ErrorPanel", canvas);
            // The closet cover is built inactive and stays hidden until a script turns it on.
            logo.m_Closets_UI = Go("ClosetCover", canvas, false);

            // The loading bar is a separate component, handed to the logo script below rather than
            // found by it.
            var bar = Go<UI_SceneLoadAsync>("LoadingBar", canvas);
            // The CanvasGroup sits on the bar's own object, not on a child, so fading it fades the
            // underline, image and percentage together.
            bar.m_canvas = bar.gameObject.AddComponent<CanvasGroup>();
            bar.m_underline = Img("Underline", bar.gameObject);
            // The spinning loading image starts inactive. Only the underline and the percentage
            // text show at first.
            bar.m_loadingImage = Img("LoadingImage", bar.gameObject, false);
            bar.m_percentage = Txt("Percentage", bar.gameObject);
            // This is the only link from the logo script to the bar. Without it Finish would fill
            // m_loadinBar with an empty, unrelated UI_SceneLoadAsync child.
            logo.m_loadinBar = bar;
            // Finish fills every reference these scripts still lack and then activates the roots
            // in creation order: DebugLog, CheatObj, LogoCanvas.
            Finish();
        }

        // ---------------- scene 1: main ----------------

        static void BuildMain()
        {
            // FindObjectOfType on the next line sees only active objects. When the logo scene's
            // DebugLog is alive, no second one is built. When the branch does run, the list is
            // still empty, so s_roots[0] is the new DebugLog root.
            s_roots = new List<GameObject>();
            // Managers. DebugLog came with the logo scene; a main scene built on its own gets one.
            if (UnityEngine.Object.FindObjectOfType<DebugLog>() == null)
                Root("DebugLog").AddComponent<DebugLog>().m_ConsoleText = Txt("Console", s_roots[0], "", false);
            // One tracker instance is shared: Gtool gets it here and MainSceneActiveTool gets it
            // after MainControl is built.
            var tracker = Root("GoogleAnalytics").AddComponent<GoogleAnalyticsV3>();
            Root("Gtool").AddComponent<Gtool>().m_googleAnalytics = tracker;
            // Nothing is assigned to BuildVersion here. Finish gives each of its empty public
            // reference fields a fresh child object.
            Root("BuildVersion").AddComponent<BuildVersion>();
            // The audio controller's clip array is filled by hand, so Finish leaves its slots
            // alone (it fills only null slots).
            var audio = Root("AudioController").AddComponent<AudioController>();
            // Blank voice clips 0-10, long enough for the subtitle parts' start times.
            float[] lengths = { 4, 2, 4, 4, 2, 5.5f, 2, 2, 2, 2, 2 };
            // The array is sized from the lengths table: eleven clips, indices 0 to 10.
            audio.m_clips = new AudioClip[lengths.Length];
            // Each clip is mono at 1000 samples per second, so the sample count is the length in
            // seconds times 1000. For example, 5.5 becomes 5500 samples, which is 5.5 seconds.
            for (int i = 0; i < lengths.Length; i++)
                audio.m_clips[i] = AudioClip.Create("voice_" + i, (int)(lengths[i] * 1000), 1, 1000, false);
            Root("BluetoothtLE_tool").AddComponent<BluetoothtLE_tool>();
            Root("Tgscoverter").AddComponent<Tgscoverter>();
            // The WeChat sign-in button reaches this object through
            // SingletonMonoBehaviour<WeChatTool>.Instance when pressed, not through a field.
            // Fillable also never fills singleton-typed fields.
            Root("WeChatTool").AddComponent<WeChatTool>();
            // Kept in a local because its debug test text is attached later, under the debug tool.
            var web = Root("WebDataTransfer").AddComponent<WebDataTransfer>();

            // Users before LocalizationFunction: its Start reads UserManager.m_user.
            var users = Root("UserManager").AddComponent<UserManager>();
            // One root parents every user model and, later, the inactive second avatar.
            var avatars = Root("Avatars");
            // Four users in a fixed order. Each BuildUser call also adds a root of its own, so
            // user roots come before MainControl in activation order.
            foreach (var n in new[] { "Jill", "Rick", "Jac", "zyq" }) users.m_userList.Add(BuildUser(n, avatars));
            // The first user's model and garments are what the closet, clothes manager, model
            // manager and test cameras all use.
            var jill = users.m_userList[0];
            // The per-name model fields mirror list entries 0 to 3, so reordering the name array
            // changes which model each field holds.
            users.m_Jill_Model = jill.m_Model; users.m_Rick_Model = users.m_userList[1].m_Model;
            users.m_Jac_Model = users.m_userList[2].m_Model; users.m_zyq_Model = users.m_userList[3].m_Model;

            // MainControl with MainSceneActiveTool and LocalizationFunction on one object; its Start
            // runs before the scan flow hides "ScanFinish Anime".
            var mainObj = Root("MainControl");
            // Component order on this object is MainControl, then MainSceneActiveTool, then
            // LocalizationFunction, and their Start calls run in that order.
            var main = mainObj.AddComponent<MainControl>();
            var active = mainObj.AddComponent<MainSceneActiveTool>();
            var loc = mainObj.AddComponent<LocalizationFunction>();
            // MainControl keeps the build number as a string, while UI_Logo takes it as an int.
            main.m_buildNumber = BuildNumber.ToString();
            // A single string is shared by MainControl and LocalizationFunction.
            main.m_appVersionString = loc.m_appVersionString = AppVersion;
            active.googleAnalytics = tracker;

            // The network protocol's domain is the service URL, the same one the logo scene's
            // scripts received.
            var net = Root("NetProtocol").AddComponent<NetProtocol>();
            net.m_Domain = s_url;
            // Kept so the network notice built further down can be attached to it.
            var reach = Root("NetReachability").AddComponent<NetReachability>();

            // Camera rig: "CamAnchor" (CamControl) holds the Main Camera.
            var anchor = Root("CamAnchor").AddComponent<CamControl>();
            // The camera is a child of the anchor, so moving or rotating the anchor carries the
            // camera with it.
            var camObj = Go("Main Camera", anchor.gameObject);
            // The MainCamera tag is what Unity's Camera.main looks for, so scripts using
            // Camera.main get this camera.
            camObj.tag = "MainCamera";
            // Local z of -30 puts the camera 30 units behind its anchor.
            camObj.transform.localPosition = new Vector3(0, 0, -30);
            var cam = camObj.AddComponent<Camera>();
            var camWork = camObj.AddComponent<CameraWork>();
            // This CameraWork and the body-point CameraWorks share the same anchor and camera.
            camWork.m_CamAnchor = anchor.gameObject;
            camWork.m_Cam = cam;
            // The body points built in the 3-D view get indices 0 to 5; this one on the camera
            // gets -1.
            camWork.m_index = -1;
            // MainControl gets the anchor's CamControl component, not its GameObject.
            main.CamAnchor = anchor;

            // ---- the UI ----
            var canvas = Root("MainCanvas");
            canvas.AddComponent<Canvas>();
            // The same canvas object is given to MainSceneActiveTool, and everything below hangs
            // under it.
            active.m_MainCanvas = canvas;
            var cameraSceneBG = Go("CameraSceneBG", canvas);
            // Kept in a local because the result viewer and body detail share this background
            // object.
            main.m_CameraSceneBG = cameraSceneBG;
            // The scan camera background is an inactive Image, and only its GameObject is stored.
            main.m_CameraScanSceneBG = Img("CameraScanSceneBG", canvas, false).gameObject;
            var scanSceneBG = Img("ScanSceneBG", canvas);
            // The same Image goes to UI_BodyDetail, so both scripts drive one object.
            main.m_ScanSceneBG = scanSceneBG;
            // This main loading panel starts inactive, with a Hint TextAnime inside. The login
            // flow and the settings screen share it.
            var loading = Go("LoadingPanel", canvas, false);
            Anime(loading, "Hint");
            main.LoadingPanel = loading;

            // Main UI: shown when the sign-in ends.
            var mainUI = Go("MainUI", canvas, false);
            // The CanvasGroup added here is the one UI_MainPanel fades, fetched back a few steps
            // later.
            mainUI.AddComponent<CanvasGroup>();
            mainUI.AddComponent<UI_MainUIAC>();
            main.MainUI = mainUI;
            // These three main buttons get no listeners here.
            Btn("BtnScan", mainUI);
            Btn("BtnSetting", mainUI);
            Btn("BtnCheat", mainUI);
            // MainPanel sits beside MainUI under the canvas, yet it works on MainUI's CanvasGroup
            // and children.
            var panel = Go<UI_MainPanel>("MainPanel", canvas);
            panel.m_CanvasGroup = mainUI.GetComponent<CanvasGroup>();
            // The loading effect is created under MainUI, but only its GameObject is stored. The
            // component is fetched back on the next line to give it its dot image.
            panel.m_loadingImage = Go<UI_LoadingEffect>("LoadingImage", mainUI).gameObject;
            panel.m_loadingImage.GetComponent<UI_LoadingEffect>().m_imageUnit = Img("Dot", panel.m_loadingImage);
            // The first-use card starts inactive and fully transparent, so it must be both
            // activated and faded in to be seen.
            panel.m_card_0 = Go<UI_ProfileCardUnit>("FirstUseCard", mainUI, false);
            panel.m_card_0.gameObject.AddComponent<CanvasGroup>().alpha = 0;
            Btn("BtnScan", panel.m_card_0.gameObject);
            // The cards panel also starts inactive with alpha 0, like the first-use card.
            var cards = Go<DregSnapperTofu2>("ProfileCardsPanel", mainUI, false);
            cards.gameObject.AddComponent<CanvasGroup>().alpha = 0;
            // Center and Content are plain children whose transforms are cast to RectTransform,
            // which Unity UI objects carry once a UI component is on them.
            cards.m_Center = Go("Center", cards.gameObject).transform as RectTransform;
            cards.m_ScrollPanel = Go("Content", cards.gameObject).transform as RectTransform;
            cards.m_speed = 10;
            // The ScrollRect's content is the same RectTransform the snapper scrolls, so dragging
            // and snapping move one panel.
            cards.gameObject.AddComponent<ScrollRect>().content = cards.m_ScrollPanel;   // a drag moves the cards
            panel.ProfileCardsPanel = cards;
            // Both cards go under Content, so scrolling the content moves them together.
            panel.m_card_1 = Go<UI_ProfileCardUnit>("ProfileCard", cards.m_ScrollPanel.gameObject);
            panel.m_card_1.gameObject.AddComponent<Button>();
            // DownloadCard is offset 700 along x, while ProfileCard stays at the content's origin.
            panel.m_card_2 = Go<UI_ProfileCardUnit>("DownloadCard", cards.m_ScrollPanel.gameObject);
            panel.m_card_2.gameObject.AddComponent<Button>();
            ((RectTransform)panel.m_card_2.transform).anchoredPosition = new Vector2(700, 0);
            // This profile card object holds the user's texts and ornaments, and it is also handed
            // to the result viewer.
            var card = panel.m_card_1.gameObject;
            users.m_UserName_MainUIProfileCard = Txt("Name", card);
            users.m_UserHeightProfileCard = Txt("Height", card);
            // The unit labels start with fixed text. The value fields next to them start empty.
            users.m_UserHeightUnitProfileCard = Txt("HeightUnit", card, "cm");
            users.m_UserWeightProfileCard = Txt("Weight", card);
            users.m_UserWeightUnitProfileCard = Txt("WeightUnit", card, "kg");
            users.m_UserLastScanDateProfileCard = Txt("LastScanDate", card);
            loc.m_Profile_Card_Ornament_Left = Img("OrnamentLeft", card);
            loc.m_Profile_Card_Ornament_Right = Img("OrnamentRight", card);
            // The card's picture is kept so the settings screen can update it.
            var cardPic = Img("UserPic", card);

            // Sign-up and sign-in (stays active when the scene loads: its singleton must wake).
            var register = Go("RegisterUI", canvas);
            main.RegisterUI = register;
            // The login flow sits on the register object itself, next to whatever Finish adds.
            var login = register.AddComponent<UI_LoginFlowControl>();
            login.m_LoadingPanel = loading;
            // UI_CUIFlowControl sits on Pages, and every page built by Page under it carries a
            // UI_CUI with a default state.
            var pages = Go<UI_CUIFlowControl>("Pages", register).gameObject;
            // Only the start page defaults to CURRENT_USER. Every other login page defaults to
            // UN_USE.
            var start = Page("Start", pages, CUI_STATE.CURRENT_USER);
            loc.m_TitleE = Txt("TitleE", start, "Welcome").gameObject;
            loc.m_TitleC = Txt("TitleC", start, "您好").gameObject;
            // The email sign-in block is active. The phone block built below starts inactive.
            var world = Go("WorldLogin", start);
            login.m_WorldLogin = world;
            // Each LoginField is an InputField with an InputFieldConfigTofuVer on the same object,
            // and the config component is what gets stored.
            loc.m_emailInputField = LoginField("Email", world);
            loc.m_PasswordInputField = LoginField("Password", world);
            loc.m_PasswordAgainInputField = LoginField("PasswordAgain", world);
            // Error hints are TextAnime objects whose child Text is their m_Subtitle.
            loc.m_emailErrorHint = Anime(world, "EmailErrorHint");
            loc.m_passwordErrorHint = Anime(pages, "PasswordErrorHint");   // sign-up and set-password pages
            loc.m_passwordAgainErrorHint = Anime(world, "PasswordAgainErrorHint");
            loc.m_noPasswordAgainErrorHint = Anime(world, "NoPasswordAgainErrorHint");
            loc.m_email_or_passwordErrorHint = Anime(start, "EmailOrPasswordErrorHint");
            // The phone sign-in block starts hidden. The login flow keeps both blocks so it can
            // show one or the other.
            var china = Go("ChinaLogin", start, false);
            login.m_ChinaLogin = china;
            // The phone and email password fields share the name Password but sit under different
            // parents, so lookups by name under a parent stay distinct.
            login.m_InputPhone = Field("Phone", china);
            login.m_InputPhonePassword = Field("Password", china);
            // On returns the button it wires, so each entry is both stored and given its handler.
            // BtnFacebook is stored with no handler. After the array, each Eula call returns a
            // four-part tuple that is split into that language's LocalizationFunction fields.
            login.m_NetButtons = new[]
            {
                On(Btn("BtnSignIn", world), login.EmailSignIn), On(Btn("BtnSignUp", world), login.EmailSignUp), Btn("BtnFacebook", world),
                On(Btn("BtnPhoneSignIn", china), login.PhoneSignIn), On(Btn("BtnPhoneSignUp", china), login.PhoneSignUp),
                On(Btn("BtnWeChat", china), () => SingletonMonoBehaviour<WeChatTool>.Instance.LoginWeChat())
            };
            (loc.m_eulaEN, loc.m_checkBoxEN, loc.m_eulaEN_Term, loc.m_eulaEN_Privacy) = Eula("EulaEN", start, "I agree to the", "Terms of Service", "Privacy Policy");
            (loc.m_eulaTW, loc.m_checkBoxTW, loc.m_eulaTW_Term, loc.m_eulaTW_Privacy) = Eula("EulaTW", start, "我同意", "服務條款", "隱私權政策");
            (loc.m_eulaCN, loc.m_checkBoxCN, loc.m_eulaCN_Term, loc.m_eulaCN_Privacy) = Eula("EulaCN", start, "我同意", "服务条款", "隐私政策");
            // The phone code page is the second page under Pages and starts as UN_USE.
            var code = Page("PhoneCode", pages, CUI_STATE.UN_USE);
            login.m_InputCode = Field("Code", code);
            login.m_BtnResendCode = On(Btn("BtnResendCode", code), login.ResendCode);
            // The resend countdown text is a child of the resend button.
            login.m_ResendCDText = Txt("CD", login.m_BtnResendCode.gameObject);
            login.m_PhoneCodeErrorHint = Anime(code, "CodeErrorHint");
            // Only this hint gets a fixed string. The other hints' text comes from their scripts.
            login.m_PhoneCodeErrorHint.m_HintString = "验证码错误";
            On(Btn("BtnConfirmCode", code), login.ConfirmCode);
            var setPassword = Page("SetPassword", pages, CUI_STATE.UN_USE);
            login.m_InputNewPassword = Field("NewPassword", setPassword);
            On(Btn("BtnSetPassword", setPassword), login.PasswordSubmit);
            // The profile page ends the sign-up pages. Its submit button calls ProfileSubmit.
            var profile = Page("Profile", pages, CUI_STATE.UN_USE);
            login.m_InputName = Field("Name", profile);
            // A bare Toggle with no graphic or label wired. Finish does not fill Toggle's fields,
            // because Toggle is outside the app assembly.
            login.m_ToggleMan = Go<Toggle>("ToggleMan", profile);
            login.m_InputHeight = Field("Height", profile);
            login.m_InputWeight = Field("Weight", profile);
            On(Btn("BtnSubmit", profile), login.ProfileSubmit);

            // Settings: profile edit, feedback, language, logout.
            var settingObj = Go("SettingUI", canvas);
            UpDown(settingObj);
            // The settings script is added after the animator, so both sit on one object.
            var setting = settingObj.AddComponent<UI_UserDataSetting>();
            setting.m_MainUI = mainUI;
            setting.m_LoadingPanel = loading;
            // The picture created on the profile card is handed to settings, so edits there show
            // on the card.
            setting.m_UserPic_Card = cardPic;
            // The settings pages hang directly under the settings object, using the same Page
            // states as the login pages.
            var sp = Page("PanelSetting", settingObj, CUI_STATE.CURRENT_USER);
            setting.m_PanelSetting = sp;
            setting.m_BtnEditProfile = Btn("BtnEditProfile", sp);
            setting.m_ToggleNotification = Go<Toggle>("ToggleNotification", sp);
            setting.m_BtnFeedback = Btn("BtnFeedback", sp);
            Btn("BtnLanguage", sp);
            setting.m_LanguageText = Txt("LanguageText", sp);
            setting.m_BtnLogout = Btn("BtnLogout", sp);
            // One version Text is shared by MainControl and LocalizationFunction.
            main.m_appVersionNum = loc.m_appVersionNum = Txt("Version", sp);
            var pp = Page("PanelUserProfile", settingObj, CUI_STATE.UN_USE);
            setting.m_PanelUserProfile = pp;
            // The user picture is the Image that Btn put on the button's object.
            setting.m_BtnUserPic = Btn("BtnUserPic", pp);
            setting.m_UserPic = setting.m_BtnUserPic.GetComponent<Image>();
            setting.m_InputField_Name = Field("Name", pp);
            setting.m_Btn_Birthday = Btn("BtnBirthday", pp);
            // The date picker component sits on the birthday button's own object.
            setting.m_DataSelect = setting.m_Btn_Birthday.gameObject.AddComponent<AndroidTools>();
            // The birthday text is inactive from the start, as are the gender and height/weight
            // value texts.
            setting.m_TextBirthday = Txt("Birthday", setting.m_Btn_Birthday.gameObject, "", false);
            setting.m_Btn_Gender = Btn("BtnGender", pp);
            setting.m_TextGender = Txt("Gender", setting.m_Btn_Gender.gameObject, "", false);
            // The gender choice starts hidden, and its two buttons live inside it.
            setting.m_GenderSelect = Go("GenderSelect", pp, false);
            setting.m_Btn_Woman = Btn("BtnWoman", setting.m_GenderSelect);
            setting.m_Btn_Man = Btn("BtnMan", setting.m_GenderSelect);
            // Only the button's GameObject is kept, as a parent for its value and unit texts.
            var height = Btn("BtnHeight", pp).gameObject;
            setting.m_TextHeight = Txt("Height", height, "", false);
            setting.m_TextHeightUnit = Txt("Unit", height, "cm", false);
            // Dial returns its outer object, and the confirm button goes under that object. Dial's
            // type constraint means UI_HeightSelect is a UI_WeightSelect.
            setting.m_HeightSelect = Dial<UI_HeightSelect>("HeightSelect", pp);
            setting.m_Btn_HeightConfirm = Btn("BtnConfirm", setting.m_HeightSelect);
            var weight = Btn("BtnWeight", pp).gameObject;
            setting.m_TextWeight = Txt("Weight", weight, "", false);
            setting.m_TextWeightUnit = Txt("Unit", weight, "kg", false);
            setting.m_WeightSelect = Dial<UI_WeightSelect>("WeightSelect", pp);
            setting.m_Btn_WeightConfirm = Btn("BtnConfirm", setting.m_WeightSelect);
            setting.m_InputField_Email = Field("Email", pp);
            setting.m_InputField_MobilePhone = Field("MobilePhone", pp);
            setting.m_InputField_Phone = Field("Phone", pp);
            setting.m_InputField_Address = Field("Address", pp);
            setting.m_InputField_Height = Field("HeightInput", pp);
            setting.m_InputField_Weight = Field("WeightInput", pp);
            setting.m_InputField_Height.gameObject.SetActive(false);   // the dials are used instead
            setting.m_InputField_Weight.gameObject.SetActive(false);
            // The save button is stored without a listener.
            setting.m_BtnSave = Btn("BtnSave", pp);
            var fp = Page("PanelUserFeedback", settingObj, CUI_STATE.UN_USE);
            setting.m_PanelUserFeedback = fp;
            setting.m_FeedbackText = Field("Feedback", fp);
            // The send button gets no listener or reference.
            Btn("BtnSend", fp);
            var lp = Page("PanelLanguage", settingObj, CUI_STATE.UN_USE);
            // Each Choice call below returns the language button's label and its inactive
            // checkmark label.
            setting.m_PanelLanguage = lp;
            (setting.m_LanguageEN, setting.m_LanguageEN_Select) = Choice("EN", lp, "English");
            (setting.m_LanguageTW, setting.m_LanguageTW_Select) = Choice("TW", lp, "繁體中文");
            (setting.m_LanguageCN, setting.m_LanguageCN_Select) = Choice("CN", lp, "简体中文");
            // Confirm and cancel on the language page get no listener or reference.
            Btn("BtnConfirm", lp);
            Btn("BtnCancel", lp);

            // Scan flow (its cards before UI_ScanFlowControl, whose first ResetAll rebuilds their list).
            var scanObj = Go("ScanProgressUI", canvas);
            // The scan panel uses the same off-screen up-down animator as settings.
            UpDown(scanObj);
            main.ScanProgressUI = scanObj;
            // The three steps' contents: room search, getting ready, scanning.
            var step1 = Go("Process1", scanObj);
            var step2 = Go("Process2", scanObj);
            var step3 = Go("Process3", scanObj);
            // The room list gets a ScrollRect first, so the content link further down can fetch it
            // with GetComponent.
            var roomPanel = Go("ScanRoomPanel", step1);
            roomPanel.AddComponent<ScrollRect>();
            // The room list animator starts in MainUI_GoRight.
            Anim(roomPanel, "MainUI_GoRight", "MainUI_RightToCenter", "MainUI_GoLeft", "MainUI_GoRight");
            var snapper = roomPanel.AddComponent<DregSnapperTofu3>();
            // AutoInit is off, so the snapper waits to be started by other code.
            snapper.m_AutoInit = false;
            snapper.m_speed = 10;
            snapper.m_Center = Go("Center", roomPanel).transform as RectTransform;
            var rooms = Go<UI_ScanRoom>("Rooms", roomPanel);
            // The snapper scrolls the Rooms object, and the ScrollRect on the next line is pointed
            // at the same RectTransform.
            snapper.m_ScrollPanel = rooms.transform as RectTransform;
            roomPanel.GetComponent<ScrollRect>().content = snapper.m_ScrollPanel;
            // Rooms and the snapper point at each other: the snapper scrolls Rooms, and Rooms
            // keeps the snapper as its drag area.
            rooms.m_dragArea = snapper;
            // Two room templates with indices 0 and 1, placed at x 0 and 700 by Room.
            rooms.m_roomTemp = Room("Room1", rooms.gameObject, 0);
            rooms.m_roomTemp2 = Room("Room2", rooms.gameObject, 1);
            // Added only after the room templates and step contents exist, following the comment
            // above.
            var scan = scanObj.AddComponent<UI_ScanFlowControl>();
            scan.m_Process1 = step1;
            scan.m_Process2 = step2;
            scan.m_Process3 = step3;
            scan.m_ScanRoomPanel = snapper;
            // Each voice icon is the Image that Btn added to its button.
            scan.m_Icon_Voice = Btn("BtnVoice", scanObj).GetComponent<Image>();
            scan.m_Icon_VoiceClose = Btn("BtnVoiceMuted", scanObj).GetComponent<Image>();
            scan.m_Icon_VoiceRepeat = Btn("BtnVoiceRepeat", scanObj).GetComponent<Image>();
            scan.m_TextDetect = Anime(step1, "TextDetect");
            scan.m_TextDetectFail = Anime(step1, "TextDetectFail");
            scan.m_DetectFail = Txt("DetectFail", step1);
            scan.m_RoomDetectAnime = Go("RoomDetectAnime", step1);
            // Only the button GameObjects are stored, so the script can show or hide them.
            scan.m_BtnInitScanner = Btn("BtnInitScanner", step1).gameObject;
            scan.m_BtnRefindScanner = Btn("BtnRefindScanner", step1).gameObject;
            // The countdown object carries its own Text as well as UI_CountDown.
            var cd = Go<UI_CountDown>("10SecCD", step2);
            cd.gameObject.AddComponent<Text>();
            scan.m_10SecCD = cd.gameObject;
            var progress = Go("ScanProgress", scanObj);
            // The progress animator starts in Scan_progressStandby, which is also one of its
            // states.
            var progressAC = Anim(progress, "Scan_progressStandby", "Scan_progressFinish", "Scan_progressStandby");
            // Added outside Anim so this state gets length 1 and an event name instead of the
            // plain 0.5 every Anim state gets.
            progressAC.AddState("Scan_progressActivate01", 1f, "StartCD");   // the clip's event starts the roller
            // ScanProgress sits on the progress object and drives the animator built just above.
            scan.m_ScanProgress = progress.AddComponent<ScanProgress>();
            scan.m_ScanProgress.m_AC = progressAC;
            // The countdown roller gets a CanvasGroup so it can be faded.
            var roller = Go<UI_CountdownRoller>("CountdownRoller", progress);
            roller.gameObject.AddComponent<CanvasGroup>();
            scan.m_ScanProgress.m_cdPart = roller;
            scan.m_ScanProgress.m_PercentageText = Txt("Percentage", progress);
            // No start state is given, so this animator plays nothing until a script picks one of
            // its three states.
            scan.m_Phone_FootAnime = Anim(Img("PhoneFootAnime", step2).gameObject, null, "setPhone", "footOn2", "footOnOut2");
            // Only the GameObject is stored, not the Animator.
            scan.m_PullHandleAnime = Anim(Go("PullHandleAnime", step2), null, "pullingHandle_tut_000").gameObject;
            scan.m_FootOnObj = Go("FootOnObj", step2);
            scan.m_WomanStandBy = Img("WomanStandBy", step2);
            scan.m_ManStandBy = Img("ManStandBy", step2);
            scan.m_Ponytail = Img("Ponytail", step2);
            scan.m_BtnIamReady = Btn("BtnIamReady", step2);
            scan.m_BtnStartScan = Btn("BtnStartScan", step2).gameObject;
            // The success animation is built active under the scan panel.
            var succeed = Go<UI_ScanSucceedAnime>("ScanFinish Anime", scanObj);
            // The success clip ends by sliding the scan panel out to the 3-D loading view.
            succeed.m_AnimeObject = Anim(succeed.gameObject, null);
            succeed.m_AnimeObject.AddState("Scan_Succeed", 1.5f, "Finish_GotoResultScene");
            succeed.m_AnimeObject.AddState("Scan_SucceedFinish", 1f, "Finish_GotoResultScene");
            scan.m_ScanSucceedAnime = succeed;
            // A single background Image is shared by the flow control and the success animation.
            scan.m_ScanSucceedAnimeBG = succeed.m_ScanSucceedAnimeBG = Img("ScanSucceedAnimeBG", scanObj);
            // Starts inactive. Its six lines are Paths objects, each with its own LineRenderer.
            var viewLoading = Go<ScanViewLoadingEffect>("ScanViewLoadingAnime", scanObj, false);
            viewLoading.Line_1 = Line("Line_1", viewLoading.gameObject); viewLoading.Line_1b = Line("Line_1b", viewLoading.gameObject);
            viewLoading.Line_2 = Line("Line_2", viewLoading.gameObject); viewLoading.Line_2b = Line("Line_2b", viewLoading.gameObject);
            viewLoading.Line_3 = Line("Line_3", viewLoading.gameObject); viewLoading.Line_3b = Line("Line_3b", viewLoading.gameObject);
            scan.m_ScanViewLoadingAnime = viewLoading.gameObject;
            // Starts inactive. The ObjLoader in the 3-D view gets this object and the animation
            // above.
            scan.m_ScanViewLoadingPanel = Go("ScanViewLoadingPanel", scanObj, false);
            // Each name maps to a field of the same name with an m_ prefix, for example
            // m_BtnNextStep. Type.GetField returns null for a name that does not exist, and
            // SetValue would then throw.
            foreach (var b in new[] { "BtnNextStep", "BtnScanFinish", "BtnReScan" })
                typeof(UI_ScanFlowControl).GetField("m_" + b).SetValue(scan, Btn(b, scanObj).gameObject);
            // The scan cancel button is left without a listener or reference.
            Btn("BtnCancel", scanObj);
            var subtitles = Go<UI_SubtitleController>("SubtitlePanel", scanObj);
            scan.m_SubtitlePanel = subtitles.gameObject;
            // Parts per voice line; the order is the voice clip order (UI_ScanFlowControl's indices).
            var effects = new (string name, int parts)[]
            {
                ("01", 2), ("02", 1), ("03_1", 2), ("03_2", 2), ("04_1", 1), ("04_2", 2), ("05", 1), ("06", 1), ("07", 1), ("08", 1), ("09", 1)
            };
            // Eleven subtitle entries, one per voice clip built in the audio controller.
            subtitles.m_subtitles = new UI_SubtitleEffect[effects.Length];
            for (int i = 0; i < effects.Length; i++)
            {
                // Each subtitle gets a string array and a start-time array sized to its part
                // count. For example, 03_1 gets two of each.
                var e = subtitles.m_subtitles[i] = Subtitle("Subtitle_" + effects[i].name, subtitles.gameObject, effects[i].parts);
                // The flow control's field has an underscore before the name and
                // LocalizationFunction's does not. So 03_1 fills m_Subtitle_03_1 and
                // m_Subtitle03_1.
                typeof(UI_ScanFlowControl).GetField("m_Subtitle_" + effects[i].name).SetValue(scan, e.gameObject);
                typeof(LocalizationFunction).GetField("m_Subtitle" + effects[i].name).SetValue(loc, e);
            }
            // The English variants sit under the scan panel, not under the subtitle controller, so
            // they are absent from m_subtitles and start inactive.
            loc.m_Subtitle03_1_en = Subtitle("Subtitle_03_1_en", scanObj, 2, false);
            loc.m_Subtitle03_2_en = Subtitle("Subtitle_03_2_en", scanObj, 1, false);
            // A second LoadingPanel, separate from the main canvas one, also inactive and with its
            // own Hint.
            scan.m_LoadingPanel = Go("LoadingPanel", scanObj, false);
            Anime(scan.m_LoadingPanel, "Hint");

            // Scan result: the 3-D view's measurements and detail panel.
            var result = Go("ScanResultUI", canvas);
            main.ScanResultUI = result;
            // The viewer and the body detail share one object and receive several of the same
            // references below.
            var viewer = result.AddComponent<UI_ScanBodyViewer>();
            var detail = result.AddComponent<UI_BodyDetail>();
            // Chained: the same camera background object goes to both scripts, and likewise MainUI
            // on the next line.
            viewer.m_CameraSceneBG = detail.m_CameraSceneBG = cameraSceneBG;
            viewer.MainUI = detail.m_ClothsetUI = mainUI;
            viewer.ProfileCard = card;
            detail.m_ScanSceneBG = scanSceneBG;
            // One measurement-title Text is shared by the viewer and LocalizationFunction.
            viewer.m_ScanMeasurementUnit = loc.m_ScanMeasurementUnit = Txt("MeasurementTitle", result);
            viewer.m_BtnUnit = Btn("BtnUnit", result);
            // The unit switch sits on the unit button itself, with four texts under it: an active
            // and an inactive label for each of cm and inch.
            var unitSwitch = viewer.m_BtnUnit.gameObject.AddComponent<UI_BtnUnitSwitch>();
            // m_SI starts true.
            unitSwitch.m_SI = true;
            unitSwitch.m_cm_Active = Txt("cm", viewer.m_BtnUnit.gameObject, "cm");
            unitSwitch.m_inch_Unable = Txt("inch", viewer.m_BtnUnit.gameObject, "inch");
            unitSwitch.m_cm_Unable = Txt("cm_off", viewer.m_BtnUnit.gameObject, "cm");
            unitSwitch.m_inch_Active = Txt("inch_on", viewer.m_BtnUnit.gameObject, "inch");
            // The detail panel is a PicEffect object, and its move offset is set on the next line.
            detail.m_UI_BodyDetail = Go<PicEffect>("DetailPanel", result).gameObject;
            detail.m_UI_BodyDetail.GetComponent<PicEffect>().m_MoveOffset = new Vector3(0, 1383, 0);
            detail.m_BtnExpandArea = Btn("BtnExpandArea", detail.m_UI_BodyDetail);
            detail.m_BtnExpand = Btn("BtnExpand", detail.m_UI_BodyDetail).gameObject;
            // The expand button gets a PicEffect of its own with default settings.
            detail.m_BtnExpand.AddComponent<PicEffect>();
            // The scroll view's content is the Content child, sized on the next line and then
            // linked to the ScrollRect.
            detail.m_DetailScrollRect = Go<ScrollRect>("DetailScroll", detail.m_UI_BodyDetail);
            detail.m_ContentPanel = Go("Content", detail.m_DetailScrollRect.gameObject);
            ((RectTransform)detail.m_ContentPanel.transform).sizeDelta = new Vector2(1000, 1733.5f);
            detail.m_DetailScrollRect.content = (RectTransform)detail.m_ContentPanel.transform;
            detail.m_GridLayoutSuggestionPart = Go<GridLayoutGroup>("Suggestions", detail.m_ContentPanel);
            var grid = detail.m_GridLayoutMeasurementsPart = Go<GridLayoutGroup>("Measurements", detail.m_ContentPanel);
            // Each measurement row cell is 1000 by 150, with 10 between rows.
            grid.cellSize = new Vector2(1000, 150);
            grid.spacing = new Vector2(0, 10);
            // Rows in hierarchy order 0-5 match the body points and measure lines; 04 and 08 get no value.
            var rows = new Dictionary<string, UI_MeasurementUnit>();
            // The rows are created in this order, so 04 and 08 come after 07 in the hierarchy.
            foreach (var n in new[] { "01_Neck", "02_Chest", "03_Waist", "05_Hip", "06_UpperArm", "07_Thigh", "04", "08" })
            {
                // The key is the first two characters, so 01_Neck is stored under 01 and the bare
                // 04 under 04. Every key is distinct.
                var row = rows[n.Substring(0, 2)] = Go<UI_MeasurementUnit>(n, grid.gameObject);
                // Each row has an inactive selection marker, and only its GameObject is kept.
                row.m_SelectedMark = Txt("Selected", row.gameObject, "◀", false).gameObject;
            }
            // Builds m_MeasurementUnit01 through m_MeasurementUnit08 and looks up keys 01 through
            // 08, all eight of which exist.
            for (int i = 1; i <= 8; i++)
                typeof(UI_ScanBodyViewer).GetField("m_MeasurementUnit0" + i).SetValue(viewer, rows["0" + i]);
            // The viewer's button list holds all eight rows.
            viewer.m_BtnMeasurementUnit = new List<UI_MeasurementUnit>(rows.Values).ToArray();
            var titles = Go<UI_InstScrollControl>("TitleScroll", detail.m_UI_BodyDetail);
            // The title scroll follows the detail scroll view built above.
            titles.ContentScrollPart = detail.m_DetailScrollRect;
            // The title bar follows the measurements' title as the list scrolls up, and stops 300 higher.
            titles.m_MeasurementsTitile = grid.gameObject;
            titles.m_ReferencePoint = (RectTransform)Go("ReferencePoint", titles.gameObject).transform;
            (titles.m_SuggestionPoint = (RectTransform)Go("SuggestionPoint", titles.gameObject).transform).localPosition = new Vector3(0, 300, 0);
            // The body detail keeps the title scroll area so it can drive it along with the list.
            detail.m_TitileScrollArea = titles;
            // One inactive close button is shared by the viewer, MainControl and the body detail.
            viewer.BtnBackToMainUI = main.BtnBackToMainUI = detail.m_BtnClose = Btn("BtnClose", result, null, false).gameObject;
            detail.m_BtnReScan = Btn("BtnReScan", result, null, false);
            // The rescan button's GameObject goes to the viewer and MainControl, and its Button
            // component to the detail.
            viewer.BtnRescan = main.BtnRescan = detail.m_BtnReScan.gameObject;

            // Notices and tools over everything.
            var errors = Go<ErrorPanel>("Errors", canvas);
            errors.m_Panel = Go("Panel", errors.gameObject, false);
            errors.m_ErrorText = Txt("ErrorText", errors.m_Panel);
            Btn("BtnClose", errors.m_Panel);
            var notice = Go("NetNotice", canvas);
            // The notice animator starts in NetStatusOut, with the GetIn and GetOut triggers
            // moving between out and in.
            reach.m_unitAC = Anim(notice, "NetStatusOut", "NetStatusIn", "NetStatusOut");
            reach.m_unitAC.AddTransition("NetStatusOut", "GetIn", "NetStatusIn");
            reach.m_unitAC.AddTransition("NetStatusIn", "GetOut", "NetStatusOut");
            reach.m_NoNetwork = Txt("NoNetwork", notice, "No network connection");
            reach.m_ReConnect = Txt("ReConnect", notice, "Reconnect");
            // The back button is stored on NetReachability without a listener.
            reach.m_BtnBack = Btn("BtnBack", notice);
            // The dev hint starts inactive. Only its GameObject goes to MainControl.
            main.m_devHint = Txt("DevHint", canvas, "DEV", false).gameObject;
            // The debug tool is an inactive panel. Several managers' test texts hang under it, so
            // they show only when it is turned on.
            var debug = main.m_debugTool = Go("DebugTool", canvas, false);
            main.m_debugLevelText = Txt("Level", debug);
            Btn("BtnLevelUp", debug);
            Btn("BtnLevelDown", debug);
            active.m_Screen_height = Txt("ScreenHeight", debug);
            users.m_Test = Txt("UserTest", debug);
            net.m_testText = Txt("ProfileTest", debug);
            net.m_consoleText = Txt("NetConsole", debug);
            // The web test text is inactive even inside the debug panel.
            web.m_testText = Txt("WebTest", debug, "", false);
            Go<ShadowSwitch>("ShadowSwitch", debug);
            var zoom = Go<UI_SliderTofu>("ZoomSlider", debug);
            var zoomBar = zoom.gameObject.AddComponent<Slider>();
            // Together with the camera's local z of -30 on its anchor, the slider spans the
            // anchor's z range.
            zoomBar.minValue = -30;   // the anchor's z, 30 either way
            zoomBar.maxValue = 30;
            // Each slider change calls the UI_SliderTofu's SetZoom with the new value.
            zoomBar.onValueChanged.AddListener(zoom.SetZoom);
            zoom.m_mCam = anchor;
            Go<outerHaven>("outerHaven", debug);

            // The loading transition over the main scene; the logo scene is what it hides.
            active.m_ActivateBG = Img("ActivateBG", canvas);
            active.m_underline = Img("Underline", canvas);
            // GameObject.Find sees only active objects and returns null when nothing matches. So
            // when the logo scene's canvas is gone or hidden, a new LogoCover under the main
            // canvas is used instead.
            active.m_LogoGameObj = GameObject.Find("LogoCanvas") ?? Go("LogoCover", canvas);

            // ---- the 3-D view ----
            var canvas3d = Root("3DCanvas").AddComponent<Canvas>();
            // In ScreenSpaceCamera mode the canvas renders through the main camera assigned on the
            // next line.
            canvas3d.renderMode = RenderMode.ScreenSpaceCamera;
            canvas3d.worldCamera = cam;
            // The body hint group holds the body point objects created below.
            var hints = Go<BodyHintGroup>("BodyHintGroup", canvas3d.gameObject);
            // The lines sit where ObjLoader puts the model: turned 180 degrees about Y, scaled by 10.
            var lines = Root("MeasureLines").AddComponent<ModelMeasureLines>();
            lines.transform.localRotation = Quaternion.Euler(0, 180, 0);
            lines.transform.localScale = new Vector3(10, 10, 10);
            // The measure lines object keeps the hint group as the parent of its measure buttons.
            lines.m_MeasureBtnsParent = hints.gameObject;
            // Body points (index = measurement row and line) on a 170 cm body in that frame: neck,
            // chest, waist, hip, upper arm, thigh.
            var points = new[] { new Vector3(0, 1420, 0), new Vector3(0, 1224, 0), new Vector3(0, 1054, 0),
                                 new Vector3(0, 884, 0), new Vector3(215, 1190, 0), new Vector3(79, 714, 0) };
            // Names and positions pair up by index, six of each.
            string[] parts = { "Neck", "Chest", "Waist", "Hip", "UpperArm", "Thigh" };
            // Each point becomes a CameraWork under the hint group, tied to the shared anchor and
            // camera, and gets a matching Paths line under the measure lines.
            for (int i = 0; i < points.Length; i++)
            {
                var p = Go<CameraWork>("Point_" + parts[i], hints.gameObject);
                p.transform.localPosition = points[i];
                // The index equals the point's position in the tables above, from 0 for the neck
                // to 5 for the thigh.
                p.m_index = i;
                p.m_CamAnchor = anchor.gameObject;
                p.m_Cam = cam;
                // Rows skip 04. Indices 0 to 2 map to rows 01 to 03, and 3 to 5 map to rows 05 to
                // 07. For example, i = 3 gives "0" + 5, the 05 hip row.
                p.m_MeasurementUI = (i < 3 ? rows["0" + (i + 1)] : rows["0" + (i + 2)]).gameObject;
                lines.m_MeasureBtns.Add(p);
                Line("Line_" + parts[i], lines.gameObject);
            }
            // The loader takes the 3-D canvas, the hint group and both scan loading objects built
            // under the scan panel.
            var loader = Root("ObjLoader").AddComponent<ObjLoader>();
            loader.m_3dCanvas = canvas3d;
            loader.m_BodyHintGroupUI = hints;
            loader.m_radius = 1f;
            loader.m_camUpShift = 0.1f;
            loader.m_ScanViewLoadingAnime = scan.m_ScanViewLoadingAnime;
            loader.m_ScanViewLoadingPanel = scan.m_ScanViewLoadingPanel;
            main.m_ObjectLoader = loader;
            // The loader's path text is one more debug text in the hidden debug panel.
            loader._pathText = Txt("ObjPath", debug);

            // ---- the closet ----
            var uiManager = Root("UI_Manager").AddComponent<UI_Manager>();
            // The closet pane and the UI manager point at each other.
            var closet = Go<UI_ClothesPaneAC>("Closets_UI", canvas);
            closet.m_Manager = uiManager;
            uiManager.m_ClothesPaneAC = closet;
            // The fake animation button sits inactive under the main canvas.
            uiManager.m_FakeAnimeBtn = Btn("FakeAnimeBtn", canvas, null, false).gameObject;
            // The open-closet button starts inactive under MainUI. The back-home button next to it
            // starts active.
            closet.m_OpenClothsetBtn = Btn("BtnOpenCloset", mainUI, null, false).gameObject;
            closet.m_BackHomeBtn = Btn("BtnBackHome", mainUI).gameObject;
            closet.m_duration = 0.5f;
            // The two positions are mirror images along x, at -1080 and 1080.
            closet._posVector1 = new Vector3(-1080, 0, 0);
            closet._posVector2 = new Vector3(1080, 0, 0);
            var clothesPanel = Go<UI_ClothesPanel>("ClothesPanel", closet.gameObject);
            uiManager.m_ClothesPanel = clothesPanel;
            // The tops list's ScrollRect is the one added to the clothes panel itself. The bottoms
            // use the ScrollRect that ClosetList put on their own object.
            clothesPanel.m_ScrollRect_01 = clothesPanel.gameObject.AddComponent<ScrollRect>();
            // The same content object goes to the clothes panel and the closet pane, for tops here
            // and bottoms on the next line.
            var tops = clothesPanel.m_ContentPanel_01 = closet.m_ContentPanel_01 = ClosetList("Tops", clothesPanel.gameObject);
            var bottoms = clothesPanel.m_ContentPanel_02 = closet.m_ContentPanel_02 = ClosetList("Bottoms", clothesPanel.gameObject);
            clothesPanel.m_ScrollRect_02 = bottoms.GetComponent<ScrollRect>();
            clothesPanel.m_ScrollRect_01.content = (RectTransform)tops.transform;
            for (int i = 0; i < 2; i++)
            {
                // Two view buttons, with i cast to CLOSET_VIEW, so 0 is tops and 1 is bottoms.
                var v = Go<UI_ViewBtn>(i == 0 ? "BtnViewTops" : "BtnViewBottoms", closet.gameObject);
                v.gameObject.AddComponent<Button>();
                v.m_viewType = (CLOSET_VIEW)i;
                v.m_uiManager = uiManager;
            }
            var clothes = Root("ClothesManager").AddComponent<ClothesManager>();
            // Each garment entry points at one of the first user's clothing objects and is tagged
            // with its kind.
            Garment("Top01", tops, jill.m_upClothes01, CLOTHES_TYPE.UP_CLOTHES);
            Garment("Top02", tops, jill.m_upClothes02, CLOTHES_TYPE.UP_CLOTHES);
            Garment("Top03", tops, jill.m_upClothes03, CLOTHES_TYPE.UP_CLOTHES);
            // Transform.Find returns null when no child has that name, so this depends on
            // BuildUser creating Dress01 under the model.
            Garment("Dress01", tops, jill.m_Model.transform.Find("Dress01").gameObject, CLOTHES_TYPE.ONE_PIECE_DRESS);
            Garment("Bottom01", bottoms, jill.m_downClothes01, CLOTHES_TYPE.DOWN_CLOTHES);
            Garment("Bottom02", bottoms, jill.m_downClothes02, CLOTHES_TYPE.DOWN_CLOTHES);
            Garment("Bottom03", bottoms, jill.m_downClothes03, CLOTHES_TYPE.DOWN_CLOTHES);
            // Four inactive outfits, each with its own MeshRenderer, fill m_cloth01 to m_cloth04
            // by name.
            for (int i = 1; i <= 4; i++)
            {
                var c = Cloth3D("Outfit0" + i, jill.m_Model, false);
                c.AddComponent<MeshRenderer>();
                typeof(ClothesManager).GetField("m_cloth0" + i).SetValue(clothes, c);
            }
            // The leg objects are new children of the first user's model.
            clothes.m_Lleg = Go("LeftLeg", jill.m_Model);
            clothes.m_Rleg = Go("RightLeg", jill.m_Model);
            clothes.m_pantsMat01 = new Material { name = "Pants01" };
            clothes.m_pantsMat02 = new Material { name = "Pants02" };
            var physics = Root("PhysicsControl").AddComponent<PhysicsControl>();
            // The physics toggle's text sits on a button inside the closet pane.
            physics.m_switchText = Txt("PhysicsText", Btn("BtnPhysics", closet.gameObject).gameObject);
            // Hair is built active, unlike the garments, and carries a Cloth component and the
            // HAIR physics type.
            var hair = Cloth3D("Hair", jill.m_Model, true);
            hair.AddComponent<Cloth>();
            hair.GetComponent<ModelUnit>().m_PhysicType = CLOTHES_TYPE.HAIR;
            var models = Root("ModelManager").AddComponent<ModelManager>();
            models.Avatar = jill.m_Model;
            // The second avatar starts inactive under the avatars root, with swingLeg as its only
            // state.
            models.Avatar2 = Anim(Go("Avatar2", avatars, false), null, "swingLeg").gameObject;
            models.UpClothes = jill.m_upClothes01;
            models.DownClothes = jill.m_downClothes01;
            var tool = Root("ScenesTool").AddComponent<ScenesTool>();
            // The same logo object MainSceneActiveTool received, whether the logo scene's canvas
            // or the fallback cover.
            tool.m_LogoScene = active.m_LogoGameObj;
            // The CanvasGroup is added only when absent, so a second build never stacks one.
            if (!tool.m_LogoScene.GetComponent<CanvasGroup>()) tool.m_LogoScene.AddComponent<CanvasGroup>();   // LogoFadeOut fades it
            tool.m_Closets_UI = closet.gameObject;
            tool.m_BackHomeBtn = closet.m_BackHomeBtn;
            tool.m_UI_Manager = uiManager;
            // Every user, not just the first, gets the UI manager.
            foreach (var u in users.m_userList) u.m_uiManager = uiManager;

            // Camera rigs and widgets that no script reaches: each off until a person turns it on
            // (call GameObject@<name> SetActive true).
            var rigs = Root("TestRigs");
            foreach (var t in new[] { typeof(FollowCamera), typeof(DungeonCamera), typeof(MouseAimCamera), typeof(LookAtCamera),
                                      typeof(UI_LookAtCamera), typeof(ObjectRotation), typeof(ModelControl), typeof(ModelRotTest),
                                      typeof(CameraMovControllrt), typeof(DragSnapperTofu), typeof(UI_SortChildren), typeof(UI_Resize),
                                      typeof(UI_ResizeByContent), typeof(NavHoldDetect), typeof(RotBlock), typeof(ColliderBlock),
                                      typeof(ClothMaterial), typeof(ScrollRectSnap), typeof(UI_ClothesColorUnit), typeof(UI_ClothesDetailView),
                                      typeof(UI_Base) })
                Go(t.Name, rigs, false).AddComponent(t);
            // GetComponentInChildren with true also searches inactive children, which every rig
            // here is.
            rigs.GetComponentInChildren<UI_LookAtCamera>(true).SourceCamera = cam;
            // Four cameras 10 behind and 2 above the avatar, each with the avatar as its target.
            foreach (var t in new[] { typeof(FollowCamera), typeof(DungeonCamera), typeof(MouseAimCamera), typeof(LookAtCamera) })
            {
                // The child is found by the type's name, the same name it was created with.
                var rig = rigs.transform.Find(t.Name);
                rig.gameObject.AddComponent<Camera>();
                // A world position, 10 behind and 2 above the origin, with the rig root at the
                // origin.
                rig.position = new Vector3(0, 2, -10);
                // Each of these four rig types has a public target field set through reflection to
                // the first user's model.
                t.GetField("target").SetValue(rig.GetComponent(t), jill.m_Model);
            }
            // Chained: the angle slider goes under the ModelControl rig and is stored on that
            // component, with its range set to 0 to 360 next.
            var angle = rigs.GetComponentInChildren<ModelControl>(true).m_slider = Go<Slider>("AngleSlider", rigs.transform.Find("ModelControl").gameObject);
            angle.maxValue = 360;
            // ClothMaterial's object gets a renderer of its own.
            rigs.GetComponentInChildren<ClothMaterial>(true).gameObject.AddComponent<MeshRenderer>();
            // A carousel of three 700-wide cards seen through a 700-wide view.
            var drag = rigs.GetComponentInChildren<DragSnapperTofu>(true);
            drag.scrollRect = drag.gameObject.AddComponent<ScrollRect>();
            // Three cards, matching the three created below.
            drag.itemCount = 3;
            ((RectTransform)drag.transform).sizeDelta = new Vector2(700, 400);
            drag.scrollRect.content = (RectTransform)(drag.m_Content = Go("Content", drag.gameObject)).transform;
            // Content width is three card widths: 3 × 700 = 2100.
            drag.scrollRect.content.sizeDelta = new Vector2(2100, 400);
            // Cards sit at x 0, 700 and 1400.
            for (int i = 0; i < 3; i++) Go<UI_CardUnit>("Card" + i, drag.m_Content).transform.localPosition = new Vector3(700 * i, 0, 0);
            var sort = rigs.GetComponentInChildren<UI_SortChildren>(true).gameObject;
            // The children are created in z order 3, 1, 2, so their hierarchy order differs from
            // their z values.
            foreach (int z in new[] { 3, 1, 2 }) Go("Z" + z, sort).transform.localPosition = new Vector3(0, 0, z);
            // UI_Resize's grid of three cells inside its reference panel, a scroll view 0.1-0.9 of the
            // screen wide and 900 high; UI_ResizeByContent measures the same panel.
            var reference = (RectTransform)Go<ScrollRect>("Reference", rigs).transform;
            reference.anchorMin = new Vector2(0.1f, 0);
            reference.anchorMax = new Vector2(0.9f, 0);
            reference.sizeDelta = new Vector2(0, 900);
            var resize = rigs.GetComponentInChildren<UI_Resize>(true);
            // The resize rig is moved under the reference panel while keeping its local values.
            resize.transform.SetParent(reference, false);
            // Both resize components get the same reference panel.
            resize.m_referencePanel = rigs.GetComponentInChildren<UI_ResizeByContent>(true).m_referencePanel = reference;
            resize.m_GridLayout = resize.gameObject.AddComponent<GridLayoutGroup>();
            // Three empty cells give the grid something to lay out.
            for (int i = 0; i < 3; i++) Go("Cell" + i, resize.gameObject);
            var nav = rigs.GetComponentInChildren<NavHoldDetect>(true);
            nav.m_NavPanel = Go<MaterialUI.NavDrawerConfig>("NavDrawer", rigs);
            ((RectTransform)nav.m_NavPanel.transform).sizeDelta = new Vector2(600, 1920);
            // Activation follows creation order, so the earliest roots, such as DebugLog and the
            // managers, wake first.
            Finish();
        }

        // One user of the closet: body, model and garments (tops 01-03, bottoms 01-04, a dress).
        static User BuildUser(string name, GameObject avatars)
        {
            // The model's animator starts in idle and also holds swingLeg and a walk state.
            var model = Anim(Go(name + "_Model", avatars), "idle", "idle", "swingLeg", "mixamo_walk_001").gameObject;
            // Each user is a separate root, activated by Finish along with the rest.
            var user = Root(name).AddComponent<User>();
            // The user id is the name with a test_ prefix.
            user.Uid = "test_" + name;
            user.m_UserName = name;
            user.m_Model = model;
            // The body is a child with a SkinnedMeshRenderer, and only its GameObject is stored.
            user.m_BodyPart = Go<SkinnedMeshRenderer>("Body", model).gameObject;
            user.m_OpaqueMtl = new Material { name = "SkinOpaque" };
            user.m_CutoutMtl = new Material { name = "SkinCutout" };
            // Pants04 and Tee are created before the loop so each top can point at the pants and
            // each bottom at the tee.
            var pants = Cloth3D("Pants04", model, false);
            var tee = Cloth3D("Tee", model, false);
            user.m_downClothes04 = pants;
            // Worked case: i = 2 builds Top02 and Bottom02 and stores them in m_upClothes02 and
            // m_downClothes02.
            for (int i = 1; i <= 3; i++)
            {
                var top = Cloth3D("Top0" + i, model, false);
                top.GetComponent<ModelUnit>().m_pants = pants;
                typeof(User).GetField("m_upClothes0" + i).SetValue(user, top);
                var bottom = Cloth3D("Bottom0" + i, model, false);
                bottom.GetComponent<ModelUnit>().m_clothes = tee;
                // Each bottom's physics type is set to DOWN_CLOTHES. The tops keep their default.
                bottom.GetComponent<ModelUnit>().m_PhysicType = CLOTHES_TYPE.DOWN_CLOTHES;
                typeof(User).GetField("m_downClothes0" + i).SetValue(user, bottom);
            }
            // Only the first top and the first bottom get a Cloth component.
            user.m_upClothes01.AddComponent<Cloth>();
            user.m_downClothes01.AddComponent<Cloth>();
            // The dress is not stored on the user. It is found later by its name, Dress01.
            Cloth3D("Dress01", model, false);
            return user;
        }

        // A garment on a model: its own animator (restarted with the body's) and a ModelUnit.
        static GameObject Cloth3D(string name, GameObject model, bool active)
        {
            // Each garment's animator starts in idle, with idle and walk states like the body's.
            var go = Anim(Go(name, model, active), "idle", "idle", "mixamo_walk_001").gameObject;
            var unit = go.AddComponent<ModelUnit>();
            // The ModelUnit keeps the garment's own Animator.
            unit.m_Anime = go.GetComponent<Animator>();
            return go;
        }

        /// <summary>
        /// Each closet list is a CanvasGroup and ScrollRect object with a Sub_ClosePanel state and
        /// no start state.
        /// </summary>
        static GameObject ClosetList(string name, GameObject parent)
        {
            var go = Go(name, parent);
            go.AddComponent<CanvasGroup>();
            go.AddComponent<ScrollRect>();
            Anim(go, null, "Sub_ClosePanel");
            return go;
        }

        /// <summary>
        /// Each garment list entry is a button carrying a UI_ClothesUnit, its cloth object, its
        /// kind and an index text.
        /// </summary>
        static void Garment(string name, GameObject list, GameObject cloth, CLOTHES_TYPE type)
        {
            var unit = Go<UI_ClothesUnit>(name, list);
            unit.gameObject.AddComponent<Button>();
            unit.m_cloth = cloth;
            unit.m_Type = type;
            unit.m_clothesIndexText = Txt("Index", unit.gameObject);
        }

        // ---------------- pieces ----------------

        // A page of a UI_CUI flow with the panel states and the triggers between them.
        static GameObject Page(string name, GameObject parent, CUI_STATE state)
        {
            // A page is active on build. Its visible state comes from the animator and UI_CUI, not
            // from SetActive.
            var go = Go(name, parent);
            // No start state is played. The three states get the standard 0.5 length.
            var a = Anim(go, null, "CommonPanel_CurrentUse", "CommonPanel_StandBy", "CommonPanel_Out");
            // Triggers: GetIn goes from StandBy to CurrentUse, GetOut from CurrentUse to Out, and
            // GetBack from CurrentUse to StandBy or from Out to CurrentUse.
            a.AddTransition("CommonPanel_StandBy", "GetIn", "CommonPanel_CurrentUse");
            a.AddTransition("CommonPanel_CurrentUse", "GetOut", "CommonPanel_Out");
            a.AddTransition("CommonPanel_CurrentUse", "GetBack", "CommonPanel_StandBy");
            a.AddTransition("CommonPanel_Out", "GetBack", "CommonPanel_CurrentUse");
            // The default state is the only per-page setting.
            go.AddComponent<UI_CUI>().m_defaultState = state;
            return go;
        }

        // A panel that slides up and down; it starts off the screen.
        static void UpDown(GameObject go) =>
            Anim(go, "CommonPanel_Up_Down_StandBy", "CommonPanel_Up_Down_GetIn", "CommonPanel_Up_Down_GetOut", "CommonPanel_Up_Down_StandBy");

        /// <summary>
        /// Returns the config component, not the InputField beneath it.
        /// </summary>
        static InputFieldConfigTofuVer LoginField(string name, GameObject parent) =>
            Field(name, parent).gameObject.AddComponent<InputFieldConfigTofuVer>();

        /// <summary>
        /// Returns the Eula root, its checkbox, and the term and privacy text objects, in that
        /// order.
        /// </summary>
        static (GameObject, Toggle, GameObject, GameObject) Eula(string name, GameObject parent, string agree, string term, string privacy)
        {
            var go = Go(name, parent);
            var box = Go<Toggle>("CheckBox", go);
            // The agree label is a child of the checkbox, so it is not returned.
            Txt("Label", box.gameObject, agree);
            return (go, box, Txt("Term", go, term).gameObject, Txt("Privacy", go, privacy).gameObject);
        }

        /// <summary>
        /// Returns the label and an inactive checkmark label that shows the same text after a check
        /// mark.
        /// </summary>
        static (Text, Text) Choice(string name, GameObject parent, string label)
        {
            var b = Btn("Btn" + name, parent).gameObject;
            return (Txt("Label", b, label), Txt("Selected", b, "✓ " + label, false));
        }

        /// <summary>
        /// Returns the room's GameObject, with its index and name text set.
        /// </summary>
        static GameObject Room(string name, GameObject parent, int index)
        {
            var room = Go<UI_ScanRoomUnit>(name, parent);
            // A room's x is 700 times its index, so index 1 sits at 700.
            room.m_RoomIndex = index;
            room.m_name = Txt("Name", room.gameObject);
            ((RectTransform)room.transform).anchoredPosition = new Vector2(700 * index, 0);
            // Both the anchored position and the local position are set to the same x.
            room.transform.localPosition = new Vector3(700 * index, 0, 0);
            return room.gameObject;
        }

        /// <summary>
        /// Both arrays have length parts. Their strings and times start empty and zero.
        /// </summary>
        static UI_SubtitleEffect Subtitle(string name, GameObject parent, int parts, bool active = true)
        {
            var e = Go<UI_SubtitleEffect>(name, parent, active);
            e.m_Text = Txt("Text", e.gameObject);
            e.m_subtitles = new string[parts];
            e.m_StartTimes = new float[parts];
            return e;
        }

        /// <summary>
        /// Each line is a Paths component with its own LineRenderer on the same object.
        /// </summary>
        static Paths Line(string name, GameObject parent)
        {
            var p = Go<Paths>(name, parent);
            p.gameObject.AddComponent<LineRenderer>();
            return p;
        }

        /// <summary>
        /// The TextAnime shows its text through a child named Text.
        /// </summary>
        static TextAnime Anime(GameObject parent, string name)
        {
            var a = Go<TextAnime>(name, parent);
            a.m_Subtitle = Txt("Text", a.gameObject);
            return a;
        }

        // A dial picker (UI_WeightSelect or UI_HeightSelect) with its two tick templates.
        static GameObject Dial<T>(string name, GameObject parent) where T : UI_WeightSelect
        {
            // Returns the outer object. The dial component sits on an inner child named by
            // replacing Select with Dial, so HeightSelect becomes HeightDial.
            var go = Go(name, parent);
            var dial = Go<T>(name.Replace("Select", "Dial"), go);
            dial.m_WeightRoot = Go("Ticks", dial.gameObject);
            dial.m_CenterNum = Txt("Value", dial.gameObject);
            // Gap between dial ticks.
            dial.m_gap = 2;
            dial.m_ScrollRect = dial.gameObject.AddComponent<ScrollRect>();
            dial.m_ScrollRectArea = Go("ScrollArea", dial.gameObject);
            // A drag scrolls this child, which the dial reads as a turn (as the comment says).
            dial.m_ScrollRect.content = (RectTransform)dial.m_ScrollRectArea.transform;   // a drag moves it, which turns the dial
            // Two inactive tick templates, for every 1 and every 5, each with a CanvasGroup and a
            // Number text.
            foreach (int n in new[] { 1, 5 })
            {
                var tick = Go<UI_CardUnit>("Tick" + n, dial.gameObject, false);
                tick.gameObject.AddComponent<CanvasGroup>();
                Txt("Number", tick.gameObject);
                if (n == 1) dial.m_weightUnit_1 = tick; else dial.m_weightUnit_5 = tick;
            }
            return go;
        }

        /// <summary>
        /// Each listed state gets length 0.5. A null start leaves the animator without a played
        /// state.
        /// </summary>
        static Animator Anim(GameObject go, string start, params string[] states)
        {
            var a = go.AddComponent<Animator>();
            foreach (var s in states) a.AddState(s, 0.5f);
            // Play on layer 0 at normalized time 0 starts the given state from its beginning.
            if (start != null) a.Play(start, 0, 0);
            return a;
        }

        /// <summary>
        /// A root is created inactive and recorded, so nothing under it wakes until Finish
        /// activates it.
        /// </summary>
        static GameObject Root(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            s_roots.Add(go);
            return go;
        }

        /// <summary>
        /// Parenting with worldPositionStays false keeps the new object's local position at zero
        /// under the parent.
        /// </summary>
        static GameObject Go(string name, GameObject parent, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            // Deactivating only this object keeps it off even after its root is activated.
            if (!active) go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Creates the object and adds T in one step. The component lands on a child of parent, not
        /// on parent itself.
        /// </summary>
        static T Go<T>(string name, GameObject parent, bool active = true) where T : Component =>
            Go(name, parent, active).AddComponent<T>();

        /// <summary>
        /// The text is set on creation, and the object can be built inactive.
        /// </summary>
        static Text Txt(string name, GameObject parent, string text = "", bool active = true)
        {
            var t = Go<Text>(name, parent, active);
            t.text = text;
            return t;
        }

        static Image Img(string name, GameObject parent, bool active = true) => Go<Image>(name, parent, active);

        /// <summary>
        /// Adds an Image before the Button, with an optional Label child.
        /// </summary>
        static Button Btn(string name, GameObject parent, string label = null, bool active = true)
        {
            var go = Go(name, parent, active);
            go.AddComponent<Image>();
            if (label != null) Txt("Label", go, label);
            return go.AddComponent<Button>();
        }

        // The scene's onClick entry: the button calls its handler when pressed.
        static Button On(Button b, UnityEngine.Events.UnityAction handler)
        {
            b.onClick.AddListener(handler);
            return b;
        }

        /// <summary>
        /// The InputField's placeholder and text are two Text children named Placeholder and Text.
        /// </summary>
        static InputField Field(string name, GameObject parent)
        {
            var go = Go(name, parent);
            go.AddComponent<Image>();
            var f = go.AddComponent<InputField>();
            f.placeholder = Txt("Placeholder", go);
            f.textComponent = Txt("Text", go);
            return f;
        }

        // ---------------- fill and activate ----------------

        static readonly Assembly s_app = typeof(MainControl).Assembly;

        // Fills the reference fields the builder left unassigned with fresh child objects, then
        // activates the roots in creation order.
        static void Finish()
        {
            // All components are collected before any filling, including those on inactive
            // objects. The children that filling creates are not walked again from the top, since
            // Make fills them itself.
            var comps = new List<MonoBehaviour>();
            foreach (var r in s_roots) comps.AddRange(r.GetComponentsInChildren<MonoBehaviour>(true));
            // Only scripts from the same assembly as MainControl are filled. Unity's own
            // components are left alone.
            foreach (var c in comps) if (c.GetType().Assembly == s_app) FillFields(c, 0);
            // Roots turn on only after every field is set, so Awake and OnEnable see the filled
            // references.
            foreach (var r in s_roots) r.SetActive(true);
            // Cleared so a stray Root call after the build cannot add to a finished list.
            s_roots = null;
        }

        // References the scripts set themselves at run time; a scene leaves them empty.
        static readonly HashSet<string> s_runtimeFields = new HashSet<string>
        {
            "UserManager.m_user", "User.m_CurrClothes", "User.m_CurrPants", "UI_CUIFlowControl.m_currUI", "UI_CUI.m_unitAC",
            "UI_LoginFlowControl.m_eulaCheckBox", "ClothesManager.m_currClothes", "ModelUnit.m_PhysicPart",
            "PhysicsControl.m_hair", "PhysicsControl.m_upCloth", "PhysicsControl.m_downCloth", "ClothMaterial.rend",
            "UI_SliderTofu.m_SliderBar", "RotBlock.m_EventSystem"
        };

        /// <summary>
        /// Only public instance fields are visited. Non-public fields and List fields are never
        /// filled.
        /// </summary>
        static void FillFields(Component c, int depth)
        {
            foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var t = f.FieldType;
                // The key is the declaring type's short name and the field name, so
                // UI_CUI.m_unitAC skips that field on every UI_CUI.
                if (s_runtimeFields.Contains(f.DeclaringType.Name + "." + f.Name)) continue;
                // Only existing arrays are filled, slot by slot. A null array falls to the next
                // branch, where an array type is not fillable, so it stays null, and a zero-length
                // array gets nothing.
                if (t.IsArray && Fillable(t.GetElementType()) && f.GetValue(c) is Array arr)
                {
                    for (int i = 0; i < arr.Length; i++)
                        if (arr.GetValue(i) as UnityEngine.Object == null) arr.SetValue(Make(t.GetElementType(), f.Name + i, c, depth), i);
                }
                else if (Fillable(t) && f.GetValue(c) as UnityEngine.Object == null)
                    f.SetValue(c, Make(t, f.Name, c, depth));
            }
        }

        // GameObjects and components; never a singleton (its one instance is wired by hand).
        static bool Fillable(Type t)
        {
            // The && binds before the ||, so only GameObject and Component types pass, and
            // NetConnectionTool is refused on its own.
            if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t) || t == typeof(NetConnectionTool)) return false;
            // Walks the base types, so any class deriving from SingletonMonoBehaviour<> at any
            // depth is refused.
            for (var b = t; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(SingletonMonoBehaviour<>)) return false;
            return true;
        }

        static object Make(Type t, string field, Component owner, int depth)
        {
            // The child is named after the field without its m_ prefix, so m_Panel becomes Panel,
            // under the component's own object.
            var go = Go(field.StartsWith("m_") ? field.Substring(2) : field, owner.gameObject);
            if (t == typeof(GameObject)) return go;
            // Any Transform-typed field receives the new object's transform.
            if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
            // Renderer and Graphic are abstract, so MeshRenderer and Image stand in for them.
            if (t == typeof(Renderer)) t = typeof(MeshRenderer);
            if (t == typeof(Graphic) || t == typeof(MaskableGraphic)) t = typeof(Image);
            // Other abstract types get no component. The field stays null while the named child
            // remains in the hierarchy.
            if (t.IsAbstract) return null;
            var comp = go.AddComponent(t);
            // Depth 0 comes from Finish and recursion stops at 3, so components created up to
            // three levels down are filled too.
            if (t.Assembly == s_app && depth < 3) FillFields(comp, depth + 1);
            return comp;
        }
    }
}
