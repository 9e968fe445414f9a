/*
 * LogType byte values: rows of type 0 show as "Critical" and rows of type 1 as "Info".
 */
namespace com.lanmeno.telvonia.ConfigModels.RS232Filter
{
    public enum SystemLogType
    {
        Critical = 0,
        nonCritical = 1
    }
}
