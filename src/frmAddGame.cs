/*
 * A dialog that takes a program's file name, a personal message and an icon type, and on Add
 * passes them to the running settings window through Count_Detector.frmMain; an empty file name
 * keeps it open.
 */
using MsgPlus;
using System;
using System.Windows.Forms;

namespace MgrPlusPlugin
{
	public class frmAddGame : System.Windows.Forms.Form
	{
		public frmAddGame()
		{
			InitializeComponent();
			// Index 1 is Games, so the dialog opens with that type chosen.
			cmbIconType.SelectedIndex = 1;
		}

		private System.Windows.Forms.Label lblExeName;
		private System.Windows.Forms.TextBox txtExeName;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.TextBox txtMessage;
		private System.Windows.Forms.Label lblIconType;
		private System.Windows.Forms.ComboBox cmbIconType;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnCancel;

		private void InitializeComponent()
		{
			lblExeName = new System.Windows.Forms.Label();
			txtExeName = new System.Windows.Forms.TextBox();
			lblMessage = new System.Windows.Forms.Label();
			txtMessage = new System.Windows.Forms.TextBox();
			lblIconType = new System.Windows.Forms.Label();
			cmbIconType = new System.Windows.Forms.ComboBox();
			btnAdd = new System.Windows.Forms.Button();
			btnCancel = new System.Windows.Forms.Button();
			SuspendLayout();
			// 
			// lblExeName
			// 
			lblExeName.AutoSize = true;
			lblExeName.Location = new System.Drawing.Point(12, 15);
			lblExeName.Name = "lblExeName";
			lblExeName.Text = "Exe Name";
			// 
			// txtExeName
			// 
			txtExeName.Location = new System.Drawing.Point(115, 12);
			txtExeName.Name = "txtExeName";
			txtExeName.Size = new System.Drawing.Size(155, 20);
			txtExeName.TabIndex = 0;
			// 
			// lblMessage
			// 
			lblMessage.AutoSize = true;
			lblMessage.Location = new System.Drawing.Point(12, 41);
			lblMessage.Name = "lblMessage";
			lblMessage.Text = "Personal Message";
			// 
			// txtMessage
			// 
			txtMessage.Location = new System.Drawing.Point(115, 38);
			txtMessage.Name = "txtMessage";
			txtMessage.Size = new System.Drawing.Size(155, 20);
			txtMessage.TabIndex = 1;
			// 
			// lblIconType
			// 
			lblIconType.AutoSize = true;
			lblIconType.Location = new System.Drawing.Point(12, 67);
			lblIconType.Name = "lblIconType";
			lblIconType.Text = "Icon Type";
			// 
			// cmbIconType
			// 
			cmbIconType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cmbIconType.Items.AddRange(new object[] {"Music", "Games", "Office"});
			cmbIconType.Location = new System.Drawing.Point(115, 64);
			cmbIconType.Name = "cmbIconType";
			cmbIconType.Size = new System.Drawing.Size(100, 21);
			cmbIconType.TabIndex = 2;
			// 
			// btnAdd
			// 
			btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btnAdd.Location = new System.Drawing.Point(94, 96);
			btnAdd.Name = "btnAdd";
			btnAdd.Size = new System.Drawing.Size(85, 24);
			btnAdd.TabIndex = 3;
			btnAdd.Text = "Add";
			btnAdd.Click += new System.EventHandler(btnAdd_Click);
			// 
			// btnCancel
			// 
			btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			btnCancel.Location = new System.Drawing.Point(185, 96);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(85, 24);
			btnCancel.TabIndex = 4;
			btnCancel.Text = "Cancel";
			// 
			// frmAddGame
			// 
			AcceptButton = btnAdd;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(282, 130);
			Controls.Add(lblExeName);
			Controls.Add(txtExeName);
			Controls.Add(lblMessage);
			Controls.Add(txtMessage);
			Controls.Add(lblIconType);
			Controls.Add(cmbIconType);
			Controls.Add(btnAdd);
			Controls.Add(btnCancel);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			Name = "frmAddGame";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Add Program";
			ResumeLayout(false);
			PerformLayout();
		}

		void btnAdd_Click(object sender, EventArgs e)
		{
			if (txtExeName.Text == "")
			{
				System.Windows.Forms.MessageBox.Show(this, "Enter the program's file name.");
				return;
			}
			Count_Detector.frmMain.AddGame(txtExeName.Text, txtMessage.Text, cmbIconType.Text);
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}
	}
}
