namespace clawdbot_installer
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button buttonInstallClawdbot;
        private System.Windows.Forms.Button buttonInstallDingTalk;
        private System.Windows.Forms.Button buttonInstallFeishu;
        private System.Windows.Forms.Button buttonStartService;
        private System.Windows.Forms.TextBox textBoxOutput;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label linkLabelTitle;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonInstallClawdbot = new System.Windows.Forms.Button();
            this.buttonInstallDingTalk = new System.Windows.Forms.Button();
            this.buttonInstallFeishu = new System.Windows.Forms.Button();
            this.buttonStartService = new System.Windows.Forms.Button();
            this.textBoxOutput = new System.Windows.Forms.TextBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.linkLabelTitle = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.Controls.Add(this.buttonInstallClawdbot, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonInstallDingTalk, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonInstallFeishu, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonStartService, 3, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 101);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(784, 55);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // buttonInstallClawdbot
            // 
            this.buttonInstallClawdbot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonInstallClawdbot.Location = new System.Drawing.Point(10, 9);
            this.buttonInstallClawdbot.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.buttonInstallClawdbot.Name = "buttonInstallClawdbot";
            this.buttonInstallClawdbot.Size = new System.Drawing.Size(176, 37);
            this.buttonInstallClawdbot.TabIndex = 0;
            this.buttonInstallClawdbot.Text = "安装clawdbot";
            this.buttonInstallClawdbot.UseVisualStyleBackColor = true;
            // 
            // buttonInstallDingTalk
            // 
            this.buttonInstallDingTalk.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonInstallDingTalk.Location = new System.Drawing.Point(206, 9);
            this.buttonInstallDingTalk.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.buttonInstallDingTalk.Name = "buttonInstallDingTalk";
            this.buttonInstallDingTalk.Size = new System.Drawing.Size(176, 37);
            this.buttonInstallDingTalk.TabIndex = 1;
            this.buttonInstallDingTalk.Text = "安装钉钉插件";
            this.buttonInstallDingTalk.UseVisualStyleBackColor = true;
            // 
            // buttonInstallFeishu
            // 
            this.buttonInstallFeishu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonInstallFeishu.Location = new System.Drawing.Point(402, 9);
            this.buttonInstallFeishu.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.buttonInstallFeishu.Name = "buttonInstallFeishu";
            this.buttonInstallFeishu.Size = new System.Drawing.Size(176, 37);
            this.buttonInstallFeishu.TabIndex = 2;
            this.buttonInstallFeishu.Text = "安装飞书插件";
            this.buttonInstallFeishu.UseVisualStyleBackColor = true;
            // 
            // buttonStartService
            // 
            this.buttonStartService.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonStartService.Location = new System.Drawing.Point(598, 9);
            this.buttonStartService.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.buttonStartService.Name = "buttonStartService";
            this.buttonStartService.Size = new System.Drawing.Size(176, 37);
            this.buttonStartService.TabIndex = 3;
            this.buttonStartService.Text = "启动服务";
            this.buttonStartService.UseVisualStyleBackColor = true;
            // 
            // textBoxOutput
            // 
            this.textBoxOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxOutput.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxOutput.Location = new System.Drawing.Point(0, 156);
            this.textBoxOutput.Multiline = true;
            this.textBoxOutput.Name = "textBoxOutput";
            this.textBoxOutput.ReadOnly = true;
            this.textBoxOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxOutput.Size = new System.Drawing.Size(784, 295);
            this.textBoxOutput.TabIndex = 1;
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(0, 451);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(784, 21);
            this.progressBar.TabIndex = 2;
            // 
            // linkLabelTitle
            // 
            this.linkLabelTitle.Cursor = System.Windows.Forms.Cursors.Hand;
            this.linkLabelTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.linkLabelTitle.Font = new System.Drawing.Font("Microsoft YaHei UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.linkLabelTitle.ForeColor = System.Drawing.Color.Red;
            this.linkLabelTitle.Location = new System.Drawing.Point(0, 0);
            this.linkLabelTitle.Name = "linkLabelTitle";
            this.linkLabelTitle.Size = new System.Drawing.Size(784, 101);
            this.linkLabelTitle.TabIndex = 3;
            this.linkLabelTitle.Text = "比邮件合并更高效的批量填充插件\r\n抖音、小红书：【示例账号】\r\n安装链接：https://plugin.example\r\n";
            this.linkLabelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 472);
            this.Controls.Add(this.textBoxOutput);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.linkLabelTitle);
            this.Name = "Form1";
            this.Text = "Clawdbot Installer";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
