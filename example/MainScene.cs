// Builds the game's main scene in code, as the Unity player's scene would hold it: the engine root,
// its managers with every field they use, the menus, the dialog and row prefabs, two locales and
// blank placeholders for the art. The start and the tests both load it through Load.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Everything is built in the constructor, before any object is in a scene, so Load must come after
/// it; the startup code then reaches the debug console through console.
/// </summary>
public class MainScene
{
    /// <summary>
    /// Set once here; all five managers and the console get this same object as their main.
    /// </summary>
    public readonly AIQSGEng engine;
    public readonly Console console;

    /// <summary>
    /// Only objects made through Root are listed, in creation order. Objects built with new
    /// GameObject and not parented under a root, such as the rooms, dialogs, row prefabs and tiles,
    /// are not in it.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();

    public MainScene()
    {
        Application.productName = "Example Adventure";
        Application.version = "1.0";
        Screen.width = 640;
        Screen.height = 360;

        // The tools, menu, gallery, debug panel and save window are all built as children of this
        // root.
        GameObject canvas = Root("Canvas");
        // Its AIQSGEng_Room is the one the gallery trigger gets as main. It is a root object,
        // unlike the room prefabs listed in roomMgr.rooms.
        GameObject globalRoom = Root("globalRoom");
        AIQSGEng_RoomMgr roomMgr = Root("RoomMgr").AddComponent<AIQSGEng_RoomMgr>();
        AIQSGEng_AVGMgr avgMgr = Root("AVGMgr").AddComponent<AIQSGEng_AVGMgr>();
        AIQSGEng_MenuMgr menuMgr = Root("MenuMgr").AddComponent<AIQSGEng_MenuMgr>();
        AIQSGEng_SaveMgr saveMgr = Root("SaveMgr").AddComponent<AIQSGEng_SaveMgr>();
        AIQSGEng_QuizMgr quizMgr = Root("QuizMgr").AddComponent<AIQSGEng_QuizMgr>();
        // Last, so that its Start runs after the managers', as the project's script order has it.
        engine = Root("AIQSGEng").AddComponent<AIQSGEng>();

        AIQSGEng_Room room = globalRoom.AddComponent<AIQSGEng_Room>();
        room.main = roomMgr;

        // One yes/no dialog is built here, and the same object is handed to the AVG, menu and save
        // managers; it is never made a root.
        GameObject dlgYesNo = Dialog<Dlg_User_YesNo>("Dlg_User_YesNo", out Dlg_User_YesNo yesNo);
        yesNo.txt = Add<Text>(dlgYesNo, "txt");
        yesNo.handle_no = Child(dlgYesNo, "no");

        // Engine
        engine.RoomMgr = roomMgr;
        engine.AVGMgr = avgMgr;
        engine.MenuMgr = menuMgr;
        engine.SaveMgr = saveMgr;
        engine.QuizMgr = quizMgr;
        // Add puts each component on its own new child, so the camera and the bgm source sit on
        // children of the engine's object, and the bgm Animator then joins the bgm child.
        engine.mainCamera = Add<Camera>(engine.gameObject, "Main Camera");
        engine.audio_bgm = Add<AudioSource>(engine.gameObject, "bgm");
        engine.ani_bgm = engine.audio_bgm.gameObject.AddComponent<Animator>();
        // The stub Animator gives 'change' the default length of 1 s; once a played 'change' runs
        // that long, its Ani_End gets OnStateExit.
        engine.ani_bgm.AddBehaviour<Ani_End>("change");
        engine.snds = Child(engine.gameObject, "snds").transform;
        engine.space = Child(engine.gameObject, "space").transform;
        // Never parented or listed as a root, so it stays a prefab for copying; its Se script and
        // the AudioSource assigned to it share the one object.
        engine.prefab_se = new GameObject("Se");
        Se se = engine.prefab_se.AddComponent<Se>();
        se.audioSource = engine.prefab_se.AddComponent<AudioSource>();
        // Goes with saveMgr.instanceVersion; the save-mismatch message further down has slots for
        // an instance and a version.
        engine.instanceName = "example";

        // Rooms and music
        roomMgr.main = engine;
        // 0 matches the title room, the first entry of rooms.
        roomMgr.initRoom = 0;
        roomMgr.rooms = new[] { Room("title"), Room("street") };
        roomMgr.empty_room = Room("empty");
        // A placeholder clip: the stub AudioSource reports isPlaying for 0.5 s after Play and
        // makes no sound.
        roomMgr.res_roomChange = new AudioClip("roomChange", 0.5f);
        // Entry order fixes the indexes: 0 is the morning track and 1 the clock tower. The lengths
        // 90 and 120 are how many seconds each clip counts as playing.
        roomMgr.bgmInfo = new[]
        {
            new AIQSGEng_RoomMgr.BgmInfo { res = new AudioClip("morning", 90), name = "Morning Street", artist = "Example Band", res_img = Art("morning") },
            new AIQSGEng_RoomMgr.BgmInfo { res = new AudioClip("tower", 120), name = "Clock Tower", artist = "Example Band", res_img = Art("tower") },
        };
        // A UI object kept out of the scene. Its 'show' state is the default and lasts 3 s, so
        // each copy that is enabled runs it once, and Ani_End fires after 3 s of steps.
        roomMgr.prefab_bgmTip = new GameObject("BgmTip", true);
        BgmTip bgmTip = roomMgr.prefab_bgmTip.AddComponent<BgmTip>();
        bgmTip.ani = roomMgr.prefab_bgmTip.AddComponent<Animator>();
        bgmTip.ani.AddBehaviour<Ani_End>("show", 3, true);
        bgmTip.img = Add<Image>(bgmTip.gameObject, "img");
        bgmTip.txt_name = Add<Text>(bgmTip.gameObject, "name");
        bgmTip.txt_artist = Add<Text>(bgmTip.gameObject, "artist");

        // AVG scenes
        avgMgr.main = engine;
        // A handle built with false starts inactive and stays hidden until SetActive(true) is
        // called on it.
        avgMgr.handle_btn = Child(avgMgr.gameObject, "btn", false);
        avgMgr.ani_default = Add<Animator>(avgMgr.gameObject, "default");
        avgMgr.ani_default.AddBehaviour<Ani_End>("hide");
        avgMgr.ani_fullBlack = Add<Animator>(avgMgr.gameObject, "fullBlack");
        avgMgr.ani_fullBlack.AddBehaviour<Ani_End>("hide");
        avgMgr.txt_default = Add<Text>(avgMgr.ani_default.gameObject, "txt");
        avgMgr.txt_fullBlack = Add<Text>(avgMgr.ani_fullBlack.gameObject, "txt");
        avgMgr.img_backGround = Add<Image>(avgMgr.gameObject, "backGround");
        // Three front image slots, front0 to front2, in array order.
        avgMgr.img_front = new[] { Add<Image>(avgMgr.gameObject, "front0"), Add<Image>(avgMgr.gameObject, "front1"), Add<Image>(avgMgr.gameObject, "front2") };
        avgMgr.prefab_dlg_user_yesNo = dlgYesNo;
        // Each two-entry string array in this file lists the Chinese text first and the English
        // second, the same order as the locale files locale.0 and locale.1 read further down.
        avgMgr.str_skip = new[] { "跳过这段剧情吗？", "Skip this scene?" };

        // Menus
        menuMgr.main = engine;
        menuMgr.ani_tools = Add<Animator>(canvas, "tools");
        menuMgr.canvasGroup_tools = menuMgr.ani_tools.gameObject.AddComponent<CanvasGroup>();
        menuMgr.ani_menu = Add<Animator>(canvas, "menu");
        // The object under the menu Animator; items, parties, the documents and missions views and
        // settings hang under it, and the save section later puts a CanvasGroup and the time text
        // on it too.
        GameObject menu = menuMgr.ani_menu.gameObject;
        menuMgr.items = Child(menu, "items").transform;
        menuMgr.parties = Child(menu, "parties").transform;
        menuMgr.img_cItem = Add<Image>(menu, "cItem");
        menuMgr.txt_cItemName = Add<Text>(menu, "cItemName");
        menuMgr.handle_itemInfo = Child(menu, "itemInfo", false);
        menuMgr.img_cItemInfo = Add<Image>(menuMgr.handle_itemInfo, "img");
        menuMgr.txt_cItemInfo = Add<Text>(menuMgr.handle_itemInfo, "txt");
        menuMgr.ani_documentsAndImages = Add<Animator>(menu, "documentsAndImages");
        menuMgr.ani_documentsAndImages.AddBehaviour<Ani_End>("change");
        GameObject documentsAndImages = menuMgr.ani_documentsAndImages.gameObject;
        menuMgr.documents = Child(documentsAndImages, "documents").transform;
        menuMgr.images = Child(documentsAndImages, "images").transform;
        menuMgr.img_imageInfo = Add<Image>(documentsAndImages, "imageInfo");
        menuMgr.txt_documentInfo = Add<Text>(documentsAndImages, "documentInfo");
        // The ContentSizeFitter sits on the document-info text object itself and is handed over as
        // o_update.
        menuMgr.o_update = menuMgr.txt_documentInfo.gameObject.AddComponent<ContentSizeFitter>();
        menuMgr.ani_missions = Add<Animator>(menu, "missions");
        menuMgr.missions = Child(menuMgr.ani_missions.gameObject, "list").transform;
        menuMgr.txt_missionInfo = Add<Text>(menuMgr.ani_missions.gameObject, "missionInfo");
        menuMgr.handle_settings = Child(menu, "settings", false);
        menuMgr.dropdown_localeId = Add<Dropdown>(menuMgr.handle_settings, "locale");
        menuMgr.slider_bgmVol = Add<Slider>(menuMgr.handle_settings, "bgmVol");
        menuMgr.slider_seVol = Add<Slider>(menuMgr.handle_settings, "seVol");
        menuMgr.slider_vocalVol = Add<Slider>(menuMgr.handle_settings, "vocalVol");
        // The chained assignment sets all three volume sliders to 1, the same value the stub
        // AudioSource's volume starts at.
        menuMgr.slider_bgmVol.value = menuMgr.slider_seVol.value = menuMgr.slider_vocalVol.value = 1;
        // Eight label slots, label0 to label7, all direct children of menu.
        menuMgr.txt = new Text[8];
        for (int i = 0; i < menuMgr.txt.Length; i++) { menuMgr.txt[i] = Add<Text>(menu, "label" + i); }

        menuMgr.ani_gallery = Add<Animator>(canvas, "gallery");
        menuMgr.ani_gallery.AddBehaviour<Ani_End>("windowSwitch");
        GameObject gallery = menuMgr.ani_gallery.gameObject;
        menuMgr.gallery_bgms = Child(gallery, "bgms").transform;
        menuMgr.gallery_images = Child(gallery, "images").transform;
        menuMgr.gallery_videos = Child(gallery, "videos").transform;
        menuMgr.handle_gallery_bgmImage = Child(gallery, "bgmImage", false);
        menuMgr.img_gallery_bgmImage = Add<Image>(menuMgr.handle_gallery_bgmImage, "img");
        menuMgr.handle_gallery_image = Child(gallery, "image", false);
        menuMgr.img_gallery_image = Add<Image>(menuMgr.handle_gallery_image, "img");
        // The gallery button shows once global flag 0 is set.
        menuMgr.trigger_gallery = Add<AIQSGEng_Trigger>(canvas, "galleryButton");
        // Switched off before loading. In the stub, setting enabled back to true calls
        // Scene.Enable only once the trigger has been awoken and its object is active in the
        // hierarchy.
        menuMgr.trigger_gallery.enabled = false;
        // Its main is the globalRoom room, not one of the room prefabs.
        menuMgr.trigger_gallery.main = room;
        menuMgr.trigger_gallery.type = AIQSGEng_Trigger.Type.GlobalFlagValueMoreThan;
        menuMgr.trigger_gallery.handle = Child(menuMgr.trigger_gallery.gameObject, "button", false);

        menuMgr.handle_debug = Child(canvas, "debug", false);
        menuMgr.txt_debug = Add<Text>(menuMgr.handle_debug, "txt");
        // The ScrollRect and the Console share the debug panel object, and console.txt is the same
        // Text as menuMgr.txt_debug, so the menu manager and the console work on one text box.
        menuMgr.scrollRect_debug = menuMgr.handle_debug.AddComponent<ScrollRect>();
        console = menuMgr.handle_debug.AddComponent<Console>();
        console.main = engine;
        console.txt = menuMgr.txt_debug;

        // Row builds all four list prefabs alike; only the object name and the Item.Type differ.
        menuMgr.prefab_item = Row("item", Item.Type.Item);
        menuMgr.prefab_document = Row("document", Item.Type.Document);
        menuMgr.prefab_image = Row("image", Item.Type.Image);
        menuMgr.prefab_mission = Row("mission", Item.Type.Mission);
        menuMgr.prefab_dlg_user_getItem = Dialog<Dlg_User_GetItem>("Dlg_User_GetItem", out Dlg_User_GetItem getItem);
        getItem.img = Add<Image>(getItem.gameObject, "img");
        getItem.txt = Add<Text>(getItem.gameObject, "txt");
        menuMgr.prefab_dlg_user_mission = Dialog<Dlg_User_Mission>("Dlg_User_Mission", out Dlg_User_Mission mission);
        mission.txt = Add<Text>(mission.gameObject, "txt");
        mission.handle_missionStart = Child(mission.gameObject, "start", false);
        mission.handle_missionEnd = Child(mission.gameObject, "end", false);
        menuMgr.prefab_dlg_user_yesNo = dlgYesNo;
        // Tile names each prefab after its type, so these three are named galleryBgm, galleryImage
        // and galleryVideo.
        menuMgr.prefab_gallery_bgm = Tile(GalleryElement.Type.Bgm);
        menuMgr.prefab_gallery_image = Tile(GalleryElement.Type.Image);
        menuMgr.prefab_gallery_video = Tile(GalleryElement.Type.Video);

        menuMgr.res_itemEmpty = Art("itemEmpty");
        menuMgr.res_documentImage = Art("document");
        menuMgr.res_menuSwitch = new AudioClip("menuSwitch", 0.3f);
        menuMgr.res_click = new AudioClip("click", 0.2f);
        menuMgr.str_roomInits = new[] { "回到标题画面吗？", "Return to the title screen?" };
        menuMgr.str_globalDelete = new[] { "删除全局存档吗？", "Delete the global save?" };
        // 32 global flags here; saveMgr.flagCount is also 32.
        menuMgr.globalFlagCount = 32;
        // The data folder is looked up next to the program's assemblies, not in the working
        // directory. Every locale, document and mission file is read now, so a missing one makes
        // the constructor throw.
        string data = Path.Combine(System.AppContext.BaseDirectory, "data");
        // In all three resource arrays, index 0 is the Chinese file and index 1 the English one.
        menuMgr.res_locale = new[] { Asset(data, "locale.0.txt"), Asset(data, "locale.1.txt") };
        menuMgr.res_document = new[] { Asset(data, "document.0.txt"), Asset(data, "document.1.txt") };
        menuMgr.res_mission = new[] { Asset(data, "mission.0.txt"), Asset(data, "mission.1.txt") };
        // Info pairs each item's two names and two descriptions by locale and gives it a blank
        // sprite named after its art key.
        menuMgr.itemInfos = new[]
        {
            Info("key", "钟楼钥匙", "Clock tower key", "一把生锈的铜钥匙。", "A rusty brass key."),
            Info("watch", "旧怀表", "Old pocket watch", "指针停在十二点。", "Its hands stopped at twelve."),
            Info("letter", "信封", "Envelope", "没有写收信人。", "It has no addressee."),
        };
        menuMgr.res_imageInfos = new[] { Art("photo0"), Art("photo1") };
        menuMgr.partyInfos = new[] { new GameObject("party0", true), new GameObject("party1", true) };
        menuMgr.res_gallery_images = new[] { Art("cg0"), Art("cg1") };
        // The one video entry has bgm 1, which is the clock-tower entry's index in bgmInfo, and a
        // bare UI object as its video prefab.
        menuMgr.gallery_videoInfo = new[]
        {
            new AIQSGEng_MenuMgr.Gallery_VideoInfo { res_img = Art("prologue"), str_name = new[] { "序章", "Prologue" }, bgm = 1, prefab_video = new GameObject("prologue", true) },
        };

        // Saves
        saveMgr.main = engine;
        saveMgr.ani_saves = Add<Animator>(canvas, "saves");
        GameObject saves = saveMgr.ani_saves.gameObject;
        saveMgr.saves = Child(saves, "list").transform;
        saveMgr.itxt_saveName = Add<InputField>(saves, "saveName");
        saveMgr.handle_new = Child(saves, "new", false);
        saveMgr.handle_save = Child(saves, "save", false);
        saveMgr.handle_load = Child(saves, "load", false);
        saveMgr.handle_delete = Child(saves, "delete", false);
        // The save manager gets two CanvasGroups: this one on its own window, and the next on the
        // menu object built above.
        saveMgr.canvasGroup_save = saves.AddComponent<CanvasGroup>();
        saveMgr.canvasGroup_menu = menu.AddComponent<CanvasGroup>();
        saveMgr.txt_time = Add<Text>(menu, "time");
        // The save row prefab follows the Row pattern: an image, name and date texts, and an
        // inactive select handle.
        saveMgr.prefab_save = new GameObject("save", true);
        Save row = saveMgr.prefab_save.AddComponent<Save>();
        row.img = Add<Image>(row.gameObject, "img");
        row.txt_name = Add<Text>(row.gameObject, "name");
        row.txt_date = Add<Text>(row.gameObject, "date");
        row.handle_select = Child(row.gameObject, "select", false);
        saveMgr.prefab_dlg_user_yesNo = dlgYesNo;
        saveMgr.res_itemGet = new AudioClip("itemGet", 0.5f);
        saveMgr.instanceVersion = 1;
        saveMgr.flagCount = 32;
        saveMgr.str_save = new[] { "覆盖这个存档吗？", "Overwrite this save?" };
        saveMgr.str_load = new[] { "读取这个存档吗？", "Load this save?" };
        saveMgr.str_delete = new[] { "删除这个存档吗？", "Delete this save?" };
        // {0} and {1} are format slots for the instance and the version the text names.
        saveMgr.str_saveInstanceError = new[] { "存档不匹配：\\n实例 {0}，版本 {1}。", "This save does not match:\\ninstance {0}, version {1}." };

        // Only main is set for the quiz manager.
        quizMgr.main = engine;
    }

    // Takes the scene in and wakes it; the first frame then starts the managers, then the engine.
    public void Load() => Scene.Load(roots.ToArray());

    /// <summary>
    /// Every root is a UI object. The list records roots in call order, and Load hands that list to
    /// Scene.Load.
    /// </summary>
    GameObject Root(string name)
    {
        GameObject obj = new GameObject(name, true);
        roots.Add(obj);
        return obj;
    }

    /// <summary>
    /// Puts the new object last under parent, then sets its flag. A new object is already active,
    /// so true changes nothing. False just clears the flag, because SetActive only calls into the
    /// scene when an object becomes active in the hierarchy.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject obj = new GameObject(name, true);
        obj.transform.SetParent(parent.transform);
        obj.SetActive(active);
        return obj;
    }

    /// <summary>
    /// Each call makes a fresh child named name and adds T there, so T never lands on parent
    /// itself.
    /// </summary>
    static T Add<T>(GameObject parent, string name) where T : Component, new() => Child(parent, name).AddComponent<T>();

    /// <summary>
    /// A Sprite with only a name and no texture.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>
    /// Reads the whole file as text right away; the path is folder joined with file, as in
    /// data/locale.0.txt.
    /// </summary>
    static TextAsset Asset(string folder, string file) => new TextAsset(File.ReadAllText(Path.Combine(folder, file)));

    /// <summary>
    /// A room prefab is a UI object whose AIQSGEng_Room and Animator share one object; isDefault
    /// makes 'enter' run for 1 s whenever a copy is enabled.
    /// </summary>
    static GameObject Room(string name)
    {
        GameObject obj = new GameObject(name, true);
        AIQSGEng_Room room = obj.AddComponent<AIQSGEng_Room>();
        room.ani = obj.AddComponent<Animator>();
        room.ani.AddBehaviour<Ani_End>("enter", 1, true);
        return obj;
    }

    /// <summary>
    /// Returns the dialog's object and gives back its script through dialog, so the caller can set
    /// more fields. 'hide' is not the default state, so nothing runs until it is played.
    /// </summary>
    static GameObject Dialog<T>(string name, out T dialog) where T : Dlg_User, new()
    {
        GameObject obj = new GameObject(name, true);
        dialog = obj.AddComponent<T>();
        dialog.ani = obj.AddComponent<Animator>();
        dialog.ani.AddBehaviour<Ani_End>("hide");
        return obj;
    }

    /// <summary>
    /// The img and txt children start active and the select handle inactive.
    /// </summary>
    static GameObject Row(string name, Item.Type type)
    {
        GameObject obj = new GameObject(name, true);
        Item item = obj.AddComponent<Item>();
        item.type = type;
        item.img = Add<Image>(obj, "img");
        item.txt = Add<Text>(obj, "txt");
        item.handle_select = Child(obj, "select", false);
        return obj;
    }

    static GameObject Tile(GalleryElement.Type type)
    {
        GameObject obj = new GameObject("gallery" + type, true);
        GalleryElement tile = obj.AddComponent<GalleryElement>();
        tile.type = type;
        tile.img = Add<Image>(obj, "img");
        tile.txt_name = Add<Text>(obj, "name");
        tile.txt_artist = Add<Text>(obj, "artist");
        return obj;
    }

    /// <summary>
    /// name and info are two-entry arrays in locale order; Info("key", ...) gives the name pair
    /// "钟楼钥匙" and "Clock tower key".
    /// </summary>
    static AIQSGEng_MenuMgr.ItemInfo Info(string art, string name0, string name1, string info0, string info1) =>
        new AIQSGEng_MenuMgr.ItemInfo { name = new[] { name0, name1 }, info = new[] { info0, info1 }, res = Art(art) };
}
