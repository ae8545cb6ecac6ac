/*
 * Runs Form1 against a unit on a serial pty or against a TCP Peer. Unit starts socat, which links
 * the pty either to the unit program or to /dev/null; Boxes closes message boxes and records their
 * texts; Pump plays the part of the form's timer, so replies are handled while the test thread
 * waits. Tests connect, wait until Synced, act through handlers and compare Shown with the
 * expected settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PIC4052.Tests
{
    /// <summary>socat on the pty /dev/ttyUSB_PIC4052 with the unit stand-in behind it, or nothing that answers.</summary>
    public sealed class Unit : IDisposable
    {
        public const string Link = "/dev/ttyUSB_PIC4052";
        readonly Process socat;

        public Unit(bool answering = true)
        {
            // Removes a leftover link, so the wait below only succeeds once this socat has created
            // its own.
            File.Delete(Link);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PIC4052Unit.exe");
            // With answering, socat's EXEC address runs the unit program under mono with its
            // standard input and output joined to the pty; otherwise -u copies pty input one way
            // into /dev/null, so nothing ever answers.
            socat = Process.Start(new ProcessStartInfo("socat", answering
                ? "pty,raw,echo=0,link=" + Link + " EXEC:\"mono " + exe + "\""
                : "-u pty,raw,echo=0,link=" + Link + " /dev/null") { UseShellExecute = false });
            Assert.True(ChannelTests.Until(() => File.Exists(Link), 5000));
            Thread.Sleep(500);
        }

        public void Dispose()
        {
            // socat is stopped through the kill command with its process id; the link is deleted
            // once socat has exited or 5 s have passed.
            Process.Start("kill", socat.Id.ToString()).WaitForExit();
            socat.WaitForExit(5000);
            File.Delete(Link);
        }
    }

    /// <summary>Closes each message box as the modal loop pumps its timer, keeping the texts.</summary>
    public sealed class Boxes : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        /// <summary>
        /// A Windows Forms timer ticks on the thread that pumps messages, and a modal message box
        /// pumps its own loop, so ticks keep coming while a box blocks the handler that showed it.
        /// </summary>
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };

        public Boxes()
        {
            timer.Tick += (s, e) =>
            {
                // Message boxes are found as open forms whose type is nested in MessageBox; ToList
                // copies them first because closing a box changes OpenForms.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().DeclaringType == typeof(MessageBox)).ToList())
                {
                    Texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            timer.Start();
        }

        public void Dispose() { timer.Dispose(); }
    }

    public class FormUnitTests
    {
        static T Get<T>(Form1 form, string name) { return FormTests.Get<T>(form, name); }

        static bool Pump(Form1 form, Func<bool> until, int milliseconds)
        {
            var clock = Stopwatch.StartNew();
            while (!until() && clock.ElapsedMilliseconds < milliseconds)
            {
                // Calls the form's timer handler directly, then DoEvents runs queued messages, the
                // Boxes timer included, before the 50 ms sleep.
                FormTests.Click(form, "timer_OverAll_Tick");
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return until();
        }

        static Form1 Connected(Form1 form = null)
        {
            if (form == null) { form = new Form1(); form.Show(); }
            // The pty link is chosen by its text; if it is not in the list, IndexOf gives -1 and
            // the selection is cleared.
            Choose(Get<ComboBox>(form, "comboBox_PortName"), Unit.Link);
            FormTests.Click(form, "button_Connect_Click");
            return form;
        }

        static bool Synced(Form1 form) { return Get<bool>(form, "Synchronized") && !Get<bool>(form, "_IsSending"); }

        static string[] Shown(Form1 form)
        {
            var values = Get<ComboBox[]>(form, "aControls_OUTs").Select(c => c.Text).ToList();
            values.Add(Get<ComboBox>(form, "comboBox_GRP").Text);
            values.Add(string.Concat(Get<CheckBox[]>(form, "aControls_Levels").Select(c => c.Checked ? "1" : "0")));
            values.Add(Get<ComboBox>(form, "comboBox_ADR").Text);
            return values.ToArray();
        }

        static void Choose(ComboBox combo, string text)
        {
            combo.SelectedIndex = combo.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf(text);
        }

        [Fact]
        public void Connect_OpensPortAndFillsSettingsFromUnit()
        {
            using (new Unit())
            using (var form = Connected())
            {
                Assert.True(Pump(form, () => Synced(form), 5000));
                Assert.Equal("[+] Порт открыт", Get<Label>(form, "label_ConnectionStatus").Text);
                // The expected values are the unit program's starting settings; its levels byte
                // 0x05 is expected to show as 1010.
                Assert.Equal(new[] { "5", "6", "7", "20", "1010", "3" }, Shown(form));
                Assert.True(Get<Button>(form, "button_SetSettings").Enabled);
            }
        }

        [Fact]
        public void Set_EmptyFieldSendsNothing_ChangedValuesAreStoredAndReadBack()
        {
            using (new Unit())
            using (var form = Connected())
            using (var boxes = new Boxes())
            {
                Assert.True(Pump(form, () => Synced(form), 5000));
                var adr = Get<ComboBox>(form, "comboBox_ADR");
                // With the address cleared, Set is expected to show only the fill-all-fields box
                // and send nothing.
                adr.SelectedIndex = -1;
                FormTests.Click(form, "button_SetSettings_Click");
                Assert.StartsWith("Пожалуйста заполните все поля", boxes.Texts.Single());
                Assert.False(Get<bool>(form, "_IsSending"));

                var outs = Get<ComboBox[]>(form, "aControls_OUTs");
                Choose(outs[0], "64"); Choose(outs[1], "1"); Choose(outs[2], "33");
                Choose(Get<ComboBox>(form, "comboBox_GRP"), "31");
                var levels = Get<CheckBox[]>(form, "aControls_Levels");
                // Starting from 1010, clearing the first box and checking the second and fourth
                // gives 0111, since the third stays checked.
                levels[0].Checked = false; levels[1].Checked = true; levels[3].Checked = true;
                Choose(adr, "15");
                FormTests.Click(form, "button_SetSettings_Click");
                // The second box is the success message; Synced is awaited too, so the send has
                // finished.
                Assert.True(Pump(form, () => boxes.Texts.Count == 2 && Synced(form), 5000));
                Assert.Equal("Настройки успешно установлены", boxes.Texts[1]);

                // button1_Click overwrites the controls with fixed values, so the values below can
                // only appear if Get reads them back from the unit.
                FormTests.Click(form, "button1_Click");
                FormTests.Click(form, "button_GetSettings_Click");
                Assert.True(Pump(form, () => Synced(form), 5000));
                Assert.Equal(new[] { "64", "1", "33", "31", "0111", "15" }, Shown(form));
            }
        }

        [Fact]
        public void SetRefused_ShowsErrorAndReloadsUnitSettings()
        {
            // This peer refuses every 0x04 request and answers anything else with fixed settings.
            using (var peer = new Peer(body => body[0] == 0x04 ? new byte[] { 0x04, 0x01 } : new byte[] { 0x03, 0x16, 9, 8, 7, 0, 18, 0x02, 2 }))
            using (var form = new Form1())
            using (var boxes = new Boxes())
            {
                form.Show();
                var channel = ChannelTests.Channel(peer);
                // Putting the channel into the private Channel field skips Connect, so the form
                // talks to the TCP peer.
                typeof(Form1).GetField("Channel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, channel);
                channel.Launch();
                Assert.True(Pump(form, () => Synced(form), 5000));
                // The fixed values differ from the peer's, so the wait below for the first output
                // to show 9 proves a reload after the refusal.
                FormTests.Click(form, "button1_Click");

                FormTests.Click(form, "button_SetSettings_Click");
                Assert.True(Pump(form, () => boxes.Texts.Count == 1 && Synced(form) && Shown(form)[0] == "9", 5000));
                channel.Stop();

                Assert.StartsWith("Произошла ошибка при установке параметров", boxes.Texts[0]);
                Assert.Equal(new[] { "9", "8", "7", "18", "0100", "2" }, Shown(form));
            }
        }

        [Fact]
        public void Timeout_ShowsProgressCancelAndBox_ThenReconnectSyncs()
        {
            using (var form = new Form1())
            using (var boxes = new Boxes())
            {
                using (new Unit(answering: false))
                {
                    form.Show();
                    Connected(form);
                    var progress = Get<ProgressBar>(form, "progressBar1");
                    var cancel = Get<Button>(form, "button_CancelSending");
                    Assert.True(Pump(form, () => progress.Visible, 3000));
                    Assert.True(cancel.Visible);
                    Assert.Matches(@"^Передача \[[|/\-\\]\]$", Get<Label>(form, "label_Sending").Text);

                    // Cancel is expected to clear _IsSending at once and hide the progress bar
                    // soon after.
                    FormTests.Click(form, "button_CancelSending_Click");
                    Assert.False(Get<bool>(form, "_IsSending"));
                    Assert.True(Pump(form, () => !progress.Visible, 1000));

                    // The unanswered request is expected to end in a no-response box, after which
                    // Get stays disabled.
                    Assert.True(Pump(form, () => boxes.Texts.Count > 0, 8000));
                    Assert.StartsWith("Устройство не отвечает", boxes.Texts[0]);
                    Assert.False(Get<Button>(form, "button_GetSettings").Enabled);
                    // The form is disconnected while this socat still runs; the next block
                    // reconnects the same form to a new answering unit on the same link.
                    FormTests.Click(form, "button_Disconnect_Click");
                }
                using (new Unit())
                {
                    Connected(form);
                    Assert.True(Pump(form, () => Synced(form), 5000));
                    Assert.Equal("5", Shown(form)[0]);
                    Assert.True(Get<Button>(form, "button_GetSettings").Enabled);
                }
            }
        }

        [Fact]
        public void Disconnect_ClosesPortAndEnablesConnect()
        {
            using (new Unit())
            using (var form = Connected())
            {
                Assert.True(Pump(form, () => Synced(form), 5000));
                FormTests.Click(form, "button_Disconnect_Click");
                // Disconnect is expected to set the closed-port status within 3 s and swap which
                // of Connect and Disconnect is enabled.
                Assert.True(Pump(form, () => Get<Label>(form, "label_ConnectionStatus").Text == "[-] Порт закрыт", 3000));
                Assert.True(Get<Button>(form, "button_Connect").Enabled);
                Assert.False(Get<Button>(form, "button_Disconnect").Enabled);
            }
        }
    }
}
