// The game's scenes, built in code in edit mode as the saved scenes would hold them: every serialized
// field that a component reads is wired to an object of the right kind, and buttons are named as the
// code's fields name them. Also the Resources prefab of GameManager.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    static class Scenes
    {
        public static void Register(Options options)
        {
            Engine.RegisterScene("Loading", Loading);
            Engine.RegisterScene("HomeScreen", () => HomeScreen(options.MessageUrl));
            Engine.RegisterScene("MainGame", () => MainGame(options.ScriptsDir));
            Engine.RegisterScene("FileTest", FileTest);

            var manager = new GameObject("GameManager");
            var creds = ScriptableObject.CreateInstance<APICreds>();
            creds.name = "APICreds";
            creds.TokenDto.ClientName = "";
            Set(manager.AddComponent<GameManager>(), "ApiCredentials", creds);
            Resources.Register("GameManager", Engine.MarkAsset(manager));
        }

        static GameObject Canvas()
        {
            var canvas = Obj("Canvas", null, typeof(Canvas), typeof(CanvasScaler));
            canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            return canvas;
        }

        static GameObject WithAlpha(GameObject go, float alpha)
        {
            go.GetComponent<CanvasGroup>().alpha = alpha;
            return go;
        }

        static void Loading()
        {
            var canvas = Canvas();
            var root = Obj("LoadingScreen", canvas, typeof(CanvasGroup));
            var controller = root.AddComponent<LoadingSceneController>();
            controller.LargeTitleTmpro = Text("LargeTitle", root);
            controller.PhaseTmpro = Text("Phase", root);
            var sliderRoot = Obj("SliderRoot", root);
            var details = Obj("DetailedInfo", root);
            controller.DetailsTmpro = Text("Details", details);
            controller.BytesTextTmpro = Text("Bytes", details);
            controller.Percent0100Tmpro = Text("Percent", details);
            Set(controller, "EssentialsLabelReference", new AssetLabelReference { labelString = "essentials" });
            Set(controller, "LoadingSlider", Slider("LoadingSlider", sliderRoot));
            Set(controller, "SliderRootGameObject", sliderRoot);
            Set(controller, "DetailedInfoRootGameObject", details);
            Set(controller, "CanvasGroupToFade", root.GetComponent<CanvasGroup>());
            Set(controller, "SceneToLoadAfterDone", new AssetReference("HomeScreen"));

            var box = Obj("MessageBox", canvas).AddComponent<MessageBox>();
            box.RootGameObject = Obj("MessageBoxRoot", box.gameObject);
            box.tmpro = Text("Message", box.RootGameObject);
            box.okbtntmpro = Button("OKBtn", box.RootGameObject).GetComponentInChildren<TMP_Text>();
            box.cancelbtntmpro = Button("CancelBtn", box.RootGameObject).GetComponentInChildren<TMP_Text>();
            controller.messageBox = box;
        }

        static void HomeScreen(string messageUrl)
        {
            var canvas = Canvas();
            var background = Add<RawImage>("Background", canvas);
            var manager = Obj("HomeScreenManager", canvas).AddComponent<HomeScreenManager>();

            var logo = Obj("Logo", canvas);
            logo.AddComponent<ArcText>().textMeshPro = Text("LogoText", logo, "After the Rain");
            var loadingBar = Hidden(Slider("LoadingBar", canvas, typeof(CanvasGroup)).gameObject);

            var noGame = Obj("MainMenu_NoGameInProgress", canvas);
            var noGameButtons = Make<NoGameInProgressMainMenuButtons>(b =>
            {
                b.StartBtn = Button("StartBtn", noGame, "Start");
                b.LoadBtn = Button("LoadBtn", noGame, "Load");
                b.GalleryBtn = Button("GalleryBtn", noGame, "Gallery");
                b.SettingsBtn = Button("SettingsBtn", noGame, "Settings");
                b.ExitBtn = Button("ExitBtn", noGame, "Exit");
            });
            var inGame = Obj("MainMenu_GameInProgress", canvas);
            var inGameButtons = Make<GameInProgressMainMenuButtons>(b =>
            {
                b.ContinueBtn = Button("ContinueBtn", inGame, "Continue");
                b.NewGameBtn = Button("NewGameBtn", inGame, "New Game");
                b.LoadBtn = Button("LoadBtn", inGame, "Load");
                b.GalleryBtn = Button("GalleryBtn", inGame, "Gallery");
                b.SettingsBtn = Button("SettingsBtn", inGame, "Settings");
                b.ExitBtn = Button("ExitBtn", inGame, "Exit");
            });

            var saveScreen = Hidden(Obj("SaveScreen", canvas));
            var saveContent = Obj("Content", saveScreen);
            var row = Obj("SaveRow", null, typeof(Image), typeof(Button));
            var rowManager = row.AddComponent<SavePrefabMgr>();
            Set(rowManager, "NameText", Text("Name", row));
            Set(rowManager, "DateText", Text("Date", row));
            Set(rowManager, "ItemButton", row.GetComponent<Button>());
            Set(rowManager, "MainGameScene", new AssetReference("MainGame"));
            var saves = saveScreen.AddComponent<SavesScreenManager>();
            Set(saves, "SaveScreenContentRoot", saveContent);
            Set(saves, "SaveItemPrefab", Engine.MarkAsset(row));

            var galleryRoot = Hidden(Obj("Gallery", canvas, typeof(CanvasGroup)));
            var gallery = Obj("GalleryManager", canvas).AddComponent<GalleryManager>();
            Set(gallery, "galleryRootGameObject", galleryRoot);
            Set(gallery, "galleryContentRootGameObject", Obj("GalleryContent", galleryRoot));
            Set(gallery, "GalleryCloseBtn", Button("GalleryCloseBtn", galleryRoot, "Close"));
            Set(gallery, "Images", new List<Sprite> { Blank("CG_Rain", 1920, 1080), Blank("CG_Window", 1920, 1080), Blank("CG_Lamp", 1920, 1080) });
            Set(gallery, "ImageObjects", new List<GameObject>());

            var messageRoot = WithAlpha(Hidden(Obj("MessageBoxRoot", canvas, typeof(CanvasGroup))), 0);
            var message = messageRoot.AddComponent<MessageBoxSpriteController>();
            Set(message, "text", Text("Message", messageRoot));
            Set(message, "OKBtn", Button("OKBtn", messageRoot, "OK"));
            Set(message, "CancelBtn", Button("CancelBtn", messageRoot, "Cancel"));
            Set(message, "ThisCanvasGroup", messageRoot.GetComponent<CanvasGroup>());

            Set(manager, "MessageBoxController", message);
            Set(manager, "MessageBoxRootGameObject", messageRoot);
            Set(manager, "MainMenuGameInProgressButtonsUI", inGameButtons);
            Set(manager, "MainMenuNoGameInProgressButtonsUI", noGameButtons);
            Set(manager, "HomeScreen_Clean", new Texture2D(1920, 1080) { name = "HomeScreen_Clean" });
            Set(manager, "HomeScreen_Ready", new Texture2D(1920, 1080) { name = "HomeScreen_Ready" });
            Set(manager, "BackgroundImageUI", background);
            Set(manager, "LoadingBarRootGameObject", loadingBar);
            Set(manager, "MainMenuControls_GameInProgressRootGameObject", inGame);
            Set(manager, "MainMenuControls_NoGameInProgressRootGameObject", noGame);
            Set(manager, "Logo_Root", logo);
            Set(manager, "LoadSaveScreenRoot", saveScreen);
            Set(manager, "MainGameScene", new AssetReference("MainGame"));
            Set(manager, "galleryManager", gallery);
            if (messageUrl != null) Set(manager, "MessageUrlBase", messageUrl);
        }

        static PartialSpriteManager PartialSprite(GameObject go, PartialSpriteScrObj source, float width, float height)
        {
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
            var manager = go.AddComponent<PartialSpriteManager>();
            manager.PartialSpriteSource = source;
            manager.previewImage = go.GetComponent<RawImage>();
            return manager;
        }

        static void MainGame(string scriptsDir)
        {
            var canvas = Canvas();
            canvas.AddComponent<CanvasSystem>().MainCanvas = canvas.GetComponent<Canvas>();

            var backgrounds = Obj("Backgrounds", canvas);
            Set(backgrounds.AddComponent<BackgroundSystem>(), "Backgrounds", new List<PartialSpriteManager>
            {
                PartialSprite(Obj("Background_Room", backgrounds, typeof(RawImage)), GameAssets.Room, 1920, 1080),
            });

            var characters = Obj("Characters", canvas);
            var hana = PartialSprite(Obj("Hana", null, typeof(RawImage), typeof(CanvasGroup)), GameAssets.Hana, 400, 800).gameObject;
            var characterSystem = characters.AddComponent<CharacterSystem>();
            Set(characterSystem, "CharacterPrefabs", new List<GameObject> { Engine.MarkAsset(hana) });
            Set(characterSystem, "CharactersParent", characters.transform);

            var tap = Obj("TapArea", canvas, typeof(Image), typeof(Button)).GetComponent<Button>();

            var dialogueBox = Obj("DialogueBox", canvas, typeof(CanvasGroup));
            var namePlate = Obj("NamePlate", dialogueBox, typeof(CanvasGroup));
            dialogueBox.AddComponent<DialogueSystem>().dialogueContainer = new DialogueContainer
            {
                root = dialogueBox,
                nameRoot = namePlate,
                nameText = Text("NameText", namePlate),
                dialogueText = Text("DialogueText", dialogueBox),
            };

            var choiceMenu = Hidden(Obj("ChoiceMenu", canvas));
            Obj("ChoiceSystem", canvas).AddComponent<ChoiceSystem>().choiceMenuContainer = new ChoiceMenuContainer
            {
                root = choiceMenu,
                buttonsParent = Obj("ChoiceButtons", choiceMenu),
                buttonPrefab = Engine.MarkAsset(Button("ChoiceButton", null, "").gameObject),
            };

            var story = new GameObject("StoryManager").AddComponent<StoryManager>();
            Set(story, "Scripts", Directory.GetFiles(scriptsDir, "*.txt").OrderBy(f => f).Select(f => new ScriptDefinition
            {
                name = Path.GetFileNameWithoutExtension(f),
                scriptAsset = new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) },
            }).ToList());

            var controls = Obj("Controls", canvas);
            var input = controls.AddComponent<InputManager>();
            Set(input, "storyManager", story);
            Set(input, "XButton", Button("XButton", controls, "X"));
            Set(input, "AutoButton", Button("AutoButton", controls, "Auto"));
            Set(input, "HistoryButton", Button("HistoryButton", controls, "History"));
            Set(input, "SkipButton", Button("SkipButton", controls, "Skip"));
            Set(input, "HomeScreenScene", new AssetReference("HomeScreen"));
            UnityEventTools.AddPersistentListener(tap.onClick, input.OnTap);

            var audio = new GameObject("AudioManager", typeof(AudioSource));
            Set(audio.AddComponent<AudioManager>(), "AudioClips", new[] { "rain", "door", "theme" }.Select(k => new AudioClipDefinition
            {
                Key = k,
                AudioClip = AudioClip.Create(k, 44100 * 30, 2, 44100, false),
            }).ToList());

            Overlay(canvas);

            var volume = new GameObject("PostProcessing", typeof(Volume)).GetComponent<Volume>();
            volume.profile = ScriptableObject.CreateInstance<VolumeProfile>();
            volume.profile.Add<ChromaticAberration>();
            volume.enabled = false;
            volume.gameObject.AddComponent<PostProcessingManager>();

            Cellphone(canvas);
        }

        static void Overlay(GameObject canvas)
        {
            var overlayRoot = Obj("Overlay", canvas);
            var overlay = overlayRoot.AddComponent<OverlaySystem>();

            var loading = Obj("LoadingOverlay", overlayRoot).AddComponent<LoadingOverlayManager>();
            var loadingRoot = Obj("LoadingScreenRoot", loading.gameObject, typeof(CanvasGroup));
            var progress = Slider("LoadingProgress", loadingRoot, typeof(CanvasGroup));
            var dialogue = Text("LoadingDialogue", loadingRoot);
            dialogue.gameObject.AddComponent<TextGlitchScript>();
            Set(loading, "LoadingScreenRoot", loadingRoot);
            Set(loading, "LoadingScreenRootCanvasGroup", loadingRoot.GetComponent<CanvasGroup>());
            Set(loading, "LoadingTextTmpro", Text("LoadingText", loadingRoot));
            Set(loading, "LoadingDescriptionTextTmpro", Text("LoadingDescription", loadingRoot));
            Set(loading, "LoadingScreenDialogueTmpro", dialogue);
            Set(loading, "LoadingScreenDialogueNameTmpro", Text("LoadingDialogueName", loadingRoot));
            Set(loading, "LoadingProgressSlider", progress);
            Set(loading, "LoadingProgressbarCanvasGroup", progress.GetComponent<CanvasGroup>());

            var history = Obj("DialogueHistory", overlayRoot).AddComponent<DialogueHistoryManager>();
            var historyRoot = WithAlpha(Hidden(Obj("HistoryRoot", history.gameObject, typeof(CanvasGroup))), 0);
            Set(history, "HistoryRoot", historyRoot);
            Set(history, "HistoryCanvasGroup", historyRoot.GetComponent<CanvasGroup>());
            Set(history, "HistoryText", Text("HistoryText", historyRoot));
            Set(history, "CloseButton", Button("HistoryCloseBtn", historyRoot, "Close"));

            var popup = Obj("PopupAlert", null, typeof(Image));
            Set(popup.AddComponent<PopupAlertManager>(), "AlertTextContainer", Text("AlertText", popup));

            Set(overlay, "OverlayRoot", overlayRoot);
            Set(overlay, "PopupAlertPrefab", Engine.MarkAsset(popup));
            Set(overlay, "loadingOverlayManager", loading);
            Set(overlay, "dhman", history);
        }

        static PageItemsObj Apps(params string[] names)
        {
            var page = ScriptableObject.CreateInstance<PageItemsObj>();
            page.Apps = names.Select(n => new InGameCellphoneAppIconObj { AppName = n, Icon = Blank("icon_" + n, 96, 96) }).ToList();
            return page;
        }

        static void Cellphone(GameObject canvas)
        {
            var layer = Obj("PhoneRootLayer", canvas, typeof(CanvasGroup));
            var phone = layer.AddComponent<InGameCellphoneSystem>();
            var underlay = WithAlpha(Hidden(Obj("PhoneUnderlay", layer, typeof(CanvasGroup), typeof(Image), typeof(Button))), 0);

            var animated = Obj("PAnimationManager", layer, typeof(Animator));
            var animator = animated.GetComponent<Animator>();
            animator.SetState("Idle", 0.5f);
            animator.SetState("OpenAnimation", 0.5f);
            animator.SetState("CloseAnimation", 0.5f);
            var animation = animated.AddComponent<PAnimationManager>();
            Set(animation, "PhoneAnimator", animator);
            Set(animation, "PhoneUnderlayCanvasGroup", underlay.GetComponent<CanvasGroup>());
            var phoneRoot = Obj("PRoot", animated);

            var status = Obj("StatusBar", phoneRoot);
            var battery = Obj("Battery", status);
            var batterySlider = Slider("BatterySlider", battery);
            var batteryManager = battery.AddComponent<InGamePhoneBatteryMgr>();
            Set(batteryManager, "BatterySlider", batterySlider);
            Set(batteryManager, "BatteryFillImage", Add<Image>("BatteryFill", batterySlider.gameObject));
            Set(batteryManager, "m_BatteryLevel", 0.8f);

            var signal = Obj("Signal", status);
            var signalRoot = Obj("SignalRoot", signal);
            var signalImage = Add<Image>("SignalImage", signalRoot);
            var noSignal = Add<Image>("NoSignal", signal).gameObject;
            var signalManager = signal.AddComponent<PSignalManager>();
            Set(signalManager, "signalIconTextures", new SignalIcon
            {
                OneBarImg = Blank("signal_1", 32, 32),
                TwoBarsImg = Blank("signal_2", 32, 32),
                ThreeBarsImg = Blank("signal_3", 32, 32),
                FullBarsImg = Blank("signal_4", 32, 32),
            });
            Set(signalManager, "signalImageHolder", signalImage);
            Set(signalManager, "noSignalRoot", noSignal);
            Set(signalManager, "SignalRoot", signalRoot);

            var date = Obj("Date", status);
            var dateManager = date.AddComponent<PDateManager>();
            Set(dateManager, "DateText", Text("DateText", date));

            var clock = Obj("Clock", status);
            var topClock = Obj("TopClock", clock);
            var lockClock = Obj("LockScreenClock", phoneRoot);
            var clockManager = clock.AddComponent<PClockManager>();
            Set(clockManager, "TopClockRoot", topClock);
            Set(clockManager, "TopClockText", Text("TopClockText", topClock));
            Set(clockManager, "LockScreenClockRoot", lockClock);
            Set(clockManager, "LockScreenClockText", Text("LockScreenClockText", lockClock));
            Set(clockManager, "m_CurrentTimeInSeconds", 8 * 3600 + 30 * 60);

            var pager = Obj("Pager", phoneRoot);
            var pages = Obj("Pages", pager);
            var dots = Obj("Dots", pager);
            var bottomApps = Obj("BottomApps", pager);
            var icon = Engine.MarkAsset(Obj("AppIcon", null, typeof(Image), typeof(Button)));
            var dot = Obj("Dot", null, typeof(Image));
            var dotManager = dot.AddComponent<PPageDotPrefabMgr>();
            var smallDot = Blank("dot_small", 8, 8);
            dot.GetComponent<Image>().sprite = smallDot;
            Set(dotManager, "SmallDotSprite", smallDot);
            Set(dotManager, "BigDotSprite", Blank("dot_big", 16, 16));
            Set(dotManager, "Img", dot.GetComponent<Image>());
            var page = Obj("Page", null);
            page.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 700);
            var pageItems = page.AddComponent<PPageItemManager>();
            Set(pageItems, "ItemsParent", Obj("Items", page));
            Set(pageItems, "ItemPrefab", icon);
            var pagesObj = ScriptableObject.CreateInstance<PagesObj>();
            pagesObj.PagesItems = new List<PageItemsObj> { Apps("Messages", "Photos", "Camera"), Apps("Maps", "Music"), Apps("Notes") };

            var pageManager = pager.AddComponent<PPageManager>();
            Set(pageManager, "DotsParent", dots);
            Set(pageManager, "DotPrefab", Engine.MarkAsset(dot));
            Set(pageManager, "PagesParent", pages);
            Set(pageManager, "PagePrefab", Engine.MarkAsset(page));
            Set(pageManager, "PagesContainer", pagesObj);
            Set(pageManager, "StaticBottomAppsParent", bottomApps);
            Set(pageManager, "AppPageStaticBottomAppsObj", Apps("Phone", "Browser"));
            Set(pageManager, "AppIconPrefab", icon);
            Set(pageManager, "SwipeTarget", pages.GetComponent<RectTransform>());
            Set(pageManager, "PagePrefabRectTransform", page.GetComponent<RectTransform>());

            var nav = Obj("NavBar", phoneRoot);
            var navigation = pager.AddComponent<PNagivationHandler>();
            navigation.PhonePageManager = pageManager;
            Set(navigation, "MenuButton", Button("MenuButton", nav, "Menu"));
            Set(navigation, "HomeButton", Button("HomeButton", nav, "Home"));
            Set(navigation, "BackButton", Button("BackButton", nav, "Back"));

            Set(phone, "CellphoneRoot", layer);
            Set(phone, "BatteryMgr", batteryManager);
            Set(phone, "AnimationManager", animation);
            Set(phone, "SignalIconManager", signalManager);
            Set(phone, "DateManager", dateManager);
            Set(phone, "PageManager", pageManager);
            Set(phone, "WholePhoneBtn", Button("PhoneButton", layer, "Phone"));
            Set(phone, "PhoneUnderlayBtn", underlay.GetComponent<Button>());
        }

        static void FileTest()
        {
            Set(new GameObject("TestFiles").AddComponent<TestFiles>(), "fileName", TextFile("Scripts/startup.txt"));
        }
    }
}
