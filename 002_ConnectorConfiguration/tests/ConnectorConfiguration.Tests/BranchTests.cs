/*
 * The branches the jobs rest on: the upsert of a property, the keys the value box takes, the
 * refusal of an empty value, and the sorting of list views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Common;
using Microsoft.EnterpriseManagement.Monitoring;
using Xunit;

namespace ConnectorConfiguration.Tests
{
    public class BranchTests : Ui
    {
        [Fact]
        public void Upsert_ReplacesTheSameNameAndGroup_AddsAnotherGroupOrName()
        {
            PropertiesListView properties = new PropertiesListView();
            properties.SpecifyMonitoringObjectGroups(new Dictionary<Guid, PartialMonitoringObject>());
            // Traced: "a" and then "b" share the name Owner and the empty group, so "b" takes the
            // place of "a"; "c" has the same name but group Id 8, so it is added; TicketId is a
            // new name, so it is added.
            foreach (string[] p in new[] { new[] { "Owner", "a", "" }, new[] { "Owner", "b", "" }, new[] { "Owner", "c", Id('8').ToString() }, new[] { "TicketId", "1", "" } })
            {
                // UpsertNewProperty is private and is reached through reflection by Ui.Call.
                Call(properties, "UpsertNewProperty", new PropertyToModify(p[0], p[1], p[2]));
            }
            Assert.Equal(new[] { "Owner b", "Owner c", "TicketId 1" }, properties.Properties.Select(p => p.Name + " " + p.NewValue));
        }

        [Fact]
        public void ValueBox_TakesOnlyDigitsForTicketIdAndResolutionState_ClearedWhenOneIsChosenNotWhenAGroupIs()
        {
            AddPropertiesDialog dialog = new AddPropertiesDialog(new Dictionary<Guid, PartialMonitoringObject>());
            ComboBox names = Get<ComboBox>(dialog, "cmbPropertyName");
            TextBox value = Get<TextBox>(dialog, "txtPropertyValue");
            // Raises KeyDown and then KeyPress, the order Windows uses. The character is always
            // 'k', so any difference in the results can only come from the key given to KeyDown. A
            // key counts as taken when KeyPress leaves Handled false.
            Func<Keys, bool> takes = key =>
            {
                KeyPressEventArgs press = new KeyPressEventArgs('k');
                Call(dialog, "txtPropertyValue_KeyDown", null, new KeyEventArgs(key));
                Call(dialog, "txtPropertyValue_KeyPress", null, press);
                return !press.Handled;
            };
            // Owner takes any text, so a letter key passes.
            names.SelectedItem = "Owner";
            value.Text = "abc";
            Assert.True(takes(Keys.A));
            foreach (string name in new[] { "TicketId", "ResolutionState" })
            {
                names.SelectedItem = name;
                // Setting SelectedItem from code does not raise SelectionChangeCommitted in
                // WinForms, so the handler is called directly.
                Call(dialog, "cmbPropertyName_SelectionChangeCommitted");
                Assert.Equal("", value.Text);
                // Top-row and keypad digits and Backspace pass, and a letter is refused.
                Assert.Equal(new[] { true, true, true, false }, new[] { Keys.D5, Keys.NumPad5, Keys.Back, Keys.A }.Select(takes));
            }
            value.Text = "5";
            // Committing a group, unlike committing a property name, leaves the typed value as it
            // is.
            Call(Get<ComboBox>(dialog, "cmbGroupName"), "OnSelectionChangeCommitted", EventArgs.Empty);
            Assert.Equal("5", value.Text);
        }

        [Fact]
        public void EmptyValue_IsRefusedWithAMessage_AndTheDialogStaysOpen()
        {
            AddPropertiesDialog dialog = new AddPropertiesDialog(new Dictionary<Guid, PartialMonitoringObject>());
            // With no value typed, the click opens a message box that Says answers. The form's
            // DialogResult stays None, so the dialog does not close and no Property is made.
            Modal(() => Call(dialog, "btnOK_Click"), Says("Please enter a valid property value"));
            Assert.Equal(DialogResult.None, dialog.DialogResult);
            Assert.Null(dialog.Property);
        }

        [Fact]
        public void Sorting_ByTheClickedColumn_ReversedByASecondClick()
        {
            SortableListView list = new SortableListView();
            list.Columns.Add("Name");
            list.Columns.Add("Type");
            foreach (string[] row in new[] { new[] { "b", "1" }, new[] { "a", "2" }, new[] { "c", "0" } })
            {
                list.Items.Add(new ListViewItem(row));
            }
            list.CreateControl();
            list.SortByColumn(0);
            Assert.Equal("abc", string.Concat(Texts(list.Items)));
            // A click on the column that is already sorted reverses the order, and a second click
            // restores it.
            foreach (string expected in new[] { "cba", "abc" })
            {
                Call(list, "OnColumnClick", new ColumnClickEventArgs(0));
                Assert.Equal(expected, string.Concat(Texts(list.Items)));
            }
            // A click on another column sorts by it in ascending order: Type gives c=0, b=1, a=2,
            // so the order is "cba".
            Call(list, "OnColumnClick", new ColumnClickEventArgs(1));
            Assert.Equal("cba", string.Concat(Texts(list.Items)));
        }
    }
}
