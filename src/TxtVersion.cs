using UnityEngine;
using UnityEngine.UI;

public class TxtVersion : MonoBehaviour {
    public AIQSGEng_Room main;
    public Text txt;
    [Tooltip("显示版本数据的格式，0：实例名。1：实例版本。2：AIQSGEng版本。3：全局存档版本。4：存档版本。5：实例存档版本")]
    public string[] str_versionFormat;

    /// <summary>
    /// The format string is chosen by locale, and placeholders 2 to 4 are the engine, global save and
    /// save versions. A literal \n in the format becomes a line break.
    /// </summary>
    void Start() {
        txt.text = string.Format(
            str_versionFormat[main.main.main.MenuMgr.globalSaveData.localeId],
            /*0*/Application.productName,
            /*1*/Application.version,
            /*2*/AIQSGEng.EngVersion,
            /*3*/AIQSGEng.GlobalSaveVersion,
            /*4*/AIQSGEng.SaveVersion,
            /*5*/main.main.main.SaveMgr.instanceVersion
        ).Replace(@"\n", "\n");
    }
}
