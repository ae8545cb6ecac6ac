/*
 * Drives Form1 without a device: its private fields and event handlers are reached by reflection,
 * and the tests check the lists filled on load and the fixed values that button1_Click puts into
 * the controls. The assembly attribute runs every test in the assembly one at a time.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PIC4052.Tests
{
    public class FormTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Reads a private instance field by name; a wrong name makes GetField return null and the
        /// call throw.
        /// </summary>
        internal static T Get<T>(Form1 form, string name)
        {
            return (T)typeof(Form1).GetField(name, Private).GetValue(form);
        }

        /// <summary>
        /// Calls a private handler as an event would, with the form as sender and empty event args.
        /// </summary>
        internal static void Click(Form1 form, string handler)
        {
            typeof(Form1).GetMethod(handler, Private).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        static string[] Texts(ComboBox combo)
        {
            return combo.Items.Cast<object>().Select(i => i.ToString()).ToArray();
        }

        static string[] Range(params int[] values)
        {
            return values.Select(v => v.ToString()).ToArray();
        }

        [Fact]
        public void Load_FillsGroupAddressAndOutputLists()
        {
            using (var form = new Form1())
            {
                form.Show();
                // Group choices are expected to be 16 to 31, addresses 1 to 15 without 7, and each
                // of the three outputs 1 to 64.
                Assert.Equal(Range(Enumerable.Range(16, 16).ToArray()), Texts(Get<ComboBox>(form, "comboBox_GRP")));
                Assert.Equal(Range(Enumerable.Range(1, 15).Where(i => i != 7).ToArray()), Texts(Get<ComboBox>(form, "comboBox_ADR")));
                var outs = Get<ComboBox[]>(form, "aControls_OUTs");
                Assert.Equal(3, outs.Length);
                foreach (var combo in outs)
                    Assert.Equal(Range(Enumerable.Range(1, 64).ToArray()), Texts(combo));
            }
        }

        [Fact]
        public void TestButton_DecodesFixedReplyIntoControls()
        {
            using (var form = new Form1())
            {
                form.Show();
                Click(form, "button1_Click");
                Assert.Equal(new[] { "3", "2", "1" }, Get<ComboBox[]>(form, "aControls_OUTs").Select(c => c.Text).ToArray());
                Assert.Equal("17", Get<ComboBox>(form, "comboBox_GRP").Text);
                Assert.Equal(new[] { true, false, false, false }, Get<CheckBox[]>(form, "aControls_Levels").Select(c => c.Checked).ToArray());
                Assert.Equal("15", Get<ComboBox>(form, "comboBox_ADR").Text);
            }
        }
    }
}
