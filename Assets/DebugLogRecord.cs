/*
 * Holds one log entry: a message, an optional stack frame, a level and the local time of creation.
 * The constructor stamps the time, stores a preformatted HH:mm:ss.fff copy, defaults the level to
 * DEBUG and creates an empty tag set. ToString prints a one-letter level, the time string and the
 * message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// デバッグログレコード
/// </summary>
public class DebugLogRecord
{
    /// <summary>
    /// コールスタックの記録
    /// </summary>
    public StackFrame StackFrame;

    /// <summary>
    /// メッセージの記録
    /// </summary>
    public string Message;

    /// <summary>
    /// 発生時刻
    /// </summary>
    public DateTime Time;

    /// <summary>
    /// 時間文字列
    /// </summary>
    public string TimeString;

    /// <summary>
    /// ログレベル
    /// </summary>
    public LogLevel LogLevel { get; set; }

    public HashSet<string> tag;
    public DebugLogRecord()
    {
        this.tag = new HashSet<string>();
        this.Time = DateTime.Now;
        this.LogLevel = LogLevel.DEBUG;
        // TimeString is fixed here, so changing Time later does not update the printed time.
        this.TimeString = this.Time.ToString("HH:mm:ss.fff");
    }

    /// <summary>
    /// ToString
    /// </summary>
    /// <returns>文字列表現</returns>
    public override string ToString()
    {
        string levelStr = string.Empty;
        switch (this.LogLevel)
        {
            case LogLevel.DEBUG:
                levelStr = "D";
                break;
            case LogLevel.ERROR:
                levelStr = "E";
                break;
            case LogLevel.INFO:
                levelStr = "I";
                break;
            default:
                // Levels without a case print the first letter of their enum name.
                levelStr = this.LogLevel.ToString().Substring(0, 1);
                break;
        }

        return string.Format("[{0, 1}]{1} | {2}", levelStr, this.TimeString, this.Message);
    }
}
