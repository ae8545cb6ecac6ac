/*
 * Drives a Windows Forms panel that reads and writes a device's settings over a serial port
 * through a cthChannel. Form1_Load builds the output combo boxes and fills the fixed value lists,
 * and timer_OverAll_Tick then polls the channel, refreshes the connection display and times each
 * outstanding request. An exchange starts when button_GetSettings_Click or
 * button_SetSettings_Click writes one message and sets IsSending. CheckDevice takes the next reply
 * and hands it to DecodeMessage, and the tick abandons the wait after Send_TimeOut. While
 * IsSending is true, the sending buttons and the settings groups are disabled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FenriLia.RTDevices;
using FenriLia.RTDevices.Channels;

namespace PIC4052
{
	public partial class Form1 : Form
	{
        /// <summary>
        /// Passed as the second string to cHardwarePort_COM, after the port name, when a connection
        /// is opened.
        /// </summary>
        private const string BaudRate = "9600";
        
        /// <summary>
        /// Inclusive bounds for the GRP, LEVEL and ADR combo box items built in
        /// Redraw_GrpLevelAdr_Group. GRP yields 16 items, 16 through 31.
        /// </summary>
        private const int Constr_GRP_Low = 16;
        private const int Constr_GRP_High = 31;
        private const int Constr_LEVEL_Low = 1;
        private const int Constr_LEVEL_High = 4;
        private const int Constr_ADR_Low = 1;
        private const int Constr_ADR_High = 15;
        /// <summary>
        /// ADR value left out of comboBox_ADR, so that list holds 14 entries: 1–6 and 8–15.
        /// </summary>
        private enum Constr_ADR_EXCEPT : int { first = 7, }

        /// <summary>
        /// Команды
        /// </summary>
        public enum eCommands : Byte
        {
            ///<summary> Получить текущие настройки </summary>
            GetSettings = 3,

            ///<summary> Установить настройки </summary>
            SetSettings = 4,
        }

        /// <summary>
        /// Null until the first Connect click. It is replaced by each later Connect click, and
        /// every tick reads it.
        /// </summary>
        protected cthChannel Channel = null;
        /// <summary>
        /// Built in RedrawSettingsGroup, iAmountOut entries each, and indexed in step with the
        /// output bytes of the settings messages.
        /// </summary>
        private ComboBox[] aControls_OUTs = null;
        private Label[] aControls_GPIs = null;
        /// <summary>
        /// Element i is the LEVEL checkbox for bit i of the level byte, so LEVELS1 is 0x01 and
        /// LEVELS4 is 0x08.
        /// </summary>
        private CheckBox[] aControls_Levels = null;

		public Form1() { InitializeComponent(); }
        
        
        /// <summary>
        /// Lists the serial ports present when the form loads. Ports added later do not appear
        /// until the form is reopened.
        /// </summary>
        private void InitConnectionGroup()
        {
            String[] PortNames = System.IO.Ports.SerialPort.GetPortNames();
            for (int i = 0; i < PortNames.Length; i++)
                comboBox_PortName.Items.Add(new cItem<string>(PortNames[i]));
            // Leaves no port chosen, so RedrawConnectionButtons keeps Connect disabled until the
            // user picks one.
            comboBox_PortName.SelectedIndex = -1;
            comboBox_PortName.Text = "Выберите";
        }
        
        /// <summary>
        /// Derives the enabled state of Connect, Disconnect and the port list from the channel
        /// state. An open port allows only Disconnect, and even that is disabled during an
        /// exchange. No channel, or a closed one, allows Connect and port choice.
        /// </summary>
        private void RedrawConnectionButtons()
        {
            bool ENABLE_Connect;
            bool ENABLE_Disconnect;
            bool ENABLE_ComboPort;
            // Если устройство подключено
            if (Channel != null)
                // Если порт открыт
                if (Channel.IsOpen)
                {
                    // Если ведётся обмен с устройством
                    if (IsSending)
                    {
                        ENABLE_Connect = false;
                        ENABLE_Disconnect = false;
                        ENABLE_ComboPort = false;
                    }
                    else
                    {
                        ENABLE_Connect = false;
                        ENABLE_Disconnect = true;
                        ENABLE_ComboPort = false;
                    }
                    
                }
                else
                {
                    ENABLE_Connect = true;
                    ENABLE_Disconnect = false;
                    ENABLE_ComboPort = true;
                }
            else
            {
                ENABLE_Connect = true;
                ENABLE_Disconnect = false;
                ENABLE_ComboPort = true;
            }
            // Если в комбобоксе не выбрали порт
            ENABLE_Connect = (ENABLE_Connect) && (comboBox_PortName.SelectedIndex != -1);
            

            // Each property is assigned only when it changes, because the method runs on every
            // timer tick.
            if (button_Connect.Enabled != ENABLE_Connect)
                button_Connect.Enabled = ENABLE_Connect;

            if (button_Disconnect.Enabled != ENABLE_Disconnect)
                button_Disconnect.Enabled = ENABLE_Disconnect;

            if (comboBox_PortName.Enabled != ENABLE_ComboPort)
                comboBox_PortName.Enabled = ENABLE_ComboPort;


        }

        /// <summary>
        /// Error is tested before IsOpen, so a channel that failed to open shows the error text
        /// rather than "closed".
        /// </summary>
        private void RedrawConnectionLabel()
        {
            String OldString = label_ConnectionStatus.Text;
            String NewString = "";

            if (Channel == null)
                NewString = "[?] Соединение не установлено";
            else
                if (Channel.Error != 0)
                    NewString = "[!] Ошибка открытия порта";
                else
                    if (Channel.IsOpen)
                        NewString = "[+] Порт открыт";
                    else
                        NewString = "[-] Порт закрыт";
            if (OldString != NewString) label_ConnectionStatus.Text = NewString;
        }
        
        // Создаёт котнролы - настройки выхода + состояния входов
        private void RedrawSettingsGroup()
        {
            // Both arrays are sized by iAmountOut. ComposeSettingsMessage encodes outputs only
            // when that count is 3.
            aControls_GPIs = new Label[iAmountOut];
            aControls_OUTs = new ComboBox[iAmountOut];
            Byte[] arBytes = System.Text.Encoding.ASCII.GetBytes("A");

            // Инициализируем и выставляем лейблы  с названиеями входов выходов
            for (int i = 0; i < aControls_GPIs.Length; i++)
            {
                aControls_GPIs[i] = new Label();
                // Appends the ASCII letter offset by i from 'A', giving Dest.A, Dest.B and Dest.C
                // for three outputs.
                aControls_GPIs[i].Text = "Dest." + (new String(System.Text.Encoding.ASCII.GetChars(new byte[] { (byte)(arBytes[0] + i) })));
                aControls_GPIs[i].Top = label_GPIs.Top;
                // Columns start Margin_Hor to the right of the row label and are Tab_Hor apart.
                // With label_GPIs.Left = 6, column 1 sits at 6 + 50 + 100 = 156.
                aControls_GPIs[i].Left = (label_GPIs.Left + Margin_Hor) + (i * Tab_Hor);
                groupBox_Settings.Controls.Add(aControls_GPIs[i]);

                aControls_GPIs[i].AutoSize = true;
            }

            //Инициализируем и выставляем комбобоксы выходов
            for (int i = 0; i < aControls_OUTs.Length; i++)
            {
                aControls_OUTs[i] = new ComboBox();
                aControls_OUTs[i].DropDownStyle = ComboBoxStyle.DropDownList;
                // Every output combo offers 1–64. Each item's text is the decimal value, which
                // DecodeMessage relies on when it sets Text.
                for (int j = 1; j <= 64; j++)
                    aControls_OUTs[i].Items.Add(new cItem<byte>((byte)j));


                aControls_OUTs[i].Top = label_OUTs.Top;
                aControls_OUTs[i].Left = (label_OUTs.Left + Margin_Hor) + (i * Tab_Hor);

                groupBox_Settings.Controls.Add(aControls_OUTs[i]);
                // Half the column spacing, 50 pixels, leaving a gap before the next column.
                aControls_OUTs[i].Width = Tab_Hor / 2;

            }
        }

        private void Redraw_GrpLevelAdr_Group()
        {
            for (int i = Constr_GRP_Low; i <= Constr_GRP_High; i++)
                comboBox_GRP.Items.Add(new cItem<byte>((byte)i));

            for (int i = Constr_LEVEL_Low; i <= Constr_LEVEL_High; i++)
                comboBox_LEVEL.Items.Add(new cItem<byte>((byte)i));


            // Gathers the four designer checkboxes into an array, so the level byte can be packed
            // and unpacked by bit index.
            aControls_Levels = new CheckBox[4];
            aControls_Levels[0] = checkBox_LEVELS1;
            aControls_Levels[1] = checkBox_LEVELS2;
            aControls_Levels[2] = checkBox_LEVELS3;
            aControls_Levels[3] = checkBox_LEVELS4;
            
            for (int i = Constr_ADR_Low; i <= Constr_ADR_High; i++)
                if (i != (int)Constr_ADR_EXCEPT.first)
                    comboBox_ADR.Items.Add(new cItem<byte>((byte)i));
        }

        /// <summary>
        /// Enables the settings buttons and both settings groups only when connected and no
        /// exchange is in progress. Otherwise it disables them all, assigning only on change.
        /// </summary>
        private void Enable_Controls_On_Connection(bool IsConnected)
        {
            if (IsConnected && (!IsSending))
            {
                if (!button_GetSettings.Enabled)
                    button_GetSettings.Enabled = true;
                if (!button_SetSettings.Enabled)
                    button_SetSettings.Enabled = true;

                if (!groupBox_GrpLevelAddr.Enabled)
                    groupBox_GrpLevelAddr.Enabled = true;

                if (!groupBox_Settings.Enabled)
                    groupBox_Settings.Enabled = true;
            }
            else
            {
                if (button_GetSettings.Enabled)
                    button_GetSettings.Enabled = false;
                if (button_SetSettings.Enabled)
                    button_SetSettings.Enabled = false;

                if (groupBox_GrpLevelAddr.Enabled)
                    groupBox_GrpLevelAddr.Enabled = false;

                if (groupBox_Settings.Enabled)
                    groupBox_Settings.Enabled = false;
            }
        }
        
        /// <summary>
        /// Runs once. RedrawSettingsGroup positions its controls from label_GPIs and label_OUTs.
        /// Redraw_GrpLevelAdr_Group fills aControls_Levels, which DecodeMessage and
        /// ComposeSettingsMessage index. The button state comes last, after the port list exists.
        /// </summary>
        void Form1_Load(object sender, EventArgs e)
        {
            RedrawSettingsGroup();
            InitConnectionGroup();
            Redraw_GrpLevelAdr_Group();
            RedrawConnectionButtons();
        }

        void timer_OverAll_Tick(object sender, EventArgs e)
        {
            // Reading the reply first lets a completed exchange clear IsSending before the buttons
            // and controls are redrawn in the same tick.
            CheckDevice();
            RedrawConnectionLabel();
            RedrawConnectionButtons();
            // Losing the connection mid-exchange ends the wait, so the timeout branch below does
            // not fire.
            if (!IsConnected)
                if (IsSending)
                    IsSending = false;
            Enable_Controls_On_Connection(IsConnected);
            if (IsSending)
            {
                TimeInSending = DateTime.Now - SendTime;
                // The cancel button, progress bar and spinner appear only after an exchange has
                // run for more than 1000 ms.
                if (TimeInSending > TimeSpan.FromMilliseconds(1000))
                {

                    if (!button_CancelSending.Visible)
                        button_CancelSending.Visible = true;

                    if (!progressBar1.Visible)
                        progressBar1.Visible = true;

                    if (!label_Sending.Visible)
                        label_Sending.Visible = true;
                }


                String Progress = "";
                // Steps the spinner every 150 ms through four characters. At 450 ms, 450 / 150 = 3
                // gives the backslash; at 700 ms, 4.67 % 4 truncates to 0, giving the bar.
                switch ((int)((TimeInSending.TotalMilliseconds / 150) % 4))
                {
                    case 0:
                        Progress = @"|";
                        break;
                    case 1:
                        Progress = @"/";
                        break;
                    case 2:
                        Progress = @"-";
                        break;
                    case 3:
                        Progress = @"\";
                        break;
                    default:
                        break;

                }
                label_Sending.Text = "Передача [" + Progress + "]";
    

                // Progress is the elapsed share of Send_TimeOut as a percentage, so 2500 ms of
                // 5000 ms gives 50.
                if (TimeInSending < Send_TimeOut)
                    progressBar1.Value = (int)((TimeInSending.TotalMilliseconds / Send_TimeOut.TotalMilliseconds) * 100.0f);
                else
                {
                    IsSending = false;
                    // Makes IsConnected false, which disables the settings controls and stops the
                    // automatic fetch until Connect is clicked again or a reply is decoded.
                    IsConnectError = true;
                    MessageBox.Show("Устройство не отвечает. Пожалуйста, проверьте соединение.");
                }

            }
            else
            {
                if (progressBar1.Visible)
                    progressBar1.Visible = false;

                if (label_Sending.Visible)
                    label_Sending.Visible = false;

                if (button_CancelSending.Visible)
                    button_CancelSending.Visible = false;

                // While connected, idle and not yet synchronized, each tick sends a GetSettings
                // request. IsSending then blocks repeats until that exchange ends.
                if (IsConnected && !Synchronized)
                    button_GetSettings_Click(this, new EventArgs());
            }
        }

        private void CheckDevice()
        {
            if (Channel == null) return;

            // The read happens even when no request is pending, so replies arriving then are
            // consumed and dropped by the check below.
            cMessage MesIn = Channel.Read();

            if (MesIn == null) return;
            if (!IsSending) return;
            // Any reply ends the wait, even one that DecodeMessage does not recognise. It ends
            // before decoding, so a request that DecodeMessage sends again waits for its reply.
            IsSending = false;
            DecodeMessage(MesIn);
        }

        /// <summary>
        /// The first byte is matched against the command values of eCommands, and any reply clears
        /// IsConnectError. A GetSettings reply fills the controls only with subcode 0x16 and
        /// exactly 9 bytes: outputs at 2–4, GRP at 6, the level mask at 7 and ADR at 8. Byte 5 is
        /// not read.
        /// </summary>
        private void DecodeMessage(cMessage Input)
        {
            Byte[] arData = Input.ToByteArray();
            IsConnectError = false;
            switch (arData[0])
            {
                case 0x03:
                    switch (arData[1])
                    {
                        case 0x16:
                            if (arData.Length == 9)
                            {
                                for (int i = 0; i < iAmountOut; i++)
                                    aControls_OUTs[i].Text = arData[2 + i].ToString(); ;
                                comboBox_GRP.Text = arData[6].ToString();
                                for (int i = 0; i < aControls_Levels.Length; i++)
                                    aControls_Levels[i].Checked = ((arData[7] & (0x01 << i)) != 0x00);
                                comboBox_ADR.Text = arData[8].ToString();

                                // Stops the tick's automatic GetSettings. Synchronized is cleared
                                // again only by Disconnect.
                                Synchronized = true;
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case 0x04:
                    // A second byte of 0x00 reports success. Any other value triggers a fresh
                    // GetSettings so the controls show what the device actually holds.
                    if (arData[1] == 0x00)
                    {
                        IsSending = false;
                        MessageBox.Show("Настройки успешно установлены");
                    }
                    else
                    {
                        MessageBox.Show("Произошла ошибка при установке параметров. Настройка не была произведена. \n\r Загружаю текущие настройки устройства...");
                        button_GetSettings_Click(this, new EventArgs());
                    }
                    break;


                default:
                    break;
            }
        }

        /// <summary>
        /// Stops any previous channel before building a new one on the selected port. The port name
        /// comes from the selected cItem's text.
        /// </summary>
        private void button_Connect_Click(object sender, EventArgs e)
        {
            if (Channel != null)
                Channel.Stop();
            // A new connection starts without the previous one's timeout.
            IsConnectError = false;

            Channel = new cthChannel(new cHardwarePort_COM(new string[] {
                                                comboBox_PortName.SelectedItem.ToString(),
                                                BaudRate.ToString() }),
                                     new cProtocolFund_5566())
            {
                ActLogic = cthChannel.eTypesActLogic.TransactionLike,
                ActSequence = cthChannel.eTypesActSequence.WriteThenRead,
                Connection = cthChannel.eTypesConnection.Permanent,
                WriteSeq = cthChannel.eTypesWriteSequence.OneByOne,
            };

            Channel.Launch();

            

        }

        private void button_Disconnect_Click(object sender, EventArgs e)
        {
            if (Channel != null)
                Channel.Stop();
            // Cleared so that the next connection fetches the device settings automatically.
            Synchronized = false;
        }

        /// <summary>
        /// Sends the single-byte GetSettings request. Setting IsSending restarts the timeout clock
        /// through its setter.
        /// </summary>
        private void button_GetSettings_Click(object sender, EventArgs e)
        {
            Channel.Write
            (
                new cMessage(new Byte[]
                {
                    (byte)eCommands.GetSettings,
                }
                ));
            IsSending = true;
            
        }

        /// <summary>
        /// Feeds a fixed 9-byte 0x03/0x16 reply straight to DecodeMessage, filling the controls
        /// without a port.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            DecodeMessage(new cMessage(new byte[] { 0x03, 0x16, 0x03, 0x02, 0x01, 0x63, 0x11, 0x01, 0x0f }));
        }

        /// <summary>
        /// The message is written only when every field validates. On failure the user has already
        /// seen a message box and nothing is sent.
        /// </summary>
        private void button_SetSettings_Click(object sender, EventArgs e)
        {
            cMessage MesOut;
            if (ComposeSettingsMessage(out MesOut))
            {
                Channel.Write(MesOut);
                IsSending = true;
            }
        }
        
        // Возвращает true, если удалось составить сообщение
        private bool ComposeSettingsMessage(out cMessage MesOut)
        {
            // Every check runs before the result is used, so all missing fields count, though one
            // message box covers them.
            bool bResult = true;

            if (comboBox_ADR.SelectedIndex == -1)
                bResult = false;
            if (comboBox_GRP.SelectedIndex == -1)
                bResult = false;

            bool bSomethingChecked = false;
            for (int i = 0; i < aControls_Levels.Length; i++)
                if (aControls_Levels[i].Checked) bSomethingChecked = true;

            if (!bSomethingChecked)
                bResult = false;

            for (int i = 0; i < aControls_OUTs.GetLength(0); i++)
                if (aControls_OUTs[i].SelectedIndex == -1)
                {
                    bResult = false;
                    break;
                }

            if (!bResult)
            {
                MessageBox.Show("Пожалуйста заполните все поля конфигурации прежде чем нажать кнопку \"Задать\"");
                // Dummy value to satisfy the out parameter. The caller does not send it when false
                // is returned.
                MesOut = new cMessage(new Byte[1]);
                return false;
            }

            List<Byte> List_MesArgs = new List<Byte>();
            List_MesArgs.Add((byte)eCommands.SetSettings);
            // For three outputs it builds the same 9-byte layout that DecodeMessage reads:
            // command, 0x16, three outputs, 0x00, GRP, level mask, ADR. Any other count sends only
            // the command byte.
            switch (iAmountOut)
            {
                case 3:
                    List_MesArgs.Add(0x16);
                    for (int i = 0; i < iAmountOut; i++)
                        List_MesArgs.Add((aControls_OUTs[i].SelectedItem as cItem<byte>).value);

                    List_MesArgs.Add(0x00);
                    List_MesArgs.Add((comboBox_GRP.SelectedItem as cItem<byte>).value);
                    Byte bitsLevels = 0x00;
                    for (int i = 0; i < aControls_Levels.Length; i++)
                        if (aControls_Levels[i].Checked) bitsLevels |= (Byte)(0x01 << i);

                    List_MesArgs.Add(bitsLevels);
                    List_MesArgs.Add((comboBox_ADR.SelectedItem as cItem<byte>).value);



                    break;
                default:
                    break;
            }
            
            MesOut = new cMessage(List_MesArgs.ToArray());
            return true;
        }
        
        /// <summary>
        /// Ends the wait locally. The next tick hides the progress controls, and a late reply is
        /// discarded by CheckDevice because IsSending is false.
        /// </summary>
        void button_CancelSending_Click(object sender, EventArgs e)
        {
            IsSending = false;
        }

    }
}
