/*
 * The two kinds of workflow that raise alerts, which AlertSource tells apart.
 */
namespace Common
{
   internal enum AlertSourceType
   {
      Rule,
      Monitor
   }
}
