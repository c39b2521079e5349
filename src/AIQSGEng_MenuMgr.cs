/*
 * Runs the in-game menu: it loads and saves the global settings file, fills the item, document and
 * mission panels from the current save data, switches the text language, and drives the gallery
 * and the debug log panel. Start reads or creates global.ais and then calls LocaleSet, which loads
 * the text tables and rebuilds the panel entries. Clicks on documents, images and gallery tabs
 * only store a value and fire an animator trigger. The Ani_End callbacks hooked up in Start apply
 * that value when the animation finishes. The is_change flag holds setting edits until SaveCheck
 * writes them, while flag edits are written at once.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0168

public class AIQSGEng_MenuMgr : MonoBehaviour
{
	/// <summary>
	/// Persisted as JSON by GlobalSave and read back in Start. The constructor gives the defaults:
	/// locale 0, full volumes, and globalFlags zeroed at the requested length.
	/// </summary>
	[System.Serializable]
	public class GlobalSaveData
	{
		public int globalSaveVersion;
		public string globalSaveInstance;

		public byte localeId;
		public float bgmVol;
		public float seVol;
		public float vocalVol;
		public byte[] globalFlags;

		public GlobalSaveData(string instanceName, int globalFlagCount)
		{
			globalSaveVersion = AIQSGEng.GlobalSaveVersion;
			globalSaveInstance = instanceName;

			localeId = 0;
			bgmVol = 1.0f;
			seVol = 1.0f;
			vocalVol = 1.0f;
			globalFlags = new byte[globalFlagCount];
		}
	}

	[System.Serializable]
	public class ItemInfo
	{
		[Tooltip("道具在菜单中显示的名称。（支持多语言）")]
		public string[] name;
		[Tooltip("道具的详细信息。（支持多语言）")]
		public string[] info;
		[Tooltip("道具的图标。（在详细信息中会以800x800显示）")]
		public Sprite res;
		[Tooltip("如果需要用户在详细信息时启动一个谜题，在这里装入。这会取代默认的详细信息界面。")]
		public GameObject prefab_quiz;
	}

	/// <summary>
	/// A bgm of -1 means the video leaves the music unchanged, because Gallery_BgmClick returns
	/// early on -1.
	/// </summary>
	[System.Serializable]
	public class Gallery_VideoInfo
	{
		public Sprite res_img;
		public string[] str_name;
		public int bgm = -1;
		public GameObject prefab_video;
	}

	public AIQSGEng main;

	// Refs
	public Animator ani_tools;
	public Animator ani_menu;
	public Animator ani_documentsAndImages;
	public Animator ani_missions;
	public Animator ani_gallery;

	public Transform items;
	public Transform documents;
	public Transform images;
	public Transform parties;
	public Transform missions;
	public Transform gallery_bgms;
	public Transform gallery_images;
	public Transform gallery_videos;

	public Dropdown dropdown_localeId;
	public Slider slider_bgmVol;
	public Slider slider_seVol;
	public Slider slider_vocalVol;

	public Image img_cItem;
	public Image img_cItemInfo;
	public Image img_imageInfo;
	public Image img_gallery_bgmImage;
	public Image img_gallery_image;

	public Text txt_cItemName;
	public Text txt_cItemInfo;
	public Text txt_documentInfo;
	public Text txt_missionInfo;

	public Text txt_debug;
	public ContentSizeFitter o_update;

	public GameObject handle_itemInfo;
	public GameObject handle_gallery_bgmImage;
	public GameObject handle_gallery_image;
	public GameObject handle_debug;
	public GameObject handle_settings;

	public AIQSGEng_Trigger trigger_gallery;
	public ScrollRect scrollRect_debug;
	public CanvasScaler canvasScaler;
	public CanvasGroup canvasGroup_tools;
	public Text[] txt;
	
	// Prefabs
	public GameObject prefab_item;
	public GameObject prefab_document;
	public GameObject prefab_image;
	public GameObject prefab_mission;
	public GameObject prefab_dlg_user_getItem;
	public GameObject prefab_dlg_user_mission;
	public GameObject prefab_dlg_user_yesNo;
	public GameObject prefab_gallery_bgm;
	public GameObject prefab_gallery_image;
	public GameObject prefab_gallery_video;

	// Resources
	public Sprite res_itemEmpty;
	public Sprite res_documentImage;
	public AudioClip res_menuSwitch;
	public AudioClip res_click;
	[Tooltip("回到标题对话框内容。")]
	public string[] str_roomInits;
	[Tooltip("删除全局存档对话框内容。")]
	public string[] str_globalDelete;
	[Tooltip("启动的GlobalFlag数量。")]
	public int globalFlagCount;
	[HideInInspector]
	public GlobalSaveData globalSaveData;
	[Tooltip("对应语言id所用的字库（包括设置，菜单，鉴赏）")]
	public TextAsset[] res_locale;
	[Tooltip("对应语言id所用的文档字库")]
	public TextAsset[] res_document;
	[Tooltip("对应语言id所用的任务字库")]
	public TextAsset[] res_mission;
	[Tooltip("记录所有道具的信息。")]
	public ItemInfo[] itemInfos;
	[HideInInspector]
	public string[] str_documentInfos;
	[HideInInspector]
	public string[] str_missionInfos;
	[Tooltip("图片内容。")]
	public Sprite[] res_imageInfos;
	[Tooltip("队伍内容。")]
	public GameObject[] partyInfos;
	[Tooltip("鉴赏所用图片。")]
	public Sprite[] res_gallery_images;
	public Gallery_VideoInfo[] gallery_videoInfo;

	// States
	[HideInInspector]
	public List<Item> handle_items;
	[HideInInspector]
	public List<Item> handle_documents;
	[HideInInspector]
	public List<Item> handle_images;
	[HideInInspector]
	public List<Item> handle_missions;
	[HideInInspector]
	public List<GameObject> handle_parties;
	[HideInInspector]
	public AudioClip buffer_prevBgm;

	// Internal Values
	private bool is_change;
	/// <summary>
	/// Index into handle_items and saveData.items of the selected slot, or -1 when nothing is
	/// selected.
	/// </summary>
	private int cItemSelect;
	private Sprite buffer_image;
	private string buffer_document;
	/// <summary>
	/// Target value for the gallery animator's "window" float (0 = bgm, 0.5 = images, 1 = videos),
	/// applied only when the switch animation ends.
	/// </summary>
	private float gallery_window;
	/// <summary>
	/// Counts entries shown in the debug panel; it stops at 21 once the overflow notice has been
	/// added.
	/// </summary>
	private int debugCount;

	private const string Debug_Exception = "<color=#ff0000>{0}</color>\n";
	private const string Debug_Warning = "<color=#ffff00>{0}</color>\n";
	private const string Debug_Log = "{0}\n";

	/// <summary>
	/// Every localized array (item name and info, str_roomInits, str_globalDelete, the three
	/// TextAsset tables) is indexed by localeId, so each needs an entry for every locale offered in
	/// the dropdown.
	/// </summary>
	public void LocaleSet(int id)
	{
		globalSaveData.localeId = (byte)id;
		is_change = true;

		// 更新所有菜单文本
		var txts = res_locale[globalSaveData.localeId].text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
		for (var i = 0; i < txt.Length; i++)
		{
			txt[i].text = txts[i];
		}

		main.RoomMgr.TriggerUpdate();

		// 更新道具信息
		if (cItemSelect != -1)
		{
			txt_cItemName.text = itemInfos[main.SaveMgr.saveData.items[cItemSelect]].name[globalSaveData.localeId];
		}
		for (var i = 0; i < handle_items.Count; i++)
		{
			handle_items[i].Set(this, i, main.SaveMgr.saveData.items[i]);
		}

		// 更新文档文本
		img_imageInfo.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		img_imageInfo.sprite = null;
		txt_documentInfo.text = string.Empty;
		str_documentInfos = res_document[globalSaveData.localeId].text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
		for (var i = 0; i < str_documentInfos.Length; i++)
		{
			// Turns the two-character sequence backslash-n into a real line break, so one table
			// line can hold a multi-line document.
			str_documentInfos[i] = str_documentInfos[i].Replace("\\n", "\n");
		}
		// Each entry is Set again so it can pick up the newly loaded strings.
		for (var i = 0; i < handle_documents.Count; i++)
		{
			handle_documents[i].Set(this, i, main.SaveMgr.saveData.documents[i]);
		}

		// 更新任务文本
		txt_missionInfo.text =string.Empty;
		str_missionInfos = res_mission[globalSaveData.localeId].text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
		for (var i = 0; i < str_missionInfos.Length; i++)
		{
			str_missionInfos[i] = str_missionInfos[i].Replace("\\n", "\n");
		}
		for (var i = 0; i < handle_missions.Count; i++)
		{
			handle_missions[i].Set(this, i, main.SaveMgr.saveData.missions[i]);
		}

		// 更新剧情文本
		for (var i = 0; i < gallery_videos.childCount; i++)
		{
			Destroy(gallery_videos.GetChild(i).gameObject);
		}
		for (var i = 0; i < gallery_videoInfo.Length; i++)
		{
			Instantiate(prefab_gallery_video, gallery_videos).GetComponent<GalleryElement>().Set(this, i);
		}
	}

	/// <summary>
	/// Only the bgm volume is pushed to the animator here. The se and vocal sliders are read from
	/// the sliders when GlobalSave runs.
	/// </summary>
	public void VolSet()
	{
		is_change = true;
		main.ani_bgm.SetFloat("vol", slider_bgmVol.value);
	}

	public void SaveCheck()
	{
		if (is_change)
		{
			is_change = false;
			GlobalSave();
		}
	}

	public void GlobalSave()
	{
		globalSaveData.bgmVol = slider_bgmVol.value;
		globalSaveData.seVol = slider_seVol.value;
		globalSaveData.vocalVol = slider_vocalVol.value;
		// Truncate is used for an existing file and Create for a new one, so a shorter JSON never
		// leaves old bytes behind.
		var file = new FileStream(Application.persistentDataPath + "/global.ais", File.Exists(Application.persistentDataPath + "/global.ais") ? FileMode.Truncate : FileMode.Create);
		var writer = new StreamWriter(file);
		writer.Write(JsonUtility.ToJson(globalSaveData));
		writer.Flush();
		file.Flush();
		file.Dispose();
		file.Close();
	}

	public void GlobalDeleteClick()
	{
		Instantiate(prefab_dlg_user_yesNo, transform).GetComponent<Dlg_User_YesNo>().Set(str_globalDelete[globalSaveData.localeId], GlobalDelete, true);
	}

	/// <summary>
	/// Resets the settings in memory and removes the file. A new file is written only on a later
	/// GlobalSave.
	/// </summary>
	public void GlobalDelete()
	{
		globalSaveData = new GlobalSaveData(main.instanceName, globalFlagCount);
		File.Delete(Application.persistentDataPath + "/global.ais");
	}

	public void ToolsChange(bool settings)
	{
		ani_tools.SetBool("settings", settings);
	}

	/// <summary>
	/// Hides the tools and stops them taking clicks, while leaving them active.
	/// </summary>
	public void ToolsEnabledSet(bool enabled)
	{
		canvasGroup_tools.alpha = enabled ? 1.0f : 0.0f;
		canvasGroup_tools.blocksRaycasts = enabled;
	}

	public void MenuSwitch()
	{
		Instantiate(main.prefab_se, main.snds).GetComponent<Se>().Set(main, false, res_menuSwitch);
	}

	/// <summary>
	/// True only when a slot is selected and that slot holds item id. For example, with slot 2
	/// selected and items[2] == 7, ItemHave(7) is true.
	/// </summary>
	public bool ItemHave(int id)
	{
		if (cItemSelect == -1)
		{
			return false;
		}
		else
		{
			return main.SaveMgr.saveData.items[cItemSelect] == id;
		}
	}

	/// <summary>
	/// Index -1 clears the selection. Clicking the slot that is already selected opens its detail
	/// view, or its quiz if it has one, and then clears the selection. Clicking any other slot
	/// moves the selection there. Every path ends with a trigger update and a click sound.
	/// </summary>
	public void ItemClick(int index)
	{
		if (index == -1)
		{
			if (cItemSelect != -1)
			{
				handle_items[cItemSelect].SetSelect(false);
				cItemSelect = -1;
				img_cItem.sprite = res_itemEmpty;
				txt_cItemName.text = string.Empty;
			}
		}
		else
		{
			if (handle_items[index].handle_select.activeSelf)
			{
				if (itemInfos[main.SaveMgr.saveData.items[cItemSelect]].prefab_quiz == null)
				{
					img_cItemInfo.sprite = itemInfos[main.SaveMgr.saveData.items[cItemSelect]].res;
					txt_cItemInfo.text = itemInfos[main.SaveMgr.saveData.items[cItemSelect]].info[globalSaveData.localeId];
					handle_itemInfo.SetActive(true);
				}
				else
				{
					// A quiz replaces the detail panel, and both the menu and the tools animate
					// away.
					main.QuizMgr.QuizLoad(new AIQSGEng_Event.ArgsEx_GameObject{ gameObject = itemInfos[main.SaveMgr.saveData.items[cItemSelect]].prefab_quiz });
					ani_menu.SetTrigger("switch");
					ani_tools.SetTrigger("switch");
				}

				handle_items[cItemSelect].SetSelect(false);
				cItemSelect = -1;
				img_cItem.sprite = res_itemEmpty;
				txt_cItemName.text = string.Empty;
			}
			else
			{
				if (cItemSelect != -1)
				{
					handle_items[cItemSelect].SetSelect(false);
				}
				cItemSelect = index;
				handle_items[cItemSelect].SetSelect(true);
				img_cItem.sprite = itemInfos[main.SaveMgr.saveData.items[cItemSelect]].res;
				txt_cItemName.text = itemInfos[main.SaveMgr.saveData.items[cItemSelect]].name[globalSaveData.localeId];
			}
		}

		main.RoomMgr.TriggerUpdate();
		Instantiate(main.prefab_se, main.snds).GetComponent<Se>().Set(main, false, res_click);
	}

	/// <summary>
	/// The text is only buffered here. DocumentAndImageChange shows it when the "change" animation
	/// ends, so the old content stays visible during the transition.
	/// </summary>
	public void DocumentClick(int index)
	{
		buffer_image = res_documentImage;
		buffer_document = str_documentInfos[main.SaveMgr.saveData.documents[index]];
		ani_documentsAndImages.SetTrigger("change");
		Instantiate(main.prefab_se, main.snds).GetComponent<Se>().Set(main, false, res_click);
	}

	/// <summary>
	/// An empty buffer_document clears the text, so an image is shown without a caption.
	/// </summary>
	public void ImageClick(int index)
	{
		buffer_image = res_imageInfos[main.SaveMgr.saveData.images[index]];
		buffer_document = string.Empty;
		ani_documentsAndImages.SetTrigger("change");
		Instantiate(main.prefab_se, main.snds).GetComponent<Se>().Set(main, false, res_click);
	}

	public void DocumentAndImageChange()
	{
		img_imageInfo.sprite = buffer_image;
		img_imageInfo.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		txt_documentInfo.text = buffer_document;
		// Toggling the ContentSizeFitter off and on makes it re-measure the new text.
		o_update.enabled = false;
		o_update.enabled = true;
	}

	public void MissionClick(int index)
	{
		txt_missionInfo.text = str_missionInfos[main.SaveMgr.saveData.missions[index]];
		Instantiate(main.prefab_se, main.snds).GetComponent<Se>().Set(main, false, res_click);
	}

	public void Gallery_BgmRelease()
	{
		main.BeginChangeBgm(buffer_prevBgm);
	}

	/// <summary>
	/// Like the other two window methods, this stores the target and fires the animation.
	/// Gallery_WindowSwitch applies it when the animation ends.
	/// </summary>
	public void Gallery_BgmsWindow()
	{
		gallery_window = 0.0f;
		ani_gallery.SetTrigger("windowSwitch");
	}

	public void Gallery_ImagesWindow()
	{
		gallery_window = 0.5f;
		ani_gallery.SetTrigger("windowSwitch");
	}

	public void Gallery_VideoWindow()
	{
		gallery_window = 1.0f;
		ani_gallery.SetTrigger("windowSwitch");
	}

	public void Gallery_WindowSwitch()
	{
		ani_gallery.SetFloat("window", gallery_window);
	}

	public void Gallery_BgmClick(int id)
	{
		if(id == -1)
		{
			return;
		}
		main.BeginChangeBgm(main.RoomMgr.bgmInfo[id].res);
		img_gallery_bgmImage.sprite = main.RoomMgr.bgmInfo[id].res_img;
		handle_gallery_bgmImage.SetActive(true);
	}

	public void Gallery_ImageClick(int id)
	{
		img_gallery_image.sprite = res_gallery_images[id];
		handle_gallery_image.SetActive(true);
	}

	public void Gallery_VideoClick(int id)
	{
		Instantiate(gallery_videoInfo[id].prefab_video, transform);
		Gallery_BgmClick(gallery_videoInfo[id].bgm);
	}

	/// <summary>
	/// Clears the selection and all info panels, destroys every spawned entry and empties its list,
	/// then unloads the AVG content and any loaded quiz. The panels can be filled again from fresh
	/// save data after this.
	/// </summary>
	public void UnloadAll()
	{
		cItemSelect = -1;
		img_cItem.sprite = res_itemEmpty;
		txt_cItemName.text = string.Empty;
		img_imageInfo.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		img_imageInfo.sprite = null;
		txt_documentInfo.text = string.Empty;
		txt_missionInfo.text = string.Empty;

		for (var i = 0; i < handle_items.Count; i++)
		{
			Destroy(handle_items[i].gameObject);
		}
		handle_items.RemoveRange(0, handle_items.Count);

		for (var i = 0; i < handle_documents.Count; i++)
		{
			Destroy(handle_documents[i].gameObject);
		}
		handle_documents.RemoveRange(0, handle_documents.Count);

		for (var i = 0; i < handle_images.Count; i++)
		{
			Destroy(handle_images[i].gameObject);
		}
		handle_images.RemoveRange(0, handle_images.Count);

		for (var i = 0; i < handle_parties.Count; i++)
		{
			Destroy(handle_parties[i]);
		}
		handle_parties.RemoveRange(0, handle_parties.Count);

		for (var i = 0; i < handle_missions.Count; i++)
		{
			Destroy(handle_missions[i].gameObject);
		}
		handle_missions.RemoveRange(0, handle_missions.Count);

		main.AVGMgr.AVGUnload();

		// Destroy is deferred, so every child is still in place and each is queued by its index.
		for(var i = 0; i < main.QuizMgr.transform.childCount; i++)
		{
			Destroy(main.QuizMgr.transform.GetChild(i).gameObject);
		}
	}

	public void RoomInitClick()
	{
		Instantiate(prefab_dlg_user_yesNo, transform).GetComponent<Dlg_User_YesNo>().Set(str_roomInits[globalSaveData.localeId], RoomInit, true);
	}

	/// <summary>
	/// UnloadAll has to run before the save data is replaced, because it works on the entries built
	/// from the old data.
	/// </summary>
	public void RoomInit()
	{
		UnloadAll();
		main.SaveMgr.saveData = new AIQSGEng_SaveMgr.SaveData(main.instanceName, main.SaveMgr.instanceVersion, main.SaveMgr.flagCount);
		main.RoomMgr.RoomInit();
		ani_menu.SetTrigger("switch");
	}

	/// <summary>
	/// Hooked to Application.logMessageReceived in Start. The first 20 messages are appended. The
	/// call that brings the count to 20 also adds the overflow notice and moves the count to 21, so
	/// later messages are dropped until ClearDebug runs. Errors and exceptions also open the panel.
	/// </summary>
	public void OnDebug(string condition, string stackTrace, LogType type)
	{
		if (debugCount < 20)
		{
			debugCount++;
			switch (type)
			{
				case LogType.Log:
					txt_debug.text += string.Format(Debug_Log, condition);
					break;
				case LogType.Warning:
					txt_debug.text += string.Format(Debug_Warning, condition);
					break;
				case LogType.Error:
				case LogType.Exception:
					txt_debug.text += string.Format(Debug_Exception, condition);
					handle_debug.SetActive(true);
					break;
			}
			// Scrolls the panel to the bottom so the newest entry stays in view.
			scrollRect_debug.verticalNormalizedPosition = 0.0f;
		}
		if (debugCount == 20)
		{
			txt_debug.text += "信息数量过多，输入“clr”清空。";
			debugCount++;
		}
	}

	/// <summary>
	/// Resets only the counter. The text already shown stays in the panel.
	/// </summary>
	public void ClearDebug()
	{
		debugCount = 0;
	}

	public void GalleryShow(object args)
	{
		ani_gallery.SetTrigger("switch");
	}

	/// <summary>
	/// Flag edits skip the is_change path: they save at once and then re-run the room triggers.
	/// </summary>
	public void GlobalFlagSet(object args)
	{
		var arg = (AIQSGEng_Event.Args_IdAndValue)args;
		globalSaveData.globalFlags[arg.id] = arg.value;
		main.RoomMgr.TriggerUpdate();
		GlobalSave();
	}

	public void GlobalFlagChange(object args)
	{
		var arg = (AIQSGEng_Event.Args_IdAndValue)args;
		globalSaveData.globalFlags[arg.id] += arg.value;
		main.RoomMgr.TriggerUpdate();
		GlobalSave();
	}

	private void Awake()
	{
		is_change = false;
		cItemSelect = -1;
		handle_items = new List<Item>();
		handle_documents = new List<Item>();
		handle_images = new List<Item>();
		handle_parties = new List<GameObject>();
		handle_missions = new List<Item>();
		gallery_window = 0.0f;
		debugCount = 0;
	}

	/// <summary>
	/// The Ani_End hooks must be in place before any click, because the document and gallery
	/// changes take effect only through them.
	/// </summary>
	private void Start()
	{
		ani_documentsAndImages.GetBehaviour<Ani_End>().OnAniEnd = DocumentAndImageChange;
		ani_gallery.GetBehaviour<Ani_End>().OnAniEnd = Gallery_WindowSwitch;
		Application.logMessageReceived += OnDebug;

		if (File.Exists(Application.persistentDataPath + "/global.ais"))
		{
			try
			{
				using var file = new FileStream(Application.persistentDataPath + "/global.ais", FileMode.Open);
				var reader = new StreamReader(file);
				var readData = new GlobalSaveData(main.instanceName, globalFlagCount);
				// Overwriting an object built with defaults means fields missing from the JSON
				// keep their default values.
				JsonUtility.FromJsonOverwrite(reader.ReadToEnd(), readData);
				file.Dispose();
				file.Close();
				// A file from another instance is ignored, and defaults are used in its place.
				if (readData.globalSaveInstance != main.instanceName)
				{
					globalSaveData = new GlobalSaveData(main.instanceName, globalFlagCount);
					Debug.LogErrorFormat("AIQSGEng_MenuMgr 从外部读取全局存档，失败！实例名不匹配，该存档的实例名为{0}。请删除全局存档。正在使用默认配置。", 
						readData.globalSaveInstance);
				}
				// Values are copied into a freshly sized object, so a change in globalFlagCount
				// does not resize the stored array. A file with more flags than globalFlagCount
				// throws and falls to the catch defaults.
				else
				{
					globalSaveData = new GlobalSaveData(main.instanceName, globalFlagCount);
					globalSaveData.localeId = readData.localeId;
					globalSaveData.bgmVol = readData.bgmVol;
					globalSaveData.seVol = readData.seVol;
					globalSaveData.vocalVol = readData.vocalVol;
					for (var i = 0; i < readData.globalFlags.Length; i++)
					{
						globalSaveData.globalFlags[i] = readData.globalFlags[i];
					}
				}
			}
			catch
			{
				globalSaveData = new GlobalSaveData(main.instanceName, globalFlagCount);
				Debug.LogError("AIQSGEng_MenuMgr 从外部读取全局存档，失败！如果你更新了版本，请删除全局存档。正在使用默认配置。");
			}
			// The controls are set from the loaded or default data on every load path, including
			// after a failure.
			dropdown_localeId.value = globalSaveData.localeId;
			slider_bgmVol.value = globalSaveData.bgmVol;
			slider_seVol.value = globalSaveData.seVol;
			slider_vocalVol.value = globalSaveData.vocalVol;
			Debug.Log("AIQSGEng_MenuMgr 从外部读取全局存档，已完成。");
		}
		else
		{
			// On first launch a file is written at once and the settings panel is opened.
			globalSaveData = new GlobalSaveData(main.instanceName, globalFlagCount);
			GlobalSave();
			handle_settings.SetActive(true);
			Debug.Log("AIQSGEng_MenuMgr 新建全局存档，已完成。");
		}
		// Also sets is_change, so the next SaveCheck writes the file again.
		LocaleSet(globalSaveData.localeId);
		main.ani_bgm.SetFloat("vol", slider_bgmVol.value);

		// Gallery
		for (var i = 0; i < main.RoomMgr.bgmInfo.Length; i++)
		{
			Instantiate(prefab_gallery_bgm, gallery_bgms).GetComponent<GalleryElement>().Set(this, i);
		}
		for (var i = 0; i < res_gallery_images.Length; i++)
		{
			Instantiate(prefab_gallery_image, gallery_images).GetComponent<GalleryElement>().Set(this, i);
		}
		trigger_gallery.enabled = true;
    }
}
