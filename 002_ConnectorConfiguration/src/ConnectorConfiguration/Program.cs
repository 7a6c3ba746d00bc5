/*
 * Entry point of the Connector Configuration tool: starts the main form, handing it the command
 * line, whose one optional argument is the Id of an alert to go to.
 */
using System;
using System.Windows.Forms;

namespace ConnectorConfiguration
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new ConnectorConfiguration(args));
        }
    }
}
