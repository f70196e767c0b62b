/*
 * Bridges the Android native layer and the Unity scene. Outbound, it holds a Java object obtained
 * from a fixed class name and forwards init, touch-point, download and completion notices to it.
 * Inbound, native code sends a JSON string to Callback, which reads the method name and its arg
 * object; ExecuteMethod then relays it with SendMessage to the GameObject tagged ScriptManager,
 * converting argument values with the casting helpers. A single ViewController is kept in the
 * static Instance, and the Java object exists only after initInstance has run, which Start and
 * each Init call trigger.
 */
using MiniJSON;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Kinds of downloadable content; ResourceUtil maps each one to a server folder, a zip name prefix
/// and a local extraction folder.
/// </summary>
public enum DownloadContentsType
{
    Model,
    Contents,
    Emanual,
    Faq
};

/// <summary>
/// Viewから呼ばれるクラス。ネイティブ⇔UnityView
/// </summary>
public class ViewController : MonoBehaviour
{
    /// <summary>
    /// Makes initInstance run its body once per component, whether it is reached from Start or from
    /// an Init call made earlier.
    /// </summary>
    private bool isInit = false;
    /// <summary>
    /// Fully qualified name of the Java class whose static getInstance supplies the native
    /// controller.
    /// </summary>
    private const string CLASS_FQDN = "jp.selrozo.carapp.unityinterface.controller.ViewController";
    /// <summary>
    /// Optional JSON used by SampleData; when empty, a built-in sample is returned instead.
    /// </summary>
    public string json;

    /// <summary>
    /// Null until initInstance succeeds; every native call below goes through it.
    /// </summary>
    private AndroidJavaObject viewControllerInstance;

    /// <summary>
    /// The first ViewController to initialize; any later one destroys itself.
    /// </summary>
    private static ViewController instance;

    private bool isShowGUI;

    public static ViewController Instance
    {
        get
        {
            // Returns null until some ViewController has initialized.
            return instance;
        }
    }

    private void Start()
    {
        initInstance();
    }

    private void initInstance()
    {
        if( isInit ){
            return;
        }
        // Set before the duplicate check, so a duplicate does not repeat the check on a later
        // call.
        isInit = true;

        //2つ以上オブジェクトが存在した時に、Destroyを呼ぶ
        if ((instance != null) && (instance != this))
        {
            // DestroyImmediate on this removes only the component, not its GameObject; the
            // duplicate returns before getting a Java object.
            DestroyImmediate(this);
            return;
        }

        instance = this;

        AndroidJavaClass obj = new AndroidJavaClass(CLASS_FQDN);
        // Calls the static getInstance on the Java class to get the native controller.
        viewControllerInstance = obj.CallStatic<AndroidJavaObject>("getInstance");
    }

    /// <summary>
    /// 画面URLの初期化（CWに制御を戻す）
    /// ※ViewController.initは、2D＋LocalContentやWebviewの表示後など、複数回呼び出す可能性があるため
    /// </summary>
    public void Init2D()
    {
        initInstance();

        DebugView.Log( "ViewController - Init2D" );

        // Only the GameObject's name is passed, telling the native side which scene object this
        // controller is on.
        viewControllerInstance.Call("init2D", this.name );
    }

    /// <summary>
    /// 画面URLの初期化
    /// </summary>
    public void Init( int viewpointCount, int backgroundCount )
    {
        initInstance();

        // デバッグ表示
        System.Text.StringBuilder msg = new System.Text.StringBuilder();
        // gameObject is formatted even when missing, so the log shows whether one exists; name and
        // id are added only when it does.
        msg.AppendFormat( "[hasGameobject:{0}]", this.gameObject );
        if( this.gameObject )
        {
            msg.AppendFormat( "[name:{0}][id:{1}]", this.name, this.GetInstanceID() );
        }
        DebugView.Log( "ViewController - Init:" + msg.ToString() );

        // The viewpoint and background counts go to native along with the object name, unlike
        // Init2D, which passes the name alone.
        viewControllerInstance.Call( "init", this.name, viewpointCount, backgroundCount );
    }

    //WebView内UIAndroidから車種情報をセットする
    private void SendMessageToScriptManager(string methodName, System.Object arg = null)
    {
        // Looked up by tag on every call, so the receiver can change between calls; the first
        // tagged object found gets the message.
        var gameObject = GameObject.FindWithTag("ScriptManager");

        if (gameObject != null)
        {
            DebugView.Log("Send message :" + gameObject.name);
            // SendMessage invokes the named method on every script of that object; arg defaults to
            // null.
            gameObject.SendMessage( methodName, arg );
        }
        else
        {
            DebugView.Error("ScriptManager is not found");
        }
    }

    /// <summary>
    /// ネイティブからのコールバック。名前不変
    /// </summary>
    /// <param name="message"></param>
    private void Callback(string message)
    {
        //ログにメッセージ出力
        DebugView.Log("Callback - " + message);
        // Also shown in the WebView debug window before parsing, so malformed messages still
        // appear there.
        WebviewDebugWindow.AddLog(message);

        //parse
        var obj = Json.Deserialize(message) as Dictionary<string, object>;
        // A message that is not a JSON object yields null and is only logged, then skipped by the
        // check below.
        if( obj == null ){
            DebugView.Log( "json parse error" );
        }else{
            DebugView.Log( "json parse OK" );

            if( obj.ContainsKey( "method" ) ){
                DebugView.Log( "method - " + obj["method"].ToString() );
            }else{
                DebugView.Log( "method - notfound" );
            }
        }

        // Dispatch needs a parsed object with a non-empty method value; anything else is dropped
        // after logging.
        if ((obj != null) &&
            obj.ContainsKey("method") &&
            !string.IsNullOrEmpty(obj["method"].ToString())
            )
        {
            var method = obj["method"].ToString();
            // Reads the value under arg as a dictionary; e.g.
            // {"method":"ChangeViewpoint","arg":{"id":3}} dispatches ChangeViewpoint with args
            // holding id 3.
            var args = MiniJsonHelper.GetAsDictionary(obj, new string[] { "arg" });
            ExecuteMethod(method, args);
        }
    }

    /// <summary>
    /// カメラDrag可能な所属をクリック
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="names"></param>
    /// <param name="links"></param>
    public void ShowTouchPointList( float x, float y, string [] names, string [] links )
    {
        // names and links are parallel arrays; names.Length is sent as the count, so names must
        // not be null and links needs at least as many entries.
        viewControllerInstance.Call("ShowTouchPointList", x, y, names, links, names.Length);
    }

    /// <summary>
    /// コンテンツダウンロードボタン表示
    /// </summary>
    public void ShowContentsDownloadButton()
    {
        viewControllerInstance.Call("ShowContentsDownloadButton" );
    }

    /// <summary>
    /// コンテンツダウンロードの完了時のコールバック
    /// cf. methodDefine.md
    /// </summary>
    /// <param name="downloadType">ダウンロード種別</param>
    /// <param name="result">ダウンロード結果. "complete" or "failure" or "contents_nothing_update" or "cancel"</param>
    /// <param name="hasContents">コンテンツの有無</param>
    public void DownloadCompleteCallback( string downloadType, string result, bool hasContents )
    {
        Debug.Log( "CallNative - ViewController.DownloadCompleteCallback" );
        viewControllerInstance.Call( "DownloadCompleteCallback", downloadType, result, hasContents );
    }

    /// <summary>
    /// 車種切り替えの完了時のコールバック
    /// cf. methodDefine.md
    /// </summary>
    public void ShowCarCompleteCallback()
    {
        Debug.Log( "CallNative - ViewController.ShowCarCompleteCallback" );
        viewControllerInstance.Call( "ShowCarCompleteCallback" );
    }

    /// <summary>
    /// 画角切り替えの完了時のコールバック
    /// cf. methodDefine.md
    /// </summary>
    public void ChangeViewpointCompleteCallback()
    {
        Debug.Log( "CallNative - ViewController.ChangeViewpointCompleteCallback" );
        viewControllerInstance.Call( "ChangeViewpointCompleteCallback" );
    }

    /// <summary>
    /// 背景切り替えの完了時のコールバック
    /// cf. methodDefine.md
    /// </summary>
    public void ChangeBackgroundCompleteCallback()
    {
        Debug.Log( "CallNative - ViewController.ChangeBackgroundCompleteCallback" );
        viewControllerInstance.Call( "ChangeBackgroundCompleteCallback" );
    }

    private void ExecuteMethod(string methodName, Dictionary<string, object> args = null)
    {
        // Resolved once before the switch; every case that sends a message uses this object.
        var sendTarget = GameObject.FindWithTag("ScriptManager");

        switch (methodName)
        {
            case "ShowCar":
                //jsonをcarsetnigにParseさせてメッセージ送信
                CarSetting carSetting = CarSetting.Parse(args);
                sendTarget.SendMessage(methodName, carSetting);
                break;

            case "DownloadCarContents":
                // When no arg was sent, Car and Generation default to empty strings, so the
                // receiver always gets a dictionary with both keys.
                if( args == null ){
                    args = new Dictionary<string, object>();
                    args["Car"] = string.Empty;
                    args["Generation"] = string.Empty;
                }
                sendTarget.SendMessage(methodName, args);
                break;

            case "DownloadEmanual":
                // These download requests carry no argument; any arg in the message is ignored.
                sendTarget.SendMessage(methodName);
                break;

            case "DownloadFaq":
                sendTarget.SendMessage(methodName);
                break;

            case "DownloadNewsList":
                sendTarget.SendMessage(methodName);
                break;

            case "DownloadCatalog":
                var catalogInfo = new CatalogInfo();
                // catalogId and url are read as text; size is parsed to float, falling back to 0
                // when the value is null or not numeric.
                catalogInfo.catalogId = args["catalogId"].ToString();
                catalogInfo.url = args["url"].ToString();
                catalogInfo.sizeMB = GetFloat(args["size"], 0f);
                sendTarget.SendMessage(methodName, catalogInfo);
                break;

            case "SwitchingExteriorTouchPoint":
                // visible may arrive as a bool or as text; GetBool accepts either.
                sendTarget.SendMessage(methodName, GetBool(args["visible"]));
                break;

            case "SwitchingInteriorTouchPoint":
                sendTarget.SendMessage(methodName, GetBool(args["visible"]));
                break;

            case "SwitchingInExterior":
                sendTarget.SendMessage(methodName, args["viewpoint"].ToString());
                break;

            case "SetEnableUnityTouchEvent":
                sendTarget.SendMessage(methodName, GetBool(args["enabled"]));
                break;

            case "ChangeViewpoint":
                // id may arrive as any number or as text; GetInt falls back to 0 when it cannot be
                // read, e.g. the text "abc" gives viewpoint 0.
                sendTarget.SendMessage( methodName, GetInt( args["id"],0 ) );
                break;

            case "ChangeBackground":
                sendTarget.SendMessage( methodName, GetInt( args["id"],0 ) );
                break;

            case "GetAvailableCarList":
                // Answered here rather than relayed: the car list JSON goes straight back to
                // native.
                GetAvailableCarListCallback();
                break;

            case "ChangeCar":
                // Forwarded as the raw dictionary, without conversion.
                sendTarget.SendMessage(methodName, args);
                break;

            case "initComplete": //2Dレイアウト上に、車画面をレイアウト
                sendTarget.SendMessage(methodName);
                break;

            case "init2DComplete": //2Dレイアウト上に、車画面をレイアウト
                sendTarget.SendMessage(methodName);
                break;

            case "ShowAlertViewComplete": //未実装
                DebugView.Error(methodName + " - 未実装です");
                break;

            case "ShowAlertProgresViewComplete": //未実装
                DebugView.Error(methodName + " - 未実装です");
                break;

            default:
                // Unknown names are logged as errors and otherwise ignored.
                DebugView.Error(methodName + " - 不明なメソッド名です");
                break;
        }
    }

    #region カウンタークリック
    /// <summary>
    /// 利用可能車種一覧の取得結果をコールバック.
    /// 車庫画面「車追加」クリックで呼ばれる.
    /// </summary>
    public void GetAvailableCarListCallback()
    {
        // Built from the web version config on SceneStatus at call time.
        string jsonStr = SceneStatus.Instance.webVersionConfig.GetAvailableCarListJson();
        DebugView.Log("json: " + jsonStr);
        viewControllerInstance.Call("GetAvailableCarListCallback", jsonStr );
    }

    /// <summary>
    /// 車種切り替え完了のコールバック
    /// </summary>
    /// <param name="isSuccess"></param>
    public void ChangeCarCallback( bool isSuccess, string carName, string generationName )
    {
        viewControllerInstance.Call( "ChangeCarCallback", isSuccess, carName, generationName );
    }

    #endregion

    #region キャスト
    /// <summary>
    /// 引数のbool型キャストヘルパー. "true"文字列を正しい値に変換
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private bool GetBool(System.Object obj)
    {
        if (obj == null)
        {
            return false;
        }

        // A boxed bool unboxes here; any other type leaves boolVal null.
        var boolVal = obj as bool?;
        if ((boolVal != null) && (boolVal.HasValue))
        {
            return boolVal.Value;
        }
        // Only the exact lowercase text "true" counts; "True", "1" or "yes" give false.
        return obj.ToString() == "true";
    }

    /// <summary>
    /// 引数のfloat型キャストヘルパー. 文字列を正しい値に変換
    /// </summary>
    /// <param name="obj">キャストしたいもの</param>
    /// <param name="defaultValue">キャストに失敗した場合のデフォルト値</param>
    /// <returns></returns>
    private float GetFloat( System.Object obj, float defaultValue )
    {
        if( obj == null ){
            return defaultValue;
        }

        // The cast succeeds only for a boxed float; a boxed double, long or string falls through
        // to parsing its text, e.g. double 1.5 becomes "1.5" and parses to 1.5, while "abc"
        // returns defaultValue.
        float? floatVal = obj as float?;
        if ((floatVal != null) && (floatVal.HasValue)){
            return floatVal.Value;
        }

        float f = 0.0f;
        if( float.TryParse( obj.ToString(), out f ) ){
            return f;
        }

        return defaultValue;
    }

    private int GetInt( System.Object obj, int defaultValue )
    {
        if( obj == null ){
            return defaultValue;
        }

        // Only a boxed int passes this cast; a long 3 goes on to TryParse of "3" and returns 3,
        // while a double 2.5 prints as "2.5", fails int parsing and returns defaultValue.
        int? intVal = obj as int?;
        if ((intVal != null) && (intVal.HasValue)){
            return intVal.Value;
        }

        int i = 0;
        if( int.TryParse( obj.ToString(), out i ) ){
            return i;
        }

        return defaultValue;
    }

    #endregion

    #region サンプルコード
    public CarSetting SampleData()
    {
        // A non-empty json field is parsed and used; otherwise a fixed sample CarSetting is built.
        if( json != null && json != string.Empty ){
            var obj = Json.Deserialize(json) as Dictionary<string, object>;
            return CarSetting.Parse(obj);
        }else{
            return new CarSetting()
            {
                gradeId = "2",
                eColorCd = "C7P",
                iColorCd = "bbb",
                eParts = new string[] { "520", "521", "522", "523", "524", "301", "303", "304", "305", "306", "308", "310", "311", "312", "313", "314", "316", "318", "319", "321", "322", "325", "326", "327", "328", "329", "330", "332", "333", "335", "336", "340", "342", "343", "344", "347", "348", "1001" },
                iParts = new string[] { "901", "902", "904", "906", "909", "910", "913", "921", "923", "926", "928", "930", "932", "934", "936", "938", "941", "948", "950", "952", "957", "959" }
            };
        }
    }
    #endregion
}
