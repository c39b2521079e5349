/*
 * Keeps the live game-state record (room, music, play time, byte flags and id lists for items,
 * documents, images, parties and missions) and drives the save-slot screen. It writes that record
 * to .ais files under persistentDataPath/dimensions with BinaryFormatter and reads it back.
 * SaveSlotsShow stores which of save, load and delete are allowed, then SaveUpdate rebuilds one
 * slot widget per file. Click records the selected index, which Save, Load and Delete then use to
 * pick the file in str_saveNames. The event handlers change saveData and the MenuMgr widget lists
 * in step, so position i in a saveData list matches widget i. Play time grows in Update while
 * is_countTime is set.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

public class AIQSGEng_SaveMgr : MonoBehaviour
{
    public AIQSGEng main;

    public Animator ani_saves;
    public Transform saves;
    public InputField itxt_saveName;
    public GameObject handle_new;
    public GameObject handle_save;
    public GameObject handle_load;
    public GameObject handle_delete;
    public CanvasGroup canvasGroup_save;
    public CanvasGroup canvasGroup_menu;
    public Text txt_time;
    public GameObject prefab_save;
    public GameObject prefab_dlg_user_yesNo;
    public AudioClip res_itemGet;

    [Tooltip("实例所用的版本号，不匹配会拒绝读档。")]
    public int instanceVersion;
    [Tooltip("启动的Flag数量。")]
    public int flagCount;
    [Tooltip("存档对话框。")]
    public string[] str_save;
    [Tooltip("读档对话框。")]
    public string[] str_load;
    [Tooltip("删档对话框。")]
    public string[] str_delete;
    [Tooltip("存档实例名错误对话框。")]
    public string[] str_saveInstanceError;

    /// <summary>
    /// The live state: created in Start, edited by the event handlers, overwritten field by field
    /// by Load and serialized whole by Save.
    /// </summary>
    [HideInInspector] public SaveData saveData;
    /// <summary>
    /// While true, Update adds elapsed real time to saveData.time.
    /// </summary>
    [HideInInspector] public bool is_countTime;

    /// <summary>
    /// Permissions from the last SaveSlotsShow call; Click uses them to decide which action buttons
    /// appear.
    /// </summary>
    AIQSGEng_Event.Args_Save cSaveArgs;
    /// <summary>
    /// One widget per entry of str_saveNames, in the same order, so a single slot index addresses
    /// both.
    /// </summary>
    System.Collections.Generic.List<Save> handle_saves;
    string[] str_saveNames;
    /// <summary>
    /// Selected slot index, or -1 for none; -1 makes Save create a new file named from
    /// itxt_saveName.
    /// </summary>
    int cSaveSelect;

    /// <summary>
    /// Formats for the version suffix on slot labels: plain when the file's saveVersion equals
    /// AIQSGEng.SaveVersion, red otherwise.
    /// </summary>
    const string versionStable = " v{0}";
    const string versionWarning = "<color=#ff0000> v{0}</color>";

    /// <summary>
    /// Seconds gathered since the last addition to saveData.time.
    /// </summary>
    float countTime;

    /// <summary>
    /// Opens the slot screen with save, load and delete all allowed.
    /// </summary>
    public void MenuSaveShow()
    {
        SaveSlotsShow(new AIQSGEng_Event.Args_Save() { save = true, load = true, delete = true });
    }

    /// <summary>
    /// Hides the action buttons and clears the selection, because the slot list is rebuilt and old
    /// indexes no longer hold.
    /// </summary>
    public void SaveUpdate()
    {
        handle_save.SetActive(false);
        handle_load.SetActive(false);
        handle_delete.SetActive(false);

        cSaveSelect = -1;

        for (int i = 0; i < handle_saves.Count; i++)
        {
            Destroy(handle_saves[i].gameObject);
        }
        handle_saves.RemoveRange(0, handle_saves.Count);

        // Once the old slot widgets are destroyed, assets no longer referenced are unloaded and a
        // garbage collection is forced.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        // The folder is created on first use so GetFiles does not throw on a missing directory.
        if (!Directory.Exists(Application.persistentDataPath + "/dimensions/"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/dimensions/");
        }
        str_saveNames = Directory.GetFiles(Application.persistentDataPath + "/dimensions/", "*.ais");
        
        for (int i = 0; i < str_saveNames.Length; i++)
        {
            // The last '/'-separated part, extension included, becomes the slot's display name.
            string[] names = str_saveNames[i].Split('/');
            try
            {
                using FileStream fileStream = new FileStream(str_saveNames[i], FileMode.Open);

                // Only the version and thumbnail are shown, but the whole record is read through
                // the binder that refuses other types.
                BinaryFormatter formatter = new BinaryFormatter() { Binder = new SaveDataBinder() };
                SaveData data = (SaveData)formatter.Deserialize(fileStream);

                fileStream.Dispose();
                fileStream.Close();

                // LoadImage resizes the texture to the PNG's own size; the sprite rect assumes the
                // 320x180 thumbnail that Save writes.
                Texture2D texture = new Texture2D(320, 180);
                texture.LoadImage(data.pngBin);

                handle_saves.Add(Instantiate(prefab_save, saves).GetComponent<Save>());
                // The label is the file's last write time followed by its save version; e.g. a
                // file at version 3 when the current version is 3 gets a plain ' v3', and any
                // other value gets the red form.
                handle_saves[handle_saves.Count - 1].Set(this, i, names[names.Length - 1],
                    File.GetLastWriteTime(str_saveNames[i]).ToString() + string.Format(data.saveVersion == AIQSGEng.SaveVersion ? versionStable : versionWarning, data.saveVersion),
                    Sprite.Create(texture, new Rect(0, 0, 320, 180), Vector2.zero));
            }
            catch
            {
                // An unreadable file still gets a slot, with no picture, so widget i keeps
                // matching str_saveNames[i] and the slot can still be selected or deleted.
                handle_saves.Add(Instantiate(prefab_save, saves).GetComponent<Save>());
                handle_saves[handle_saves.Count - 1].Set(this, i, names[names.Length - 1],
                    File.GetLastWriteTime(str_saveNames[i]).ToString() + " <color=#ff0000>无法识别！</color>", null);
                Debug.LogError("AIQSGEng_SaveMgr 读取存档快照，失败！如果你更新了版本，请删除对应存档。");
            }
        }
    }

    /// <summary>
    /// Called by a slot widget: unmarks the previous slot, marks this one and shows only the
    /// actions that cSaveArgs allows.
    /// </summary>
    public void Click(int index)
    {
        if (cSaveSelect != -1) { handle_saves[cSaveSelect].SetSelect(false); }

        cSaveSelect = index;
        handle_saves[cSaveSelect].SetSelect(true);

        handle_save.SetActive(cSaveArgs.save);
        handle_load.SetActive(cSaveArgs.load);
        handle_delete.SetActive(cSaveArgs.delete);
    }

    /// <summary>
    /// Drops any selection so the following Save writes a new file, then plays the animation that
    /// switches to name entry.
    /// </summary>
    public void ClickNew()
    {
        if (cSaveSelect != -1)
        {
            handle_saves[cSaveSelect].SetSelect(false);
            cSaveSelect = -1;
        }

        ani_saves.SetTrigger("saveNameSwitch");
    }

    /// <summary>
    /// Confirms name entry; Save sees cSaveSelect at -1 and takes the file name from itxt_saveName.
    /// </summary>
    public void New()
    {
        Save();
    }

    /// <summary>
    /// Opens a yes/no dialog with the save text for the current locale and Save as its callback.
    /// </summary>
    public void ClickSave()
    {
        Instantiate(prefab_dlg_user_yesNo, transform).GetComponent<Dlg_User_YesNo>().Set(
            str_save[main.MenuMgr.globalSaveData.localeId], Save);
    }

    /// <summary>
    /// Captures a screenshot and shrinks it to a thumbnail, stamps the room and music, writes
    /// saveData to the selected file or a new one, then rebuilds the slot list.
    /// </summary>
    public void Save()
    {
        // Both groups are invisible while the camera renders into the capture and are shown again
        // right after.
        canvasGroup_save.alpha = 0;
        canvasGroup_menu.alpha = 0;

        RenderTexture temporary = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
        main.mainCamera.targetTexture = temporary;
        main.mainCamera.Render();
        // ReadPixels copies from the active render texture, so the capture must be made active
        // first; the active target and the camera target are reset before the temporary is
        // released.
        RenderTexture.active = temporary;
        Texture2D tex = new Texture2D(Screen.width, Screen.height);
        tex.ReadPixels(new Rect(0, 0, temporary.width, temporary.height), 0, 0);
        tex.Apply();
        RenderTexture.active = null;
        main.mainCamera.targetTexture = null;
        RenderTexture.ReleaseTemporary(temporary);

        canvasGroup_save.alpha = 1;
        canvasGroup_menu.alpha = 1;

        Texture2D tex_thumbnail = new Texture2D(320, 180);
        // Bilinear sampling at normalized coordinates scales any screen size to 320x180; e.g.
        // thumbnail pixel (160, 90) samples (0.5, 0.5), the screen centre.
        for (int i = 0; i < 320; i++)
        {
            for (int j = 0; j < 180; j++)
            {
                tex_thumbnail.SetPixel(i, j, tex.GetPixelBilinear(i / 320f, j / 180f));
            }
        }
        tex_thumbnail.Apply();

        saveData.pngBin = tex_thumbnail.EncodeToPNG();
        saveData.roomId = main.RoomMgr.roomId;
        saveData.bgmId = main.RoomMgr.bgmId;

        FileStream fileStream;

        // With no selection, a file named after the input text is created, replacing any file of
        // that name; otherwise the selected file is emptied and rewritten.
        if (cSaveSelect == -1)
        {
            fileStream = new FileStream(Application.persistentDataPath + "/dimensions/" + itxt_saveName.text + ".ais", FileMode.Create);
        }
        else
        {
            fileStream = new FileStream(str_saveNames[cSaveSelect], FileMode.Truncate);
        }

        // Writing uses no binder; only reading restricts the types.
        BinaryFormatter formatter = new BinaryFormatter();

        using (fileStream)
        {
            formatter.Serialize(fileStream, saveData);
            fileStream.Flush();
        }

        // The refresh shows the new thumbnail and time and clears the selection.
        SaveUpdate();
    }

    /// <summary>
    /// Same pattern as ClickSave, with Load as the callback.
    /// </summary>
    public void ClickLoad()
    {
        Instantiate(prefab_dlg_user_yesNo, transform).GetComponent<Dlg_User_YesNo>().Set(
            str_load[main.MenuMgr.globalSaveData.localeId], Load);
    }

    /// <summary>
    /// Parameterless form used as the dialog callback; it loads the selected slot with the instance
    /// check.
    /// </summary>
    public void Load()
    {
        Load(-1);
    }

    /// <summary>
    /// A forceReadIndex other than -1 selects that slot and skips the instance name and version
    /// check; -1 uses the current selection and checks.
    /// </summary>
    public void Load(int forceReadIndex = -1)
    {
        SaveData data;
        try
        {
            if (forceReadIndex != -1)
            {
                cSaveSelect = forceReadIndex;
            }

            using FileStream fileStream = new FileStream(str_saveNames[cSaveSelect], FileMode.Open);

            BinaryFormatter formatter = new BinaryFormatter() { Binder = new SaveDataBinder() };
            data = (SaveData)formatter.Deserialize(fileStream);

            fileStream.Dispose();
            fileStream.Close();

            if (forceReadIndex == -1)
            {
                // A save from another instance name or instance version is refused with an error
                // dialog that shows the file's values, and nothing is changed.
                if (data.saveInstance != main.instanceName
                    || data.instanceVersion != instanceVersion)
                {
                    // Locale strings hold line breaks as a backslash followed by n; these are
                    // turned into real newlines here.
                    string str = str_saveInstanceError[main.MenuMgr.globalSaveData.localeId].Replace("\\n", "\n");
                    Instantiate(prefab_dlg_user_yesNo, transform).GetComponent<Dlg_User_YesNo>().Set(
                        string.Format(str, data.saveInstance, data.instanceVersion), null, false);
                    return;
                }
            }

            // This point is reached only after the file has been read and accepted, so a refused
            // save leaves the menus as they were.
            main.MenuMgr.UnloadAll();

            // Fields are copied onto the existing saveData, so saveVersion, saveInstance and
            // instanceVersion keep this instance's values and a later Save writes those; the
            // thumbnail is dropped.
            saveData.pngBin = null;
            saveData.roomId = data.roomId;
            saveData.bgmId = data.bgmId;
            saveData.time = data.time;
            // Flags are resized to flagCount: e.g. a file with 8 flags and flagCount 10 leaves
            // flags 8 and 9 at 0, while a file with 12 flags loses flags 10 and 11.
            saveData.flags = new byte[flagCount];
            for (int i = 0; i < data.flags.Length; i++)
            {
                if (i > saveData.flags.Length - 1) { break; }

                saveData.flags[i] = data.flags[i];
            }

            // The lists are taken over by reference from the record just read.
            saveData.items = data.items;
            saveData.documents = data.documents;
            saveData.images = data.images;
            saveData.parties = data.parties;
            saveData.missions = data.missions;
        }
        catch
        {
            // Any failure, such as a missing file, a type refused by the binder or a bad index, is
            // logged and ends the load before the widget rebuild and room change.
            Debug.LogError("AIQSGEng_SaveMgr 读取存档，失败！如果你更新了版本，请删除对应存档。");
            return;
        }

        // Each rebuild loop adds a widget and then addresses it as index i, which matches only if
        // that widget list was empty when the loop began.
        for (int i = 0; i < saveData.items.Count; i++)
        {
            main.MenuMgr.handle_items.Add(Instantiate(main.MenuMgr.prefab_item, main.MenuMgr.items).GetComponent<Item>());
            main.MenuMgr.handle_items[i].Set(main.MenuMgr, i, saveData.items[i]);
        }
        for (int i = 0; i < saveData.documents.Count; i++)
        {
            main.MenuMgr.handle_documents.Add(Instantiate(main.MenuMgr.prefab_document, main.MenuMgr.documents).GetComponent<Item>());
            main.MenuMgr.handle_documents[i].Set(main.MenuMgr, i, saveData.documents[i]);
        }
        for (int i = 0; i < saveData.images.Count; i++)
        {
            main.MenuMgr.handle_images.Add(Instantiate(main.MenuMgr.prefab_image, main.MenuMgr.images).GetComponent<Item>());
            main.MenuMgr.handle_images[i].Set(main.MenuMgr, i, saveData.images[i]);
        }
        for (int i = 0; i < saveData.parties.Count; i++)
        {
            // A party entry is an instance of that party's own prefab, with no index to set.
            main.MenuMgr.handle_parties.Add(Instantiate(main.MenuMgr.partyInfos[saveData.parties[i]], main.MenuMgr.parties));
        }
        for (int i = 0; i < saveData.missions.Count; i++)
        {
            main.MenuMgr.handle_missions.Add(Instantiate(main.MenuMgr.prefab_mission, main.MenuMgr.missions).GetComponent<Item>());
            main.MenuMgr.handle_missions[i].Set(main.MenuMgr, i, saveData.missions[i]);
        }

        // The room changes with Method.None, then the saved music id is applied.
        main.RoomMgr.RoomChange(new AIQSGEng_Event.Args_RoomChange() { id = saveData.roomId, method = AIQSGEng_Event.Method.None });
        main.RoomMgr.Bgm(new AIQSGEng_Event.Args_Id() { id = saveData.bgmId });

        // Shows the loaded play time at once and switches the slot screen with the same trigger
        // that SaveSlotsShow uses.
        txt_time.text = GetTimeStr();

        ani_saves.SetTrigger("switch");
    }

    public void ClickDelete()
    {
        Instantiate(prefab_dlg_user_yesNo, transform).GetComponent<Dlg_User_YesNo>().Set(
            str_delete[main.MenuMgr.globalSaveData.localeId], Delete);
    }

    /// <summary>
    /// Removes the selected file and rebuilds the slot list, which also clears the selection.
    /// </summary>
    public void Delete()
    {
        File.Delete(str_saveNames[cSaveSelect]);
        SaveUpdate();
    }

    /// <summary>
    /// Hours are total hours, so they can exceed 24; e.g. 1 day 2 h 3 min 4 s has TotalHours 26.05,
    /// floored to 26, giving '26:03:04'.
    /// </summary>
    public string GetTimeStr()
    {
        return Mathf.FloorToInt((float)saveData.time.TotalHours).ToString("00") + ":" +
            saveData.time.Minutes.ToString("00") + ":" +
            saveData.time.Seconds.ToString("00");
    }

    /// <summary>
    /// Overwrites one flag byte; an id outside flags throws IndexOutOfRangeException.
    /// RoomMgr.TriggerUpdate runs after every flag change.
    /// </summary>
    public void FlagSet(object args)
    {
        AIQSGEng_Event.Args_IdAndValue param = (AIQSGEng_Event.Args_IdAndValue)args;

        saveData.flags[param.id] = param.value;
        main.RoomMgr.TriggerUpdate();
    }

    /// <summary>
    /// Adds to a flag byte; in the default unchecked context the sum wraps, e.g. 250 plus 10 gives
    /// 4.
    /// </summary>
    public void FlagChange(object args)
    {
        AIQSGEng_Event.Args_IdAndValue param = (AIQSGEng_Event.Args_IdAndValue)args;

        saveData.flags[param.id] += param.value;
        main.RoomMgr.TriggerUpdate();
    }

    /// <summary>
    /// Appends the id and adds a widget whose index is the new last position. It then shows the
    /// get-item dialog with the item's icon and its name in the current locale, and plays
    /// res_itemGet.
    /// </summary>
    public void ItemAdd(object args)
    {
        AIQSGEng_Event.Args_Id param = (AIQSGEng_Event.Args_Id)args;

        saveData.items.Add(param.id);

        main.MenuMgr.handle_items.Add(Instantiate(main.MenuMgr.prefab_item, main.MenuMgr.items).GetComponent<Item>());
        main.MenuMgr.handle_items[main.MenuMgr.handle_items.Count - 1].Set(main.MenuMgr, saveData.items.Count - 1, saveData.items[saveData.items.Count - 1]);

        Instantiate(main.MenuMgr.prefab_dlg_user_getItem, main.MenuMgr.transform).GetComponent<Dlg_User_GetItem>().Set(
            main.MenuMgr.itemInfos[saveData.items[saveData.items.Count - 1]].res, 
            main.MenuMgr.itemInfos[saveData.items[saveData.items.Count - 1]].name[main.MenuMgr.globalSaveData.localeId]);
        Instantiate(main.prefab_se, main.snds).GetComponent<Se>().Set(main, false, res_itemGet);
    }

    /// <summary>
    /// Removes only the first entry equal to the id; every later widget is then re-Set with its
    /// index lowered by one. E.g. items [5,7,5,9] with 5 deleted leave [7,5,9], and those widgets
    /// are reset to indexes 0, 1 and 2.
    /// </summary>
    public void ItemDelete(object args)
    {
        AIQSGEng_Event.Args_Id param = (AIQSGEng_Event.Args_Id)args;
        
        bool is_deleted = false;
        for (int i = 0; i < saveData.items.Count; i++)
        {
            if (is_deleted)
            {
                main.MenuMgr.handle_items[i].Set(main.MenuMgr, i, saveData.items[i]);
            }
            else
            {
                if (saveData.items[i] == param.id)
                {
                    main.MenuMgr.ItemClick(-1);

                    saveData.items.RemoveAt(i);

                    Destroy(main.MenuMgr.handle_items[i].gameObject);
                    main.MenuMgr.handle_items.RemoveAt(i);
                    // Steps back so the entry that moved into position i is visited, now in
                    // re-indexing mode.
                    i--;
                    is_deleted = true;
                }
            }
        }
    }

    /// <summary>
    /// Works like ItemAdd, but the dialog shows the shared document image and at most the first 10
    /// characters of the document text; e.g. a 25-character text shows only its first 10.
    /// </summary>
    public void DocumentAdd(object args)
    {
        AIQSGEng_Event.Args_Id param = (AIQSGEng_Event.Args_Id)args;

        saveData.documents.Add(param.id);

        main.MenuMgr.handle_documents.Add(Instantiate(main.MenuMgr.prefab_document, main.MenuMgr.documents).GetComponent<Item>());
        main.MenuMgr.handle_documents[main.MenuMgr.handle_documents.Count - 1].Set(main.MenuMgr, saveData.documents.Count - 1, saveData.documents[saveData.documents.Count - 1]);

        Instantiate(main.MenuMgr.prefab_dlg_user_getItem, main.MenuMgr.transform).GetComponent<Dlg_User_GetItem>().Set(main.MenuMgr.res_documentImage,
            main.MenuMgr.str_documentInfos[saveData.documents[saveData.documents.Count - 1]].Length > 10 ?
                main.MenuMgr.str_documentInfos[saveData.documents[saveData.documents.Count - 1]].Substring(0, 10) :
                main.MenuMgr.str_documentInfos[saveData.documents[saveData.documents.Count - 1]]);
        Instantiate(main.prefab_se, main.snds).GetComponent<Se>().Set(main, false, res_itemGet);
    }

    /// <summary>
    /// Same first-match removal and re-indexing as ItemDelete; it also clears the shown info image
    /// and text.
    /// </summary>
    public void DocumentDelete(object args)
    {
        AIQSGEng_Event.Args_Id param = (AIQSGEng_Event.Args_Id)args;
        
        bool is_deleted = false;
        for (int i = 0; i < saveData.documents.Count; i++)
        {
            if (is_deleted)
            {
                main.MenuMgr.handle_documents[i].Set(main.MenuMgr, i, saveData.documents[i]);
            }
            else
            {
                if (saveData.documents[i] == param.id)
                {
                    saveData.documents.RemoveAt(i);

                    Destroy(main.MenuMgr.handle_documents[i].gameObject);
                    main.MenuMgr.handle_documents.RemoveAt(i);
                    main.MenuMgr.img_imageInfo.sprite = null;
                    main.MenuMgr.img_imageInfo.color = new Color(1, 1, 1, 0);
                    main.MenuMgr.txt_documentInfo.text = string.Empty;
                    i--;
                    is_deleted = true;
                }
            }
        }
    }

    /// <summary>
    /// Works like ItemAdd, with the image itself as the dialog picture and no caption.
    /// </summary>
    public void ImageAdd(object args)
    {
        AIQSGEng_Event.Args_Id param = (AIQSGEng_Event.Args_Id)args;

        saveData.images.Add(param.id);

        main.MenuMgr.handle_images.Add(Instantiate(main.MenuMgr.prefab_image, main.MenuMgr.images).GetComponent<Item>());
        main.MenuMgr.handle_images[main.MenuMgr.handle_images.Count - 1].Set(main.MenuMgr, saveData.images.Count - 1, saveData.images[saveData.images.Count - 1]);

        Instantiate(main.MenuMgr.prefab_dlg_user_getItem, main.MenuMgr.transform).GetComponent<Dlg_User_GetItem>().Set(
            main.MenuMgr.res_imageInfos[saveData.images[saveData.images.Count - 1]], string.Empty);
        Instantiate(main.prefab_se, main.snds).GetComponent<Se>().Set(main, false, res_itemGet);
    }

    /// <summary>
    /// Same as DocumentDelete, for the image list, clearing the same info image and document text.
    /// </summary>
    public void ImageDelete(object args)
    {
        AIQSGEng_Event.Args_Id param = (AIQSGEng_Event.Args_Id)args;

        bool is_deleted = false;
        for (int i = 0; i < saveData.images.Count; i++)
        {
            if (is_deleted)
            {
                main.MenuMgr.handle_images[i].Set(main.MenuMgr, i, saveData.images[i]);
            }
            else
            {
                if (saveData.images[i] == param.id)
                {
                    saveData.images.RemoveAt(i);

                    Destroy(main.MenuMgr.handle_images[i].gameObject);
                    main.MenuMgr.handle_images.RemoveAt(i);
                    main.MenuMgr.img_imageInfo.sprite = null;
                    main.MenuMgr.img_imageInfo.color = new Color(1, 1, 1, 0);
                    main.MenuMgr.txt_documentInfo.text = string.Empty;
                    i--;
                    is_deleted = true;
                }
            }
        }
    }

    /// <summary>
    /// The party object is instantiated from partyInfos by id, so the id must be a valid index
    /// there.
    /// </summary>
    public void PartyAdd(object args)
    {
        AIQSGEng_Event.Args_Id param = (AIQSGEng_Event.Args_Id)args;

        saveData.parties.Add(param.id);

        main.MenuMgr.handle_parties.Add(Instantiate(main.MenuMgr.partyInfos[saveData.parties[saveData.parties.Count - 1]], main.MenuMgr.parties));
    }

    /// <summary>
    /// Removes the first matching party and its object; later parties carry no index, so none are
    /// re-Set.
    /// </summary>
    public void PartyDelete(object args)
    {
        AIQSGEng_Event.Args_Id param = (AIQSGEng_Event.Args_Id)args;

        for (int i = 0; i < saveData.parties.Count; i++)
        {
            if (saveData.parties[i] == param.id)
            {
                saveData.parties.RemoveAt(i);

                Destroy(main.MenuMgr.handle_parties[i]);
                main.MenuMgr.handle_parties.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Adds a mission widget and shows the mission dialog with the title cut to 10 characters and
    /// false; MissionEnd passes true instead.
    /// </summary>
    public void MissionStart(object args)
    {
        AIQSGEng_Event.Args_Id param = (AIQSGEng_Event.Args_Id)args;

        saveData.missions.Add(param.id);

        main.MenuMgr.handle_missions.Add(Instantiate(main.MenuMgr.prefab_mission, main.MenuMgr.missions).GetComponent<Item>());
        main.MenuMgr.handle_missions[main.MenuMgr.handle_missions.Count - 1].Set(main.MenuMgr, saveData.missions.Count - 1, saveData.missions[saveData.missions.Count - 1]);

        Instantiate(main.MenuMgr.prefab_dlg_user_mission, main.MenuMgr.transform).GetComponent<Dlg_User_Mission>().Set(
            main.MenuMgr.str_missionInfos[saveData.missions[saveData.missions.Count - 1]].Length > 10 ?
            main.MenuMgr.str_missionInfos[saveData.missions[saveData.missions.Count - 1]].Substring(0, 10) :
            main.MenuMgr.str_missionInfos[saveData.missions[saveData.missions.Count - 1]], false);
    }

    /// <summary>
    /// The dialog is built before RemoveAt because it reads the mission id at position i.
    /// </summary>
    public void MissionEnd(object args)
    {
        AIQSGEng_Event.Args_Id param = (AIQSGEng_Event.Args_Id)args;
        
        for (int i = 0; i < saveData.missions.Count; i++)
        {
            if (saveData.missions[i] == param.id)
            {
                Instantiate(main.MenuMgr.prefab_dlg_user_mission, main.MenuMgr.transform).GetComponent<Dlg_User_Mission>().Set(
                    main.MenuMgr.str_missionInfos[saveData.missions[i]].Length > 10 ?
                    main.MenuMgr.str_missionInfos[saveData.missions[i]].Substring(0, 10) :
                    main.MenuMgr.str_missionInfos[saveData.missions[i]]
                    , true);

                saveData.missions.RemoveAt(i);

                Destroy(main.MenuMgr.handle_missions[i].gameObject);
                main.MenuMgr.handle_missions.RemoveAt(i);
                // Widgets after the removed one are re-Set with their new indexes; only the first
                // matching mission is ended.
                for (int j = i; j < saveData.missions.Count; j++)
                {
                    main.MenuMgr.handle_missions[j].Set(main.MenuMgr, j, saveData.missions[j]);
                }

                main.MenuMgr.txt_missionInfo.text = string.Empty;

                break;
            }
        }
    }
    #region 常驻
    /// <summary>
    /// Keeps the permissions for later clicks, and the New button appears only when saving is
    /// allowed; args must be an Args_Save or the cast throws.
    /// </summary>
    public void SaveSlotsShow(object args)
    {
        cSaveArgs = (AIQSGEng_Event.Args_Save)args;

        handle_new.SetActive(cSaveArgs.save);

        SaveUpdate();

        ani_saves.SetTrigger("switch");
    }

    /// <summary>
    /// Zeroes every flag, then calls RoomMgr.TriggerUpdate as the other flag handlers do.
    /// </summary>
    public void FlagResetAll(object args)
    {
        for (int i = 0; i < saveData.flags.Length; i++)
        {
            saveData.flags[i] = 0;
        }

        main.RoomMgr.TriggerUpdate();
    }
    #endregion

    /// <summary>
    /// Sets up the slot list, the empty selection and the timer before any other method uses them.
    /// </summary>
    void Awake()
    {
        cSaveSelect = -1;
        handle_saves = new System.Collections.Generic.List<Save>();
        countTime = 0;

        is_countTime = false;
    }

    /// <summary>
    /// Creates a fresh record for this instance name and version, with flagCount zeroed flags and a
    /// play time of 0, shown as 00:00:00.
    /// </summary>
    void Start()
    {
        saveData = new SaveData(main.instanceName, instanceVersion, flagCount);
        saveData.instanceVersion = instanceVersion;

        txt_time.text = GetTimeStr();
    }

    /// <summary>
    /// Time is added in batches of at least one second; e.g. a countTime of 1.0234 adds 1023 ms,
    /// then the counter restarts at 0.
    /// </summary>
    void Update()
    {
        if (is_countTime)
        {
            countTime += Time.deltaTime;

            if (countTime >= 1)
            {
                saveData.time = saveData.time.Add(new TimeSpan(0, 0, 0, 0, Mathf.FloorToInt(countTime * 1000)));
                countTime = 0;

                txt_time.text = GetTimeStr();
            }
        }
    }

    // A save file is read back only as the types a SaveData holds.
    class SaveDataBinder : SerializationBinder
    {
        /// <summary>
        /// Type.GetType returns null for names it cannot resolve, and null matches none of the
        /// three allowed types, so those names throw too.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type != typeof(SaveData) && type != typeof(TimeSpan) && type != typeof(System.Collections.Generic.List<int>))
            {
                throw new SerializationException(typeName);
            }
            return type;
        }
    }

    /// <summary>
    /// BinaryFormatter stores these fields by name and type, so they form the file layout;
    /// saveVersion records AIQSGEng.SaveVersion at creation, and SaveUpdate compares it.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public int saveVersion;
        public string saveInstance;
        public int instanceVersion;

        public byte[] pngBin;
        public int roomId;
        public int bgmId;
        public TimeSpan time;
        public byte[] flags;
        public System.Collections.Generic.List<int> items;
        public System.Collections.Generic.List<int> documents;
        public System.Collections.Generic.List<int> images;
        public System.Collections.Generic.List<int> parties;
        public System.Collections.Generic.List<int> missions;

        public SaveData(string saveInstance, int instanceVersion, int flagCount)
        {
            saveVersion = AIQSGEng.SaveVersion;

            this.saveInstance = saveInstance;
            this.instanceVersion = instanceVersion;

            // Room and music start at -1 until Save stamps them from RoomMgr.
            roomId = -1;
            bgmId = -1;
            time = new TimeSpan();

            flags = new byte[flagCount];

            items = new System.Collections.Generic.List<int>();
            documents = new System.Collections.Generic.List<int>();
            images = new System.Collections.Generic.List<int>();
            parties = new System.Collections.Generic.List<int>();
            missions = new System.Collections.Generic.List<int>();
        }
    }
}
