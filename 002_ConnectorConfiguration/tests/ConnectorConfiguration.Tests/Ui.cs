/*
 * What the tests share: a small management group file "test.xml" in a temporary folder made the
 * current directory, reflection access to the tool's private members, and answers to the modal
 * dialogs that its handlers open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConnectorConfiguration.Tests
{
    public class Ui : IDisposable
    {
        internal static readonly string Dir = Path.Combine(Path.GetTempPath(), "ConnectorConfigurationTests");
        const string P = "00000000-0000-0000-0000-00000000000";
        const string Xml = @"<ManagementGroup Name='Test Group'>
<ManagementPack Id='{0}1' Name='B.Pack' DisplayName=''><Class Id='{0}2' Name='B.Disk' DisplayName='Disk'/>
<Class Id='{0}3' Name='B.Group' DisplayName='Group' System='Group'/>
<Monitor Id='{0}4' Name='B.Space' DisplayName='Free space' Target='{0}2'/><Rule Id='{0}5' Name='B.Errors' DisplayName='' Target='{0}2'/></ManagementPack>
<ManagementPack Id='{0}6' Name='A.Pack' DisplayName='Alpha'><Class Id='{0}7' Name='A.Db' DisplayName='Database'/></ManagementPack>
<Object Id='{0}8' Name='G' DisplayName='Web Servers' Class='{0}3'/>
<Alert Id='{0}9' MonitoringRuleId='{0}4' MonitoringObjectId='{0}8' ResolutionState='0'/>
<Alert Id='{0}a' MonitoringRuleId='{0}5' MonitoringObjectId='{0}8' ResolutionState='0'/></ManagementGroup>";
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal ConnectorConfiguration Form;

        public Ui()
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "test.xml"), string.Format(Xml, P));
            Environment.CurrentDirectory = Dir;
        }

        public void Dispose()
        {
            if (Form != null)
            {
                Form.Dispose();
            }
        }

        internal static Guid Id(char last)
        {
            return new Guid(P + last);
        }

        /// <summary>Shows the main form and connects to "test" through the connection dialog.</summary>
        internal void Open(params string[] args)
        {
            Application.UserAppDataRegistry.SetValue("PreferedRMSName", "test");
            Form = new ConnectorConfiguration(args);
            Modal(Form.Show, Press("Connect"));
        }

        internal static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, Any).GetValue(o);
        }

        internal static void Call(object o, string method, params object[] args)
        {
            try
            {
                o.GetType().GetMethod(method, Any).Invoke(o, args.Length == 0 ? new object[] { null, null } : args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        internal static IEnumerable<string> Texts(System.Collections.IEnumerable items, int column = 0)
        {
            return items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text);
        }

        /// <summary>
        /// Runs the action while a timer gives each modal form that opens, newest first, the next
        /// answer; an answer may open further forms for the answers after it. Forms left open 10
        /// seconds are closed, so no test can hang; the first failure in an answer is thrown here.
        /// </summary>
        internal static void Modal(Action run, params Action<Form>[] answers)
        {
            HashSet<Form> seen = new HashSet<Form>();
            int next = 0, idle = 0;
            Exception error = null;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                List<Form> open = Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList();
                Form form = open.LastOrDefault(f => !seen.Contains(f));
                if (form != null && next < answers.Length)
                {
                    // Answered from the message queue, not in this tick: the timer does not tick
                    // again while its handler runs, and an answer may wait on a nested dialog.
                    Action<Form> answer = answers[next++];
                    seen.Add(form);
                    idle = 0;
                    form.BeginInvoke((MethodInvoker)delegate
                    {
                        try
                        {
                            answer(form);
                        }
                        catch (Exception e)
                        {
                            error = error ?? e;
                            form.Close();
                        }
                    });
                }
                else if (++idle > 200)
                {
                    error = error ?? new TimeoutException("A dialog was left open.");
                    open.ForEach(f => f.Close());
                }
            };
            timer.Start();
            try
            {
                run();
            }
            finally
            {
                timer.Dispose();
            }
            if (error != null)
            {
                throw error;
            }
            Assert.Equal(answers.Length, next);
        }

        internal static Action<Form> Press(string button)
        {
            return f => Controls(f).OfType<Button>().First(b => b.Text == button).PerformClick();
        }

        internal static Action<Form> Says(string text, string button = "OK")
        {
            return f => { Assert.Contains(text, Get<string>(f, "msgbox_text")); Press(button)(f); };
        }

        internal static Action<Form> Add(string name, string value, bool inGroup = false)
        {
            return f =>
            {
                Get<ComboBox>(f, "cmbPropertyName").SelectedItem = name;
                Get<TextBox>(f, "txtPropertyValue").Text = value;
                Get<CheckBox>(f, "chkEnableGroupFilterting").Checked = inGroup;
                Press("OK")(f);
            };
        }

        /// <summary>Types the path into a file dialog's file name box and presses its button.</summary>
        internal static Action<Form> Pick(string path, string button)
        {
            return f =>
            {
                Controls(f).Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = path;
                Press(button)(f);
            };
        }

        static IEnumerable<Control> Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
        }
    }
}
