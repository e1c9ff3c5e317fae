/*
 * Shows a modal, top-most dialog confirming the purchase of one store item with the user's cash.
 * The caller runs SetPurchase to fill the labels from the shared BelreNiaUserInfo.mUserInfo
 * record, then reads DialogResult. The buy button yields OK. Escape, the hidden close image and
 * the top-up link yield Cancel. The link also opens a web page, passing the session access token
 * when there is one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using JsonFx.Json;
using static ZalreTix.BelreNiaSDK;

namespace ZalreTix
{
    public class PurchaseForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lbTitle;
        private Label lbID;
        private Label lbPrice;
        private Label label_COMMENT;
        private Label lbMyPoint;
        private Button btOK;
        private Label label2;
        private Panel panelTitle;
        private Panel panelItemName;
        private Panel panelBase;
        private PictureBox btCancel;
        private LinkLabel lblink;
        private Label label_NAME;
        private Panel panel_USER_ID;
        private Label label_USER_ID;
        private Panel panel_MYCASH;
        private Label label3;
        private Panel panel_PRICE;
        private Label label_PRICE;

        /// <summary>
        /// Appended to both the price and the balance, so a price of 1000 shows as "1000 Cash".
        /// </summary>
        string tagPoint = " Cash";
        string tagUserId = "결재유저 : ";
        string tagMyPoint = "보유캐쉬 ";
        string tagTestAccount = "\n테스트 계정으로는 실제 결제가 이뤄지지 않습니다.";
    
        //////////////////////////////////////////////////////////////////////////
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
       
        [DllImport("user32.dll")]
        private static extern Int32 ShowWindow(IntPtr hWnd, Int32 Msg);    

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
       
        //////////////////////////////////////////////////////////////////////////
        // PurchaseForm
        //////////////////////////////////////////////////////////////////////////
        public PurchaseForm()
        {
            InitializeComponent();
        }

        //////////////////////////////////////////////////////////////////////////
        // SetPurchase(상품명, 상품가격, 테스트여부)
        //////////////////////////////////////////////////////////////////////////
        public void SetPurchase(string itemName, int itemPrice, bool bTest)
        {
            // Call this before showing the dialog, or the labels keep their designer placeholder
            // text.
            lbTitle.Text = itemName;
            lbPrice.Text = itemPrice.ToString() + tagPoint;
            lbMyPoint.Text = BelreNiaUserInfo.mUserInfo.cash + tagPoint;

            lbID.Text = BelreNiaUserInfo.mUserInfo.name;

            // Only a price above the balance changes btOK. For example, price 1000 with cash 500
            // disables it unless the account is a developer or bTest is set. A price of 500 leaves
            // Enabled as it was.
            if (itemPrice > BelreNiaUserInfo.mUserInfo.cash)
            {
                if (BelreNiaUserInfo.mUserInfo.Developer || bTest)
                {
                    btOK.Enabled = true;
                }
                else
                {
                    btOK.Enabled = false;
                }
                
            }

            if (BelreNiaUserInfo.mUserInfo.Developer)
            {
                // The notice starts with a newline, so it shows one line down in the top-centred
                // label, replacing the default prompt.
                label_COMMENT.Text = tagTestAccount;
            }
        }

        //////////////////////////////////////////////////////////////////////////
        // btOK_Click
        //////////////////////////////////////////////////////////////////////////
        private void btOK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it and returns this value from
            // ShowDialog.
            DialogResult = DialogResult.OK;
        }

        private void btCancel_Click_1(object sender, EventArgs e)
        {
            // btCancel is created invisible, so this runs only once the image is made visible.
            DialogResult = DialogResult.Cancel;
        }

        //////////////////////////////////////////////////////////////////////////
        // lblink_LinkClicked
        //////////////////////////////////////////////////////////////////////////
        private void lblink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // With no session token, the plain store link is opened. With a token, the jump page
            // gets the token, the cash-info page and the language code.
            string strUrl = StoreUrl.WebLink;
            string token = BelreNiaSesssion.get(Session.SESSION_ACCESS);
            if( token != string.Empty )
                strUrl = StoreUrl.WindowUrl + "/jump.aspx?authToken=" + token + "&url=" + StoreUrl.WindowUrl + "/user/cash_info.aspx&lang=" + StoreUrl.LanguageCode;
      
            System.Diagnostics.Process.Start(strUrl);
      
            // The dialog closes as cancelled right after the browser is launched.
            DialogResult = DialogResult.Cancel;
        }

        //////////////////////////////////////////////////////////////////////////
        // PurchaseOnKeyDown
        //////////////////////////////////////////////////////////////////////////
        private void PurchaseOnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The top-docked panels stack in reverse order of being added to panelBase. So the title
        /// sits at 0, the item name at 79, the price at 189, the cash at 271 and the account at
        /// 353.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbTitle = new Label();
            this.lbID = new Label();
            this.lbPrice = new Label();
            this.label_COMMENT = new Label();
            this.lbMyPoint = new Label();
            this.btOK = new Button();
            this.label2 = new Label();
            this.panelTitle = new Panel();
            this.btCancel = new PictureBox();
            this.panelItemName = new Panel();
            this.label_NAME = new Label();
            this.panelBase = new Panel();
            this.panel_USER_ID = new Panel();
            this.label_USER_ID = new Label();
            this.panel_MYCASH = new Panel();
            this.label3 = new Label();
            this.panel_PRICE = new Panel();
            this.label_PRICE = new Label();
            this.lblink = new LinkLabel();
            this.panelTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btCancel)).BeginInit();
            this.panelItemName.SuspendLayout();
            this.panelBase.SuspendLayout();
            this.panel_USER_ID.SuspendLayout();
            this.panel_MYCASH.SuspendLayout();
            this.panel_PRICE.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbTitle
            // 
            this.lbTitle.BackColor = Color.Transparent;
            this.lbTitle.Dock = DockStyle.Right;
            this.lbTitle.Font = new Font("Verdana", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lbTitle.Location = new Point(170, 1);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new Size(387, 108);
            this.lbTitle.TabIndex = 1;
            this.lbTitle.Text = "Item Name";
            this.lbTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lbID
            // 
            this.lbID.Dock = DockStyle.Right;
            this.lbID.Enabled = false;
            this.lbID.Font = new Font("Verdana", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lbID.ForeColor = SystemColors.ControlDark;
            this.lbID.Location = new Point(188, 1);
            this.lbID.Name = "lbID";
            this.lbID.Size = new Size(369, 80);
            this.lbID.TabIndex = 2;
            this.lbID.Text = "user : account ID";
            this.lbID.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lbPrice
            // 
            this.lbPrice.Dock = DockStyle.Right;
            this.lbPrice.Font = new Font("Verdana", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lbPrice.ForeColor = Color.FromArgb(149, 75, 248);
            this.lbPrice.Location = new Point(176, 1);
            this.lbPrice.Name = "lbPrice";
            this.lbPrice.Size = new Size(381, 80);
            this.lbPrice.TabIndex = 3;
            this.lbPrice.Text = "10000 캐시";
            this.lbPrice.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label_COMMENT
            // 
            this.label_COMMENT.Font = new Font("Verdana", 21.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label_COMMENT.ForeColor = Color.FromArgb(149, 75, 248);
            this.label_COMMENT.ImageAlign = ContentAlignment.TopCenter;
            this.label_COMMENT.Location = new Point(0, 443);
            this.label_COMMENT.Name = "label_COMMENT";
            this.label_COMMENT.Size = new Size(558, 127);
            this.label_COMMENT.TabIndex = 4;
            this.label_COMMENT.Text = "결제를 진행 하시겠습니까?";
            this.label_COMMENT.TextAlign = ContentAlignment.TopCenter;
            // 
            // lbMyPoint
            // 
            this.lbMyPoint.AutoEllipsis = true;
            this.lbMyPoint.Dock = DockStyle.Right;
            this.lbMyPoint.Enabled = false;
            this.lbMyPoint.Font = new Font("Verdana", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lbMyPoint.ForeColor = SystemColors.ControlDark;
            this.lbMyPoint.ImageAlign = ContentAlignment.MiddleRight;
            this.lbMyPoint.Location = new Point(182, 1);
            this.lbMyPoint.Name = "lbMyPoint";
            this.lbMyPoint.Size = new Size(375, 80);
            this.lbMyPoint.TabIndex = 2;
            this.lbMyPoint.Text = "999 캐시";
            this.lbMyPoint.TextAlign = ContentAlignment.MiddleRight;
            // 
            // btOK
            // 
            this.btOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btOK.Font = new Font("Verdana", 18F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btOK.Location = new Point(302, 580);
            this.btOK.Name = "btOK";
            this.btOK.Size = new Size(236, 62);
            this.btOK.TabIndex = 0;
            this.btOK.Text = "구 매";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new EventHandler(this.btOK_Click);
            // 
            // label2
            // 
            this.label2.BackColor = Color.Transparent;
            this.label2.Font = new Font("Verdana", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = SystemColors.ControlLightLight;
            this.label2.Location = new Point(0, 9);
            this.label2.Name = "label2";
            this.label2.Size = new Size(552, 54);
            this.label2.TabIndex = 5;
            this.label2.Text = "스토어 결재정보";
            this.label2.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panelTitle
            // 
            this.panelTitle.BackColor = Color.FromArgb(149, 75, 248);
            this.panelTitle.Controls.Add(this.btCancel);
            this.panelTitle.Controls.Add(this.label2);
            this.panelTitle.Dock = DockStyle.Top;
            this.panelTitle.Location = new Point(0, 0);
            this.panelTitle.Name = "panelTitle";
            this.panelTitle.Size = new Size(558, 79);
            this.panelTitle.TabIndex = 6;
            // 
            // btCancel
            // 
            this.btCancel.BackgroundImage = global::ZalreTix.Properties.Resources.ImageC;
            this.btCancel.BackgroundImageLayout = ImageLayout.Stretch;
            this.btCancel.Location = new Point(511, 22);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new Size(32, 32);
            this.btCancel.TabIndex = 6;
            this.btCancel.TabStop = false;
            this.btCancel.Visible = false;
            this.btCancel.Click += new EventHandler(this.btCancel_Click_1);
            // 
            // panelItemName
            // 
            this.panelItemName.BackColor = SystemColors.Control;
            this.panelItemName.Controls.Add(this.label_NAME);
            this.panelItemName.Controls.Add(this.lbTitle);
            this.panelItemName.Dock = DockStyle.Top;
            this.panelItemName.Location = new Point(0, 79);
            this.panelItemName.Name = "panelItemName";
            this.panelItemName.Padding = new Padding(1);
            this.panelItemName.Size = new Size(558, 110);
            this.panelItemName.TabIndex = 7;
            // 
            // label_NAME
            // 
            this.label_NAME.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.label_NAME.AutoEllipsis = true;
            this.label_NAME.AutoSize = true;
            this.label_NAME.BackColor = Color.Transparent;
            this.label_NAME.Font = new Font("Verdana", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label_NAME.Location = new Point(22, 39);
            this.label_NAME.Name = "label_NAME";
            this.label_NAME.Size = new Size(99, 32);
            this.label_NAME.TabIndex = 2;
            this.label_NAME.Text = "상품명";
            this.label_NAME.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panelBase
            // 
            this.panelBase.BackColor = SystemColors.Control;
            this.panelBase.Controls.Add(this.panel_USER_ID);
            this.panelBase.Controls.Add(this.panel_MYCASH);
            this.panelBase.Controls.Add(this.panel_PRICE);
            this.panelBase.Controls.Add(this.label_COMMENT);
            this.panelBase.Controls.Add(this.lblink);
            this.panelBase.Controls.Add(this.btOK);
            this.panelBase.Controls.Add(this.panelItemName);
            this.panelBase.Controls.Add(this.panelTitle);
            this.panelBase.Location = new Point(0, 0);
            this.panelBase.Margin = new Padding(0);
            this.panelBase.Name = "panelBase";
            this.panelBase.Size = new Size(558, 653);
            this.panelBase.TabIndex = 9;
            // 
            // panel_USER_ID
            // 
            this.panel_USER_ID.BackColor = SystemColors.ControlLight;
            this.panel_USER_ID.Controls.Add(this.label_USER_ID);
            this.panel_USER_ID.Controls.Add(this.lbID);
            this.panel_USER_ID.Dock = DockStyle.Top;
            this.panel_USER_ID.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(129)));
            this.panel_USER_ID.Location = new Point(0, 353);
            this.panel_USER_ID.Name = "panel_USER_ID";
            this.panel_USER_ID.Padding = new Padding(1);
            this.panel_USER_ID.Size = new Size(558, 82);
            this.panel_USER_ID.TabIndex = 9;
            // 
            // label_USER_ID
            // 
            this.label_USER_ID.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.label_USER_ID.AutoEllipsis = true;
            this.label_USER_ID.AutoSize = true;
            this.label_USER_ID.BackColor = Color.Transparent;
            this.label_USER_ID.Font = new Font("Verdana", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label_USER_ID.Location = new Point(22, 25);
            this.label_USER_ID.Name = "label_USER_ID";
            this.label_USER_ID.Size = new Size(71, 32);
            this.label_USER_ID.TabIndex = 5;
            this.label_USER_ID.Text = "계정";
            this.label_USER_ID.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panel_MYCASH
            // 
            this.panel_MYCASH.BackColor = SystemColors.Control;
            this.panel_MYCASH.Controls.Add(this.label3);
            this.panel_MYCASH.Controls.Add(this.lbMyPoint);
            this.panel_MYCASH.Dock = DockStyle.Top;
            this.panel_MYCASH.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(129)));
            this.panel_MYCASH.Location = new Point(0, 271);
            this.panel_MYCASH.Name = "panel_MYCASH";
            this.panel_MYCASH.Padding = new Padding(1);
            this.panel_MYCASH.Size = new Size(558, 82);
            this.panel_MYCASH.TabIndex = 9;
            // 
            // label3
            // 
            this.label3.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.label3.AutoEllipsis = true;
            this.label3.AutoSize = true;
            this.label3.BackColor = Color.Transparent;
            this.label3.Font = new Font("Verdana", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new Point(20, 25);
            this.label3.Name = "label3";
            this.label3.Size = new Size(127, 32);
            this.label3.TabIndex = 4;
            this.label3.Text = "보유캐시";
            this.label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panel_PRICE
            // 
            this.panel_PRICE.BackColor = SystemColors.ControlLight;
            this.panel_PRICE.Controls.Add(this.label_PRICE);
            this.panel_PRICE.Controls.Add(this.lbPrice);
            this.panel_PRICE.Dock = DockStyle.Top;
            this.panel_PRICE.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(129)));
            this.panel_PRICE.Location = new Point(0, 189);
            this.panel_PRICE.Name = "panel_PRICE";
            this.panel_PRICE.Padding = new Padding(1);
            this.panel_PRICE.Size = new Size(558, 82);
            this.panel_PRICE.TabIndex = 9;
            // 
            // label_PRICE
            // 
            this.label_PRICE.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.label_PRICE.AutoEllipsis = true;
            this.label_PRICE.AutoSize = true;
            this.label_PRICE.BackColor = Color.Transparent;
            this.label_PRICE.Font = new Font("Verdana", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label_PRICE.Location = new Point(22, 25);
            this.label_PRICE.Name = "label_PRICE";
            this.label_PRICE.Size = new Size(127, 32);
            this.label_PRICE.TabIndex = 3;
            this.label_PRICE.Text = "결제금액";
            this.label_PRICE.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblink
            // 
            this.lblink.AutoSize = true;
            this.lblink.Font = new Font("Verdana", 18F, ((FontStyle)((FontStyle.Bold | FontStyle.Underline))), GraphicsUnit.Point, ((byte)(0)));
            this.lblink.Location = new Point(23, 597);
            this.lblink.Name = "lblink";
            this.lblink.Size = new Size(121, 29);
            this.lblink.TabIndex = 9;
            this.lblink.TabStop = true;
            this.lblink.Text = "캐쉬 충전";
            this.lblink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lblink_LinkClicked);
            // 
            // PurchaseForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.FromArgb(201, 201, 201);
            this.ClientSize = new Size(558, 654);
            this.Controls.Add(this.panelBase);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            // The form sees Escape first, whichever control has the focus.
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PurchaseForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "VALLAVIO";
            this.TopMost = true;
            this.KeyDown += new KeyEventHandler(this.PurchaseOnKeyDown);
            this.panelTitle.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btCancel)).EndInit();
            this.panelItemName.ResumeLayout(false);
            this.panelItemName.PerformLayout();
            this.panelBase.ResumeLayout(false);
            this.panelBase.PerformLayout();
            this.panel_USER_ID.ResumeLayout(false);
            this.panel_USER_ID.PerformLayout();
            this.panel_MYCASH.ResumeLayout(false);
            this.panel_MYCASH.PerformLayout();
            this.panel_PRICE.ResumeLayout(false);
            this.panel_PRICE.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
