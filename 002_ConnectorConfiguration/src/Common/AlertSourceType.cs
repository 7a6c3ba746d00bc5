/*
 * The kind of workflow that raises the alerts of an alert source.
 */
namespace Common
{
    internal enum AlertSourceType
    {
        Rule,
        Monitor
    }
}
