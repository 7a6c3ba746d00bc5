/*
 * The Win32 SERVICE_STATUS structure and its current-state values, which Service.OnStart hands to
 * advapi32's SetServiceStatus.
 */
using System.Runtime.InteropServices;

namespace AlertUpdateConnector
{
   /// <summary>
   /// The numbers are the Win32 service state codes read by SetServiceStatus, so none may change.
   /// The enum keeps the default int size, which matches the native 32-bit field.
   /// </summary>
   internal enum SERVICE_STATUS_CURRENT_STATE
   {
      SERVICE_STOPPED          = 1,
      SERVICE_START_PENDING    = 2,
      SERVICE_STOP_PENDING     = 3,
      SERVICE_RUNNING          = 4,
      SERVICE_CONTINUE_PENDING = 5,
      SERVICE_PAUSE_PENDING    = 6,
      SERVICE_PAUSED           = 7
   }

   /// <summary>
   /// Sequential layout keeps the seven 32-bit fields in the order the native structure expects;
   /// reordering or resizing any of them breaks the call.
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   internal struct SERVICE_STATUS
   {
      public int                          serviceType;
      public SERVICE_STATUS_CURRENT_STATE currentState;
      public int                          controlsAccepted;
      public int                          win32ExitCode;
      public int                          serviceSpecificExitCode;
      public int                          checkPoint;
      public int                          waitHint;
   }
}
