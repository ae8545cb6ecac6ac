/*
 * Declares the combo-box item wrapper used by every list on the form, along with the exchange
 * state that Form1's tick, send and decode methods share: the sending flag with its start time,
 * the timeout and the sync and error flags.
 */
using System;
using System.Windows.Forms;
using FenriLia.RTDevices.Channels;
using FenriLia.RTDevices;

namespace PIC4052
{
    /// <summary>
    /// Pairs a stored value with fixed display text, which ToString returns for ComboBox display
    /// and Text matching.
    /// </summary>
    class cItem<T> // Элемент комбо - бокса
    {
        public T value;
        public String text;
        public cItem() { }

        public cItem(T value, String text) { this.value = value; this.text = text; }
        /// <summary>
        /// Text is the value's default string, so a byte 17 shows as "17".
        /// </summary>
        public cItem(T value) { this.value = value; this.text = this.value.ToString(); }
        public override String ToString()
        {
            return this.text;
        }
    }

    partial class Form1
    {
        private bool _IsSending = false;
        private bool IsSending
        {
            get { return this._IsSending; }
            // Setting true stamps SendTime, restarting the timeout even if an exchange was already
            // pending. Setting false leaves SendTime as it was.
            set
            {
                _IsSending = value;
                if (value)
                    SendTime = DateTime.Now;
            }
        }

        /// <summary>
        /// False after a timeout even when the port is still open, until IsConnectError is cleared.
        /// </summary>
        private bool IsConnected
        {
            get { return ((Channel != null) && Channel.IsOpen && !IsConnectError); }
        }

        private bool Synchronized = false;

        private TimeSpan TimeInSending;
        private DateTime SendTime;
        private TimeSpan Send_TimeOut = TimeSpan.FromMilliseconds(5000);
        private bool IsConnectError = false;
    }
}
