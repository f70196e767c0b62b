/*
 * DebugView collects log records from its static Debug, Log, Info and Error calls, lists them in
 * an on-screen IMGUI window in development mode, and lets the user filter them. A static call
 * creates the singleton on first use, then CreateNewRecord captures the caller's stack frame,
 * message and tags. AddRecord stores the record, registers its class and tags as filter keys and
 * forwards DEBUG, INFO and ERROR records to the Unity console. Record additions and filter toggles
 * only set filterChanged, and the next Update rebuilds showRecords, which OnGUI draws as a list
 * and detail pane.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Diagnostics;

public class DebugView : MonoBehaviour {

	//默认不显示窗口  
    private static bool visiblity = false;
    /// <summary>
    /// Set by InitInstance; IsInit tests it, and the static logging methods call AddRecord on it.
    /// </summary>
    private static DebugView Instance = null;

    public GUISkin Skin;

    /// <summary>
    /// Every accepted record, unfiltered; showRecords holds the subset that passes the filters.
    /// </summary>
    public List<DebugLogRecord> records = new List<DebugLogRecord>();
    /// <summary>
    /// Filter maps where true means shown; AddRecord adds newly seen tags and classes as true.
    /// </summary>
    public Dictionary<string,bool> tagDict = new Dictionary<string, bool>();
    public Dictionary<string, bool> classDict = new Dictionary<string, bool>();
    public Dictionary<LogLevel, bool> logLevelDict = new Dictionary<LogLevel, bool>();

    /// <summary>
    /// Defers rebuilding the filtered list to Update, so many log calls in one frame cause a single
    /// rebuild.
    /// </summary>
    private bool filterChanged = false;

    private List<DebugLogRecord> showRecords = new List<DebugLogRecord>();
    /// <summary>
    /// Decides whether records with a null or empty tag set pass the tag filter.
    /// </summary>
    private bool isShowNoTag = true;

    private Rect windowRect;
    private Vector2 logListScrollPosition;
    private Vector2 logDetailScrollPosition;
    private Vector2 logFilterScrollPosition;
    /// <summary>
    /// Indexes showRecords, so after a rebuild or Clear it may point at another record or past the
    /// end.
    /// </summary>
    private int logSelection = 0;
    private bool isShowFilter = false;

    private void Awake()
    {
        // A second DebugView removes only this component, not its GameObject.
        if (IsInit)
        {
            Destroy(this);
            return;
        }

        records = new List<DebugLogRecord>();

        InitInstance();
    }

    private void Update() {
        if (filterChanged) {
            UpdateLogFilter();
            filterChanged = false;
        }
    }

    private void OnGUI() {
        if (!SceneStatus.Instance.AppConfig.DevelopmentMode) {
            return;
        }
        // A 100 by 100 button in the top-right corner.
        GUILayout.BeginArea(new Rect(Screen.width - 100, 0, 100, 100));
        if (GUILayout.Button("DebugView", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true))) {
            visiblity = !visiblity;
        }
        GUILayout.EndArea();

        if (visiblity) {
            // GUI.Window returns the rectangle after dragging, so it is stored back to keep the
            // window's position.
            windowRect = GUI.Window(0, windowRect, ShowWindow, "DebugView");
        }
    }

    private void InitInstance() {
        // Full width, bottom half of the screen; on 1920x1080 this gives (0, 540, 1920, 540).
        windowRect = new Rect(0, Screen.height/2, Screen.width, Screen.height/2);

        if (Skin == null) {
            // Loads "DebugPluginSkin" from a Resources folder only when none is set in the
            // inspector; the "as" cast leaves null if the asset is missing or not a GUISkin.
            var skin = Resources.Load("DebugPluginSkin") as GUISkin;
            Skin = skin;
        }

        // Every LogLevel value starts enabled, so the logLevelDict lookup in UpdateLogFilter finds
        // each level.
        foreach (LogLevel level in System.Enum.GetValues(typeof(LogLevel))) {
            logLevelDict[level] = true;
        }
        Instance = this;

    }

    private void AddRecord(DebugLogRecord item) {

        // Outside development mode records are dropped entirely and are not sent to the console
        // either.
        if (!SceneStatus.Instance.AppConfig.DevelopmentMode) {
            return;
        }

        records.Add(item);
        // The class filter key is the declaring type of the method in the captured caller frame.
        var className = item.StackFrame.GetMethod().DeclaringType.ToString();
        if (!classDict.ContainsKey(className)) {
            classDict[className] = true;
        }
        foreach (var tag in item.tag) {
            if (!tagDict.ContainsKey(tag)) {
                tagDict[tag] = true;
            }
        }
        filterChanged = true;

        // Levels other than DEBUG, INFO and ERROR are kept in the view but not written to the
        // console.
        switch (item.LogLevel)
        {
            case LogLevel.DEBUG:
            case LogLevel.INFO :
                UnityEngine.Debug.Log(DebugLogDetailString(item));
                break;
            case LogLevel.ERROR:
                UnityEngine.Debug.LogError(DebugLogDetailString(item));
                break;
            default:
                break;
        }
    }

    private void UpdateLogFilter() {

        // A record is shown only if it passes all three filters: class, level and tag.
        showRecords = records
            .Where(item => {
                var className = item.StackFrame.GetMethod().DeclaringType.ToString();
                // Classes missing from classDict pass the class filter.
                if (!classDict.ContainsKey(className)) {
                    return true;
                }
                return classDict[className];
            })
            .Where(item => {
                return logLevelDict[item.LogLevel];
            })
            .Where(item=>{
                var tags = item.tag;
                // A tagged record passes if any one of its tags is enabled; for example, tags
                // {"net","ui"} with "net" off and "ui" on still pass.
                if (tags == null || tags.Count == 0) {
                    if (isShowNoTag) {
                        return true;
                    }
                }
                else
                {
                    foreach (var tag in tags) {
                        if (tagDict.ContainsKey(tag)) {
                            if (tagDict[tag]) {
                                return true;
                            }
                        }
                    }
                }


                return false;
            })
            .ToList();
    }



    private static bool IsInit {
        get { return Instance != null; }
    }
    /// <summary>
    /// Creates the GameObject named "__DebugViewObject" that hosts the singleton on first use.
    /// </summary>
    private static void Init()
    {
        if (IsInit){
            return;
        }
        var gameObject = new GameObject();
        gameObject.name = "__DebugViewObject";

        DebugView debugView = gameObject.AddComponent<DebugView>();
        debugView.InitInstance();
    }

    /// <summary>
    /// Empties records and the class and tag filters but keeps the level toggles and isShowNoTag;
    /// unlike the logging methods, it does not call Init, so it needs an existing Instance.
    /// </summary>
    public static void Clear() {

        Instance.classDict.Clear();
        Instance.tagDict.Clear();
        Instance.records.Clear();
        Instance.showRecords.Clear();
    }

    /// <summary>
    /// Leaves LogLevel at whatever default DebugLogRecord has, unlike Log, Info and Error, which
    /// set it.
    /// </summary>
    public static void Debug(string message, params string[] tags)
    {
        if (!IsInit){
            Init();
        }

        var item = CreateNewRecord(message, tags);
        Instance.AddRecord(item);
    }

    public static void Log(string message, params string[] tags)
    {
        if (!IsInit)
        {
            Init();
        }

        var item = CreateNewRecord(message, tags);
        item.LogLevel = LogLevel.DEBUG;

        Instance.AddRecord(item);
    }

    public static void Info(string message, params string[] tags)
    {
        if (!IsInit)
        {
            Init();
        }

        var item = CreateNewRecord(message, tags);
        item.LogLevel = LogLevel.INFO;

        Instance.AddRecord(item);
    }

    public static void Error(string message, params string[] tags)
    {
        if (!IsInit)
        {
            Init();
        }

        var item = CreateNewRecord(message, tags);
        item.LogLevel = LogLevel.ERROR;

        Instance.AddRecord(item);
    }

    /// <summary>
    /// 只需要修改2就可以了切换不同层级
    /// </summary>
    public static DebugLogRecord CreateNewRecord(string message, params string[] tags) {
        
        // Passing true captures file names and line numbers, which DebugLogDetailString prints.
        StackTrace st = new StackTrace(true);

        // Frame 0 is this method and frame 1 is the static logging method, so frame 2 is the code
        // that called Debug, Log, Info or Error.
        StackFrame sf = st.GetFrame(2);

        var item = new DebugLogRecord();

        item.StackFrame = sf;
        item.Message = message;

        if (tags != null && tags.Length > 0) {
            // The HashSet collapses duplicate tags.
            item.tag = new HashSet<string>(tags);
        }

        return item;
    }


    /// <summary>
    /// Lays out a header row, then a body row with the optional filter pane, the log list and the
    /// detail pane.
    /// </summary>
    private void ShowWindow(int windowId)
    {
        GUILayout.BeginVertical();

        GUILayout.BeginHorizontal();
        ShowHeader();
        GUILayout.EndHorizontal();

        //BEGIN body
        GUILayout.BeginHorizontal();
        if (isShowFilter)
        {
            GUILayout.BeginVertical("box");
            ShowFilterGUI();
            GUILayout.EndVertical();
        }

        GUILayout.BeginVertical("box");
        ShowLogListPane();
        GUILayout.EndVertical();


        GUILayout.BeginVertical("box");
        ShowLogDetailPane();
        GUILayout.EndVertical();


        GUILayout.EndHorizontal();
        //END body

        GUILayout.EndVertical();

        // Lets the user drag the window by clicking anywhere in it.
        GUI.DragWindow();
    }

    private void ShowFilterGUI() {
        logFilterScrollPosition = GUILayout.BeginScrollView(logFilterScrollPosition);

        var labelStyle = GUI.skin.GetStyle("listgroup");

        GUILayout.Label("Log Level", labelStyle);
        if (logLevelDict != null) {

            bool changed = false;
            LogLevel changeValue = LogLevel.DEBUG;

            // Changes are recorded during the loop and applied afterwards, because writing to a
            // Dictionary while enumerating its Keys throws; if several toggles change in one
            // frame, only the last one is applied.
            foreach (LogLevel item in logLevelDict.Keys) {
                var isShow = logLevelDict[item];
                var toggle = GUILayout.Toggle(isShow, item.ToString());
                if (toggle != isShow)
                {
                    changeValue = item;
                    changed = true;
                }
            }

            if (changed) {
                // Flipping the stored value matches the toggle, because the toggle differed from
                // it.
                logLevelDict[changeValue] = !logLevelDict[changeValue];
                filterChanged = true;
            }
        }


        GUILayout.Label("Class", labelStyle);
        if (classDict != null)
        {
            string changeValue = null;
            foreach (string item in classDict.Keys)
            {
                var isShow = classDict[item];
                var toggle = GUILayout.Toggle(isShow, item);
                if (toggle != isShow)
                {
                    changeValue = item;
                }
            }

            if (changeValue != null)
            {
                classDict[changeValue] = !classDict[changeValue];
                filterChanged = true;
            }
        }

        GUILayout.Label("tag", labelStyle);

        // The "(NoTag)" toggle controls whether untagged records are shown.
        var value = GUILayout.Toggle(isShowNoTag, "(NoTag)");
        if (value != isShowNoTag) {
            filterChanged = true;
        }
        isShowNoTag = value;
        
        if (tagDict != null)
        {
            string changeValue = null;
            foreach (string item in tagDict.Keys)
            {
                var isShow = tagDict[item];
                var toggle = GUILayout.Toggle(isShow, item);
                if (toggle != isShow)
                {
                    changeValue = item;
                }
            }

            if (changeValue != null)
            {
                tagDict[changeValue] = !tagDict[changeValue];
                filterChanged = true;
            }
        }


        GUILayout.EndScrollView();
    }

	private void ShowHeader()
    {
        // Shows or hides the filter pane.
        if (GUILayout.Button("<", GUILayout.Width(24)))
        {
            isShowFilter = !isShowFilter;
        }
        GUILayout.FlexibleSpace();

        if (GUILayout.Button("Clear", GUILayout.Width(48)))
        {
            Clear();
        }
    }

    private void ShowLogListPane()
    {
        logListScrollPosition = GUILayout.BeginScrollView(logListScrollPosition);

        // Rebuilt on every OnGUI call from the already filtered showRecords.
        var contents = new List<GUIContent>();
        foreach (var item in showRecords)
        {
            var content = new GUIContent();
            content.text = item.ToString();
            contents.Add(content);
        }

        // With one column, SelectionGrid draws a vertical list and returns the clicked index.
        logSelection = GUILayout.SelectionGrid(logSelection, contents.ToArray(), 1);

        GUILayout.EndScrollView();
    }

    private void ShowLogDetailPane() {

        logDetailScrollPosition = GUILayout.BeginScrollView(logDetailScrollPosition);

        // Guards logSelection, which may exceed the list after filtering or Clear.
        if (logSelection >= 0 && showRecords.Count > logSelection)
        {
            var item = showRecords[logSelection];

            GUILayout.Label(DebugLogDetailString(item), GUILayout.ExpandHeight(true));
        }

        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Builds the record's text, a blank line, "file(line)" such as "Assets/Foo.cs(42)", and the
    /// calling method's name.
    /// </summary>
    private string DebugLogDetailString(DebugLogRecord rec)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(rec.ToString());
        sb.AppendLine();

        sb.AppendLine("line:");
        sb.AppendFormat("{0}({1})", rec.StackFrame.GetFileName(), rec.StackFrame.GetFileLineNumber());
        sb.AppendLine();

        sb.AppendLine("method:");
        sb.AppendLine(rec.StackFrame.GetMethod().Name);

        return sb.ToString();
    }
}
