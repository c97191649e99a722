/*
 * A Windows form that collects a database name, a password entered twice, a size, a stop date and
 * a remark, checks them, and asks the VirtualMachineService to create a MySQL database for one
 * user. The create button runs CheckInput first and calls CreateDB only if it passes. CreateDB can
 * then start the new database by name. The service and user id given to the constructor are kept
 * in fields that every service call reads.
 */
namespace VirtualMachine
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using VirtualMachine.VMWeb;

    public class CreateMySQL_Form : Form
    {
        private IContainer components = null;
        private Label label8;
        private RichTextBox remarkrichTextBox;
        private DateTimePicker stoptimedateTimePicker1;
        private Label label7;
        private Button createbutton;
        private Label label5;
        private NumericUpDown sizenumericUpDown1;
        private Label label4;
        private TextBox againpwtextBox;
        private TextBox pwtextBox;
        private Label label3;
        private Label label2;
        private TextBox nametextBox;
        private Label label1;
        private CheckBox neverstopcheckBox;
        private Button button1;
        private CheckBox startcheckBox1;
        private VirtualMachineService serv;
        /// <summary>
        /// Holds "0" until the constructor replaces it with the caller's uid.
        /// </summary>
        private string UserID = "0";

        public CreateMySQL_Form(VirtualMachineService service, string uid)
        {
            this.InitializeComponent();
            this.serv = service;
            this.UserID = uid;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void createbutton_Click(object sender, EventArgs e)
        {
            if (this.CheckInput())
            {
                this.CreateDB();
            }
        }

        private void CreateDB()
        {
            bool createresult = false;
            string stoptime = "";
            // When neverstopcheckBox is checked, the stop date sent is today's date, the same
            // value passed as the start date; the picker's value is ignored.
            if (this.neverstopcheckBox.Checked)
            {
                stoptime = DateTime.Now.ToShortDateString();
            }
            else
            {
                stoptime = this.stoptimedateTimePicker1.Value.ToShortDateString();
            }
            string errmsg = "";
            // The size decimal becomes a string, so 100 gives "100". The file path appends the raw
            // name text to a fixed folder, so name "shop" gives d:\dbfile\shop. The service fills
            // errmsg through ref, and it is shown only on failure.
            createresult = this.serv.CreateDateBase(this.UserID, this.nametextBox.Text, this.pwtextBox.Text, "MYSQL", this.sizenumericUpDown1.Value.ToString(), DateTime.Now.ToShortDateString(), stoptime, @"d:\dbfile\" + this.nametextBox.Text, this.remarkrichTextBox.Text, ref errmsg);
            if (createresult)
            {
                if (this.startcheckBox1.Checked)
                {
                    // A failed start only shows a message; creation still counts as done and the
                    // close prompt follows.
                    if (!this.serv.StartMyDBByName(this.nametextBox.Text, this.UserID))
                    {
                        MessageBox.Show("数据库启动失败");
                    }
                }
                // Answering No leaves the form open with every input unchanged.
                if (MessageBox.Show("数据库创建任务完成,是否关闭窗体", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.Close();
                }
            }
            else
            {
                MessageBox.Show("数据库创建失败.错误信息：" + errmsg);
            }
        }

        private bool CheckInput()
        {
            bool valid = false;
            // Name and password must both be non-empty before the confirmation is compared. The
            // comparison is exact and case-sensitive, so an empty confirmation always fails.
            if ((this.nametextBox.Text != "") && (this.pwtextBox.Text != ""))
            {
                if (this.pwtextBox.Text != this.againpwtextBox.Text)
                {
                    MessageBox.Show("两次数据库密码不相同。");
                    return valid;
                }
                valid = true;
            }
            else
            {
                MessageBox.Show("请数据库信息填写完整。");
            }
            return valid;
        }

        private void InitializeComponent()
        {
            this.label8 = new Label();
            this.remarkrichTextBox = new RichTextBox();
            this.stoptimedateTimePicker1 = new DateTimePicker();
            this.label7 = new Label();
            this.createbutton = new Button();
            this.label5 = new Label();
            this.sizenumericUpDown1 = new NumericUpDown();
            this.label4 = new Label();
            this.againpwtextBox = new TextBox();
            this.pwtextBox = new TextBox();
            this.label3 = new Label();
            this.label2 = new Label();
            this.nametextBox = new TextBox();
            this.label1 = new Label();
            this.neverstopcheckBox = new CheckBox();
            this.button1 = new Button();
            this.startcheckBox1 = new CheckBox();
            ((ISupportInitialize) this.sizenumericUpDown1).BeginInit();
            base.SuspendLayout();
            this.label8.AutoSize = true;
            this.label8.Location = new Point(0x2d, 190);
            this.label8.Name = "label8";
            this.label8.Size = new Size(0x1d, 12);
            this.label8.TabIndex = 0x3d;
            this.label8.Text = "备注";
            this.remarkrichTextBox.Location = new Point(0x5a, 0xbb);
            this.remarkrichTextBox.Name = "remarkrichTextBox";
            this.remarkrichTextBox.Size = new Size(0x10a, 0x56);
            this.remarkrichTextBox.TabIndex = 6;
            this.remarkrichTextBox.Text = "";
            this.stoptimedateTimePicker1.Location = new Point(90, 160);
            this.stoptimedateTimePicker1.Name = "stoptimedateTimePicker1";
            this.stoptimedateTimePicker1.Size = new Size(0x99, 0x15);
            this.stoptimedateTimePicker1.TabIndex = 5;
            this.label7.AutoSize = true;
            this.label7.Location = new Point(0x15, 0xa1);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0x35, 12);
            this.label7.TabIndex = 0x3a;
            this.label7.Text = "到期时间";
            this.createbutton.Location = new Point(90, 0x132);
            this.createbutton.Name = "createbutton";
            this.createbutton.Size = new Size(0x71, 0x1f);
            this.createbutton.TabIndex = 7;
            this.createbutton.Text = "创建";
            this.createbutton.UseVisualStyleBackColor = true;
            this.createbutton.Click += new EventHandler(this.createbutton_Click);
            this.label5.AutoSize = true;
            this.label5.Font = new Font("宋体", 12f, FontStyle.Regular, GraphicsUnit.Point, 0x86);
            this.label5.Location = new Point(150, 0x6b);
            this.label5.Name = "label5";
            this.label5.Size = new Size(0x10, 0x10);
            this.label5.TabIndex = 0x35;
            this.label5.Text = "M";
            this.sizenumericUpDown1.Location = new Point(90, 0x69);
            this.sizenumericUpDown1.Name = "sizenumericUpDown1";
            this.sizenumericUpDown1.Size = new Size(0x36, 0x15);
            this.sizenumericUpDown1.TabIndex = 3;
            this.label4.AutoSize = true;
            this.label4.Location = new Point(0x2d, 0x6d);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x1d, 12);
            this.label4.TabIndex = 0x33;
            this.label4.Text = "大小";
            this.againpwtextBox.Location = new Point(90, 0x4e);
            this.againpwtextBox.Name = "againpwtextBox";
            this.againpwtextBox.Size = new Size(0x9b, 0x15);
            this.againpwtextBox.TabIndex = 2;
            this.againpwtextBox.UseSystemPasswordChar = true;
            this.pwtextBox.Location = new Point(90, 0x33);
            this.pwtextBox.Name = "pwtextBox";
            this.pwtextBox.Size = new Size(0x9b, 0x15);
            this.pwtextBox.TabIndex = 1;
            this.pwtextBox.UseSystemPasswordChar = true;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(0x15, 0x51);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x35, 12);
            this.label3.TabIndex = 0x30;
            this.label3.Text = "确认密码";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(0x2d, 0x36);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x1d, 12);
            this.label2.TabIndex = 0x2f;
            this.label2.Text = "密码";
            this.nametextBox.Location = new Point(90, 0x18);
            this.nametextBox.Name = "nametextBox";
            this.nametextBox.Size = new Size(0x9b, 0x15);
            this.nametextBox.TabIndex = 0;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(0x15, 0x1b);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x35, 12);
            this.label1.TabIndex = 0x2d;
            this.label1.Text = "数据库名";
            this.neverstopcheckBox.AutoSize = true;
            this.neverstopcheckBox.Location = new Point(90, 0x8a);
            this.neverstopcheckBox.Name = "neverstopcheckBox";
            this.neverstopcheckBox.Size = new Size(0x48, 0x10);
            this.neverstopcheckBox.TabIndex = 4;
            this.neverstopcheckBox.Text = "永不到期";
            this.neverstopcheckBox.UseVisualStyleBackColor = true;
            this.neverstopcheckBox.CheckedChanged += new EventHandler(this.neverstopcheckBox_CheckedChanged);
            this.button1.Location = new Point(0xde, 0x132);
            this.button1.Name = "button1";
            this.button1.Size = new Size(0x68, 30);
            this.button1.TabIndex = 0x3e;
            this.button1.Text = "关闭";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            this.startcheckBox1.AutoSize = true;
            this.startcheckBox1.Checked = true;
            this.startcheckBox1.CheckState = CheckState.Checked;
            this.startcheckBox1.Location = new Point(90, 0x117);
            this.startcheckBox1.Name = "startcheckBox1";
            this.startcheckBox1.Size = new Size(0x48, 0x10);
            this.startcheckBox1.TabIndex = 0x3f;
            this.startcheckBox1.Text = "是否启动";
            this.startcheckBox1.UseVisualStyleBackColor = true;
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(380, 360);
            base.Controls.Add(this.startcheckBox1);
            base.Controls.Add(this.button1);
            base.Controls.Add(this.neverstopcheckBox);
            base.Controls.Add(this.label8);
            base.Controls.Add(this.remarkrichTextBox);
            base.Controls.Add(this.stoptimedateTimePicker1);
            base.Controls.Add(this.label7);
            base.Controls.Add(this.createbutton);
            base.Controls.Add(this.label5);
            base.Controls.Add(this.sizenumericUpDown1);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.againpwtextBox);
            base.Controls.Add(this.pwtextBox);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.nametextBox);
            base.Controls.Add(this.label1);
            base.MaximizeBox = false;
            base.Name = "CreateMySQL_Form";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "创建My SQL数据库";
            ((ISupportInitialize) this.sizenumericUpDown1).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void neverstopcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling the picker matches CreateDB, which ignores its value while the box is
            // checked.
            if (this.neverstopcheckBox.Checked)
            {
                this.stoptimedateTimePicker1.Enabled = false;
            }
            else
            {
                this.stoptimedateTimePicker1.Enabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // base.Dispose releases the form together with the controls added to it.
            base.Dispose(disposing);
        }
    }
}
