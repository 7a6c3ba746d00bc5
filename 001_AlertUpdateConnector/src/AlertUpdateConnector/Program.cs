/*
 * Entry point: /CreateConnector and /RemoveConnector register or remove the connector, /Console
 * runs the service logic in the console until Enter is pressed, and with no argument the service
 * host runs the service.
 */
using System;
using System.ServiceProcess;

namespace AlertUpdateConnector
{
   internal class Program
   {
      private static void Main(string[] args)
      {
         if (args.Length == 0)
         {
            ServiceBase.Run(new Service());
         }
         else if (args[0] == "/CreateConnector")
         {
            Common.CreateConnector();
         }
         else if (args[0] == "/RemoveConnector")
         {
            Common.RemoveConnector();
         }
         else if (args[0] == "/Console")
         {
            Service service = new Service();
            service.Start();
            Console.WriteLine("Alert Update Connector is running. Press Enter to stop it.");
            Console.ReadLine();
            service.Stop();
         }
         else
         {
            Console.WriteLine("Usage: AlertUpdateConnector.exe [/CreateConnector | /RemoveConnector | /Console]");
         }
      }
   }
}
