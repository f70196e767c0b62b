/// <summary>
/// Three ordered severity levels for log output, lowest first.
/// </summary>
public enum LogLevel
{
    DEBUG,
    INFO,
    ERROR
}
