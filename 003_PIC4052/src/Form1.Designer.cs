using System.Windows.Forms;

namespace PIC4052
{
	partial class Form1
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Windows Forms Designer generated code
		
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label_GPIs = new System.Windows.Forms.Label();
            this.label_OUTs = new System.Windows.Forms.Label();
            this.groupBox_Connections = new System.Windows.Forms.GroupBox();
            this.button_Disconnect = new System.Windows.Forms.Button();
            this.button_Connect = new System.Windows.Forms.Button();
            this.label_ConnectionStatus = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox_PortName = new System.Windows.Forms.ComboBox();
            this.groupBox_Settings = new System.Windows.Forms.GroupBox();
            this.timer_OverAll = new System.Windows.Forms.Timer(this.components);
            this.groupBox_GrpLevelAddr = new System.Windows.Forms.GroupBox();
            this.checkBox_LEVELS4 = new CheckBox();
            this.checkBox_LEVELS3 = new CheckBox();
            this.checkBox_LEVELS2 = new CheckBox();
            this.checkBox_LEVELS1 = new CheckBox();
            this.label_Title_ADR = new System.Windows.Forms.Label();
            this.comboBox_ADR = new System.Windows.Forms.ComboBox();
            this.label_Title_LEVEL = new System.Windows.Forms.Label();
            this.comboBox_LEVEL = new System.Windows.Forms.ComboBox();
            this.label_Titile_GRP = new System.Windows.Forms.Label();
            this.comboBox_GRP = new System.Windows.Forms.ComboBox();
            this.button_GetSettings = new System.Windows.Forms.Button();
            this.button_SetSettings = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label_Sending = new System.Windows.Forms.Label();
            this.button_CancelSending = new System.Windows.Forms.Button();
            this.groupBox_Connections.SuspendLayout();
            this.groupBox_Settings.SuspendLayout();
            this.groupBox_GrpLevelAddr.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_GPIs
            // 
            this.label_GPIs.AutoSize = true;
            this.label_GPIs.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label_GPIs.Location = new System.Drawing.Point(6, 37);
            this.label_GPIs.Name = "label_GPIs";
            this.label_GPIs.Size = new System.Drawing.Size(40, 16);
            this.label_GPIs.TabIndex = 0;
            this.label_GPIs.Text = "GPIs";
            this.label_GPIs.Visible = false;
            // 
            // label_OUTs
            // 
            this.label_OUTs.AutoSize = true;
            this.label_OUTs.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label_OUTs.Location = new System.Drawing.Point(6, 72);
            this.label_OUTs.Name = "label_OUTs";
            this.label_OUTs.Size = new System.Drawing.Size(40, 16);
            this.label_OUTs.TabIndex = 1;
            this.label_OUTs.Text = "OUTs";
            // 
            // groupBox_Connections
            // 
            this.groupBox_Connections.Controls.Add(this.button_Disconnect);
            this.groupBox_Connections.Controls.Add(this.button_Connect);
            this.groupBox_Connections.Controls.Add(this.label_ConnectionStatus);
            this.groupBox_Connections.Controls.Add(this.label1);
            this.groupBox_Connections.Controls.Add(this.comboBox_PortName);
            this.groupBox_Connections.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBox_Connections.Location = new System.Drawing.Point(12, 12);
            this.groupBox_Connections.Name = "groupBox_Connections";
            this.groupBox_Connections.Size = new System.Drawing.Size(355, 81);
            this.groupBox_Connections.TabIndex = 2;
            this.groupBox_Connections.TabStop = false;
            this.groupBox_Connections.Text = "Соединение";
            // 
            // button_Disconnect
            // 
            this.button_Disconnect.Location = new System.Drawing.Point(241, 25);
            this.button_Disconnect.Name = "button_Disconnect";
            this.button_Disconnect.Size = new System.Drawing.Size(105, 23);
            this.button_Disconnect.TabIndex = 4;
            this.button_Disconnect.Text = "Рассоединиться";
            this.button_Disconnect.UseVisualStyleBackColor = true;
            this.button_Disconnect.Click += new System.EventHandler(this.button_Disconnect_Click);
            // 
            // button_Connect
            // 
            this.button_Connect.Location = new System.Drawing.Point(130, 25);
            this.button_Connect.Name = "button_Connect";
            this.button_Connect.Size = new System.Drawing.Size(105, 23);
            this.button_Connect.TabIndex = 3;
            this.button_Connect.Text = "Соединиться";
            this.button_Connect.UseVisualStyleBackColor = true;
            this.button_Connect.Click += new System.EventHandler(this.button_Connect_Click);
            // 
            // label_ConnectionStatus
            // 
            this.label_ConnectionStatus.AutoSize = true;
            this.label_ConnectionStatus.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label_ConnectionStatus.Location = new System.Drawing.Point(6, 57);
            this.label_ConnectionStatus.Name = "label_ConnectionStatus";
            this.label_ConnectionStatus.Size = new System.Drawing.Size(161, 14);
            this.label_ConnectionStatus.TabIndex = 1;
            this.label_ConnectionStatus.Text = "Соединение отсутствует";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 14);
            this.label1.TabIndex = 2;
            this.label1.Text = "Порт";
            // 
            // comboBox_PortName
            // 
            this.comboBox_PortName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_PortName.FormattingEnabled = true;
            this.comboBox_PortName.Location = new System.Drawing.Point(44, 26);
            this.comboBox_PortName.Name = "comboBox_PortName";
            this.comboBox_PortName.Size = new System.Drawing.Size(80, 22);
            this.comboBox_PortName.TabIndex = 0;
            // 
            // groupBox_Settings
            // 
            this.groupBox_Settings.AutoSize = true;
            this.groupBox_Settings.Controls.Add(this.label_OUTs);
            this.groupBox_Settings.Controls.Add(this.label_GPIs);
            this.groupBox_Settings.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBox_Settings.Location = new System.Drawing.Point(12, 174);
            this.groupBox_Settings.Name = "groupBox_Settings";
            this.groupBox_Settings.Size = new System.Drawing.Size(355, 111);
            this.groupBox_Settings.TabIndex = 3;
            this.groupBox_Settings.TabStop = false;
            this.groupBox_Settings.Text = "Управление";
            // 
            // timer_OverAll
            // 
            this.timer_OverAll.Enabled = true;
            this.timer_OverAll.Tick += new System.EventHandler(this.timer_OverAll_Tick);
            // 
            // groupBox_GrpLevelAddr
            // 
            this.groupBox_GrpLevelAddr.Controls.Add(this.checkBox_LEVELS4);
            this.groupBox_GrpLevelAddr.Controls.Add(this.checkBox_LEVELS3);
            this.groupBox_GrpLevelAddr.Controls.Add(this.checkBox_LEVELS2);
            this.groupBox_GrpLevelAddr.Controls.Add(this.checkBox_LEVELS1);
            this.groupBox_GrpLevelAddr.Controls.Add(this.label_Title_ADR);
            this.groupBox_GrpLevelAddr.Controls.Add(this.comboBox_ADR);
            this.groupBox_GrpLevelAddr.Controls.Add(this.label_Title_LEVEL);
            this.groupBox_GrpLevelAddr.Controls.Add(this.comboBox_LEVEL);
            this.groupBox_GrpLevelAddr.Controls.Add(this.label_Titile_GRP);
            this.groupBox_GrpLevelAddr.Controls.Add(this.comboBox_GRP);
            this.groupBox_GrpLevelAddr.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBox_GrpLevelAddr.Location = new System.Drawing.Point(12, 99);
            this.groupBox_GrpLevelAddr.Name = "groupBox_GrpLevelAddr";
            this.groupBox_GrpLevelAddr.Size = new System.Drawing.Size(355, 69);
            this.groupBox_GrpLevelAddr.TabIndex = 4;
            this.groupBox_GrpLevelAddr.TabStop = false;
            this.groupBox_GrpLevelAddr.Text = "Параметры устройства";
            // 
            // checkBox_LEVELS4
            // 
            this.checkBox_LEVELS4.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBox_LEVELS4.AutoSize = true;
            this.checkBox_LEVELS4.Font = new System.Drawing.Font("Courier New", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBox_LEVELS4.Location = new System.Drawing.Point(166, 33);
            this.checkBox_LEVELS4.Margin = new System.Windows.Forms.Padding(0);
            this.checkBox_LEVELS4.Name = "checkBox_LEVELS4";
            this.checkBox_LEVELS4.Size = new System.Drawing.Size(21, 22);
            this.checkBox_LEVELS4.TabIndex = 11;
            this.checkBox_LEVELS4.Text = "4";
            this.checkBox_LEVELS4.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.checkBox_LEVELS4.UseVisualStyleBackColor = true;
            // 
            // checkBox_LEVELS3
            // 
            this.checkBox_LEVELS3.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBox_LEVELS3.AutoSize = true;
            this.checkBox_LEVELS3.Font = new System.Drawing.Font("Courier New", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBox_LEVELS3.Location = new System.Drawing.Point(145, 33);
            this.checkBox_LEVELS3.Margin = new System.Windows.Forms.Padding(0);
            this.checkBox_LEVELS3.Name = "checkBox_LEVELS3";
            this.checkBox_LEVELS3.Size = new System.Drawing.Size(21, 22);
            this.checkBox_LEVELS3.TabIndex = 10;
            this.checkBox_LEVELS3.Text = "3";
            this.checkBox_LEVELS3.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.checkBox_LEVELS3.UseVisualStyleBackColor = true;
            // 
            // checkBox_LEVELS2
            // 
            this.checkBox_LEVELS2.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBox_LEVELS2.AutoSize = true;
            this.checkBox_LEVELS2.Font = new System.Drawing.Font("Courier New", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBox_LEVELS2.Location = new System.Drawing.Point(124, 33);
            this.checkBox_LEVELS2.Margin = new System.Windows.Forms.Padding(0);
            this.checkBox_LEVELS2.Name = "checkBox_LEVELS2";
            this.checkBox_LEVELS2.Size = new System.Drawing.Size(21, 22);
            this.checkBox_LEVELS2.TabIndex = 9;
            this.checkBox_LEVELS2.Text = "2";
            this.checkBox_LEVELS2.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.checkBox_LEVELS2.UseVisualStyleBackColor = true;
            // 
            // checkBox_LEVELS1
            // 
            this.checkBox_LEVELS1.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBox_LEVELS1.AutoSize = true;
            this.checkBox_LEVELS1.Font = new System.Drawing.Font("Courier New", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkBox_LEVELS1.Location = new System.Drawing.Point(103, 33);
            this.checkBox_LEVELS1.Margin = new System.Windows.Forms.Padding(0);
            this.checkBox_LEVELS1.Name = "checkBox_LEVELS1";
            this.checkBox_LEVELS1.Size = new System.Drawing.Size(21, 22);
            this.checkBox_LEVELS1.TabIndex = 8;
            this.checkBox_LEVELS1.Text = "1";
            this.checkBox_LEVELS1.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.checkBox_LEVELS1.UseVisualStyleBackColor = true;
            // 
            // label_Title_ADR
            // 
            this.label_Title_ADR.AutoSize = true;
            this.label_Title_ADR.Location = new System.Drawing.Point(194, 16);
            this.label_Title_ADR.Name = "label_Title_ADR";
            this.label_Title_ADR.Size = new System.Drawing.Size(28, 14);
            this.label_Title_ADR.TabIndex = 7;
            this.label_Title_ADR.Text = "ADR";
            // 
            // comboBox_ADR
            // 
            this.comboBox_ADR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ADR.FormattingEnabled = true;
            this.comboBox_ADR.Location = new System.Drawing.Point(197, 33);
            this.comboBox_ADR.Name = "comboBox_ADR";
            this.comboBox_ADR.Size = new System.Drawing.Size(88, 22);
            this.comboBox_ADR.TabIndex = 6;
            // 
            // label_Title_LEVEL
            // 
            this.label_Title_LEVEL.AutoSize = true;
            this.label_Title_LEVEL.Location = new System.Drawing.Point(100, 16);
            this.label_Title_LEVEL.Name = "label_Title_LEVEL";
            this.label_Title_LEVEL.Size = new System.Drawing.Size(42, 14);
            this.label_Title_LEVEL.TabIndex = 5;
            this.label_Title_LEVEL.Text = "LEVEL";
            // 
            // comboBox_LEVEL
            // 
            this.comboBox_LEVEL.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_LEVEL.FormattingEnabled = true;
            this.comboBox_LEVEL.Location = new System.Drawing.Point(291, 33);
            this.comboBox_LEVEL.Name = "comboBox_LEVEL";
            this.comboBox_LEVEL.Size = new System.Drawing.Size(88, 22);
            this.comboBox_LEVEL.TabIndex = 4;
            this.comboBox_LEVEL.Visible = false;
            // 
            // label_Titile_GRP
            // 
            this.label_Titile_GRP.AutoSize = true;
            this.label_Titile_GRP.Location = new System.Drawing.Point(6, 16);
            this.label_Titile_GRP.Name = "label_Titile_GRP";
            this.label_Titile_GRP.Size = new System.Drawing.Size(28, 14);
            this.label_Titile_GRP.TabIndex = 3;
            this.label_Titile_GRP.Text = "GRP";
            // 
            // comboBox_GRP
            // 
            this.comboBox_GRP.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_GRP.FormattingEnabled = true;
            this.comboBox_GRP.Location = new System.Drawing.Point(9, 33);
            this.comboBox_GRP.Name = "comboBox_GRP";
            this.comboBox_GRP.Size = new System.Drawing.Size(88, 22);
            this.comboBox_GRP.TabIndex = 0;
            // 
            // button_GetSettings
            // 
            this.button_GetSettings.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.button_GetSettings.Location = new System.Drawing.Point(379, 21);
            this.button_GetSettings.Name = "button_GetSettings";
            this.button_GetSettings.Size = new System.Drawing.Size(84, 23);
            this.button_GetSettings.TabIndex = 5;
            this.button_GetSettings.Text = "Получить";
            this.button_GetSettings.UseVisualStyleBackColor = true;
            this.button_GetSettings.Click += new System.EventHandler(this.button_GetSettings_Click);
            // 
            // button_SetSettings
            // 
            this.button_SetSettings.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.button_SetSettings.Location = new System.Drawing.Point(379, 50);
            this.button_SetSettings.Name = "button_SetSettings";
            this.button_SetSettings.Size = new System.Drawing.Size(84, 23);
            this.button_SetSettings.TabIndex = 6;
            this.button_SetSettings.Text = "Задать";
            this.button_SetSettings.UseVisualStyleBackColor = true;
            this.button_SetSettings.Click += new System.EventHandler(this.button_SetSettings_Click);
            // 
            // button1
            // 
            this.button1.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.button1.Location = new System.Drawing.Point(379, 255);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(84, 23);
            this.button1.TabIndex = 7;
            this.button1.Text = "test";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 291);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(355, 19);
            this.progressBar1.TabIndex = 8;
            this.progressBar1.Visible = false;
            // 
            // label_Sending
            // 
            this.label_Sending.AutoSize = true;
            this.label_Sending.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label_Sending.Location = new System.Drawing.Point(376, 79);
            this.label_Sending.Name = "label_Sending";
            this.label_Sending.Size = new System.Drawing.Size(63, 14);
            this.label_Sending.TabIndex = 5;
            this.label_Sending.Text = "Передача";
            this.label_Sending.Visible = false;
            // 
            // button_CancelSending
            // 
            this.button_CancelSending.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.button_CancelSending.Location = new System.Drawing.Point(379, 99);
            this.button_CancelSending.Name = "button_CancelSending";
            this.button_CancelSending.Size = new System.Drawing.Size(84, 23);
            this.button_CancelSending.TabIndex = 9;
            this.button_CancelSending.Text = "Отменить";
            this.button_CancelSending.UseVisualStyleBackColor = true;
            this.button_CancelSending.Click += new System.EventHandler(this.button_CancelSending_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(475, 314);
            this.Controls.Add(this.button_CancelSending);
            this.Controls.Add(this.label_Sending);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button_SetSettings);
            this.Controls.Add(this.button_GetSettings);
            this.Controls.Add(this.groupBox_GrpLevelAddr);
            this.Controls.Add(this.groupBox_Settings);
            this.Controls.Add(this.groupBox_Connections);
            this.Name = "Form1";
            this.Text = "PIC - 4052";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.groupBox_Connections.ResumeLayout(false);
            this.groupBox_Connections.PerformLayout();
            this.groupBox_Settings.ResumeLayout(false);
            this.groupBox_Settings.PerformLayout();
            this.groupBox_GrpLevelAddr.ResumeLayout(false);
            this.groupBox_GrpLevelAddr.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		
		#endregion

        private Label label_GPIs;
        private Label label_OUTs;
        private GroupBox groupBox_Connections;
        private GroupBox groupBox_Settings;
        private Label label_ConnectionStatus;
        private ComboBox comboBox_PortName;
        private Button button_Disconnect;
        private Button button_Connect;
        private Label label1;
        private Timer timer_OverAll;
        private GroupBox groupBox_GrpLevelAddr;
        private Button button_GetSettings;
        private Button button_SetSettings;
        private Label label_Title_ADR;
        private ComboBox comboBox_ADR;
        private Label label_Title_LEVEL;
        private ComboBox comboBox_LEVEL;
        private Label label_Titile_GRP;
        private ComboBox comboBox_GRP;
        private Button button1;
        private Label label_Sending;
        private ProgressBar progressBar1;
        private Button button_CancelSending;
        private CheckBox checkBox_LEVELS4;
        private CheckBox checkBox_LEVELS3;
        private CheckBox checkBox_LEVELS2;
        private CheckBox checkBox_LEVELS1;
	}
}
