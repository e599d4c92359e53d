using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace ExtratorCustomizados
{
    partial class FormMain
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.gbLogin = new System.Windows.Forms.GroupBox();
            this.rbOracle = new System.Windows.Forms.RadioButton();
            this.rbSqlServer = new System.Windows.Forms.RadioButton();
            this.btnConnect = new System.Windows.Forms.Button();
            this.tbSenha = new System.Windows.Forms.TextBox();
            this.lblSenhaBancoDados = new System.Windows.Forms.Label();
            this.tbUsuario = new System.Windows.Forms.TextBox();
            this.lblUsuarioBancoDados = new System.Windows.Forms.Label();
            this.tbBase = new System.Windows.Forms.TextBox();
            this.lblServidorBaseDados = new System.Windows.Forms.Label();
            this.tbServidor = new System.Windows.Forms.TextBox();
            this.lblServidorBancoDados = new System.Windows.Forms.Label();
            this.fbdDestino = new System.Windows.Forms.FolderBrowserDialog();
            this.tbDestino = new System.Windows.Forms.TextBox();
            this.btnFolder = new System.Windows.Forms.Button();
            this.gbDestino = new System.Windows.Forms.GroupBox();
            this.gbExecute = new System.Windows.Forms.GroupBox();
            this.rtbLog = new System.Windows.Forms.RichTextBox();
            this.lblPercent = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblTime = new System.Windows.Forms.Label();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.gbLogin.SuspendLayout();
            this.gbDestino.SuspendLayout();
            this.gbExecute.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbLogin
            // 
            this.gbLogin.Controls.Add(this.rbOracle);
            this.gbLogin.Controls.Add(this.rbSqlServer);
            this.gbLogin.Controls.Add(this.btnConnect);
            this.gbLogin.Controls.Add(this.tbSenha);
            this.gbLogin.Controls.Add(this.lblSenhaBancoDados);
            this.gbLogin.Controls.Add(this.tbUsuario);
            this.gbLogin.Controls.Add(this.lblUsuarioBancoDados);
            this.gbLogin.Controls.Add(this.tbBase);
            this.gbLogin.Controls.Add(this.lblServidorBaseDados);
            this.gbLogin.Controls.Add(this.tbServidor);
            this.gbLogin.Controls.Add(this.lblServidorBancoDados);
            this.gbLogin.Location = new System.Drawing.Point(7, 7);
            this.gbLogin.Name = "gbLogin";
            this.gbLogin.Size = new System.Drawing.Size(821, 108);
            this.gbLogin.TabIndex = 0;
            this.gbLogin.TabStop = false;
            this.gbLogin.Text = "Login ao Banco de Dados";
            // 
            // rbOracle
            // 
            this.rbOracle.AutoSize = true;
            this.rbOracle.Location = new System.Drawing.Point(122, 20);
            this.rbOracle.Name = "rbOracle";
            this.rbOracle.Size = new System.Drawing.Size(68, 17);
            this.rbOracle.TabIndex = 9;
            this.rbOracle.Text = "ORACLE";
            this.rbOracle.UseVisualStyleBackColor = true;
            this.rbOracle.CheckedChanged += new System.EventHandler(this.rbDBType_CheckedChanged);
            // 
            // rbSqlServer
            // 
            this.rbSqlServer.AutoSize = true;
            this.rbSqlServer.Location = new System.Drawing.Point(10, 20);
            this.rbSqlServer.Name = "rbSqlServer";
            this.rbSqlServer.Size = new System.Drawing.Size(93, 17);
            this.rbSqlServer.TabIndex = 1;
            this.rbSqlServer.Text = "SQL SERVER";
            this.rbSqlServer.UseVisualStyleBackColor = true;
            this.rbSqlServer.CheckedChanged += new System.EventHandler(this.rbDBType_CheckedChanged);
            // 
            // btnConnect
            // 
            this.btnConnect.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnConnect.Enabled = false;
            this.btnConnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnConnect.Image = ((System.Drawing.Image)(resources.GetObject("btnConnect.Image")));
            this.btnConnect.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnConnect.Location = new System.Drawing.Point(569, 8);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(244, 97);
            this.btnConnect.TabIndex = 8;
            this.btnConnect.Text = "Conectar";
            this.btnConnect.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnConnect.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // tbSenha
            // 
            this.tbSenha.Enabled = false;
            this.tbSenha.Location = new System.Drawing.Point(356, 79);
            this.tbSenha.Name = "tbSenha";
            this.tbSenha.PasswordChar = '*';
            this.tbSenha.Size = new System.Drawing.Size(200, 20);
            this.tbSenha.TabIndex = 7;
            // 
            // lblSenhaBancoDados
            // 
            this.lblSenhaBancoDados.AutoSize = true;
            this.lblSenhaBancoDados.Location = new System.Drawing.Point(309, 82);
            this.lblSenhaBancoDados.Name = "lblSenhaBancoDados";
            this.lblSenhaBancoDados.Size = new System.Drawing.Size(41, 13);
            this.lblSenhaBancoDados.TabIndex = 6;
            this.lblSenhaBancoDados.Text = "Senha:";
            // 
            // tbUsuario
            // 
            this.tbUsuario.Enabled = false;
            this.tbUsuario.Location = new System.Drawing.Point(356, 47);
            this.tbUsuario.Name = "tbUsuario";
            this.tbUsuario.Size = new System.Drawing.Size(200, 20);
            this.tbUsuario.TabIndex = 5;
            // 
            // lblUsuarioBancoDados
            // 
            this.lblUsuarioBancoDados.AutoSize = true;
            this.lblUsuarioBancoDados.Location = new System.Drawing.Point(304, 50);
            this.lblUsuarioBancoDados.Name = "lblUsuarioBancoDados";
            this.lblUsuarioBancoDados.Size = new System.Drawing.Size(46, 13);
            this.lblUsuarioBancoDados.TabIndex = 4;
            this.lblUsuarioBancoDados.Text = "Usuário:";
            // 
            // tbBase
            // 
            this.tbBase.Location = new System.Drawing.Point(96, 77);
            this.tbBase.Name = "tbBase";
            this.tbBase.Size = new System.Drawing.Size(200, 20);
            this.tbBase.TabIndex = 3;
            this.tbBase.Visible = false;
            // 
            // lblServidorBaseDados
            // 
            this.lblServidorBaseDados.AutoSize = true;
            this.lblServidorBaseDados.Location = new System.Drawing.Point(7, 80);
            this.lblServidorBaseDados.Name = "lblServidorBaseDados";
            this.lblServidorBaseDados.Size = new System.Drawing.Size(83, 13);
            this.lblServidorBaseDados.TabIndex = 2;
            this.lblServidorBaseDados.Text = "Base de Dados:";
            this.lblServidorBaseDados.Visible = false;
            // 
            // tbServidor
            // 
            this.tbServidor.Enabled = false;
            this.tbServidor.Location = new System.Drawing.Point(96, 47);
            this.tbServidor.Name = "tbServidor";
            this.tbServidor.Size = new System.Drawing.Size(200, 20);
            this.tbServidor.TabIndex = 1;
            // 
            // lblServidorBancoDados
            // 
            this.lblServidorBancoDados.AutoSize = true;
            this.lblServidorBancoDados.Location = new System.Drawing.Point(41, 50);
            this.lblServidorBancoDados.Name = "lblServidorBancoDados";
            this.lblServidorBancoDados.Size = new System.Drawing.Size(49, 13);
            this.lblServidorBancoDados.TabIndex = 0;
            this.lblServidorBancoDados.Text = "Servidor:";
            // 
            // tbDestino
            // 
            this.tbDestino.BackColor = System.Drawing.SystemColors.Window;
            this.tbDestino.Location = new System.Drawing.Point(96, 19);
            this.tbDestino.Name = "tbDestino";
            this.tbDestino.ReadOnly = true;
            this.tbDestino.Size = new System.Drawing.Size(717, 20);
            this.tbDestino.TabIndex = 1;
            // 
            // btnFolder
            // 
            this.btnFolder.Location = new System.Drawing.Point(10, 19);
            this.btnFolder.Name = "btnFolder";
            this.btnFolder.Size = new System.Drawing.Size(80, 20);
            this.btnFolder.TabIndex = 2;
            this.btnFolder.Text = "...";
            this.btnFolder.UseVisualStyleBackColor = true;
            this.btnFolder.Click += new System.EventHandler(this.btnFolder_Click);
            // 
            // gbDestino
            // 
            this.gbDestino.Controls.Add(this.tbDestino);
            this.gbDestino.Controls.Add(this.btnFolder);
            this.gbDestino.Enabled = false;
            this.gbDestino.Location = new System.Drawing.Point(7, 122);
            this.gbDestino.Name = "gbDestino";
            this.gbDestino.Size = new System.Drawing.Size(821, 53);
            this.gbDestino.TabIndex = 11;
            this.gbDestino.TabStop = false;
            this.gbDestino.Text = "Seleção do Local de Geração dos Arquivos";
            // 
            // gbExecute
            // 
            this.gbExecute.Controls.Add(this.rtbLog);
            this.gbExecute.Controls.Add(this.lblPercent);
            this.gbExecute.Controls.Add(this.progressBar);
            this.gbExecute.Controls.Add(this.lblTime);
            this.gbExecute.Controls.Add(this.btnExport);
            this.gbExecute.Enabled = false;
            this.gbExecute.Location = new System.Drawing.Point(7, 183);
            this.gbExecute.Name = "gbExecute";
            this.gbExecute.Size = new System.Drawing.Size(821, 274);
            this.gbExecute.TabIndex = 12;
            this.gbExecute.TabStop = false;
            this.gbExecute.Text = "Gerar Extração de Objetos Customizados";
            // 
            // rtbLog
            // 
            this.rtbLog.Location = new System.Drawing.Point(9, 127);
            this.rtbLog.Name = "rtbLog";
            this.rtbLog.ReadOnly = true;
            this.rtbLog.Size = new System.Drawing.Size(803, 141);
            this.rtbLog.TabIndex = 26;
            this.rtbLog.Text = "";
            // 
            // lblPercent
            // 
            this.lblPercent.AutoSize = true;
            this.lblPercent.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPercent.Location = new System.Drawing.Point(702, 49);
            this.lblPercent.Name = "lblPercent";
            this.lblPercent.Size = new System.Drawing.Size(79, 46);
            this.lblPercent.TabIndex = 25;
            this.lblPercent.Text = "0%";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(501, 107);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(312, 13);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 24;
            // 
            // lblTime
            // 
            this.lblTime.AutoSize = true;
            this.lblTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTime.Location = new System.Drawing.Point(437, 107);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(57, 13);
            this.lblTime.TabIndex = 23;
            this.lblTime.Text = "00:00:00";
            // 
            // btnExport
            // 
            this.btnExport.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
            this.btnExport.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnExport.Location = new System.Drawing.Point(10, 16);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(422, 104);
            this.btnExport.TabIndex = 0;
            this.btnExport.Text = "Exportar Arquivos XML";
            this.btnExport.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnExport.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnFechar
            // 
            this.btnFechar.Enabled = false;
            this.btnFechar.Location = new System.Drawing.Point(288, 463);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(261, 23);
            this.btnFechar.TabIndex = 13;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(837, 491);
            this.Controls.Add(this.btnFechar);
            this.Controls.Add(this.gbExecute);
            this.Controls.Add(this.gbDestino);
            this.Controls.Add(this.gbLogin);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Extrator de Objetos Customizados - Delivery Center";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.FormMain_HelpButtonClicked);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.FormMain_HelpRequested);
            this.gbLogin.ResumeLayout(false);
            this.gbLogin.PerformLayout();
            this.gbDestino.ResumeLayout(false);
            this.gbDestino.PerformLayout();
            this.gbExecute.ResumeLayout(false);
            this.gbExecute.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private GroupBox gbLogin;
        private GroupBox gbDestino;
        private TextBox tbServidor;
        private Label lblServidorBancoDados;
        private TextBox tbSenha;
        private Label lblSenhaBancoDados;
        private TextBox tbUsuario;
        private Label lblUsuarioBancoDados;
        private TextBox tbBase;
        private Label lblServidorBaseDados;
        private Button btnConnect;
        private RadioButton rbOracle;
        private RadioButton rbSqlServer;
        private FolderBrowserDialog fbdDestino;
        private TextBox tbDestino;
        private Button btnFolder;
        private GroupBox gbExecute;
        private Button btnExport;
        private ProgressBar progressBar;
        private Label lblTime;
        private Label lblPercent;
        private RichTextBox rtbLog;
        private Button btnFechar;
    }
}
