/*
 * Runs a tray-resident window that, on load, updates the hosts file, writes a VPN resource file to
 * disk and launches it. It also opens sites in a browser after preparing network routes. The
 * constructor builds the controls and the tray menu. extr_before_form must then hand over the
 * shared app and network state before the form loads, because the Load handler reads msts_App. A
 * user close only hides the window, and only the tray Exit item lets the process end. A WM_SHOWME
 * message restores and raises the window.
 */
using System;
using System.IO;
using System.Windows.Forms;

using DradaTo.GalraRel;
using DradaTo.XWin32;

namespace DradaTo
{
    public class FrmFirst : Form
    {
        #region UI_def
        /// <summary>
        /// Tray icon created in intr_gui_init rather than InitializeComponent; it is owned by
        /// components, so Dispose releases it with the form.
        /// </summary>
        private NotifyIcon mf_notico;
        private ContextMenuStrip cmsNotify;
        private ToolStripMenuItem tsmShow;
        private ToolStripMenuItem tsmVpn;
        private ToolStripMenuItem tsmInternet;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem tsmContact;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem tsmExit;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnStartvpn;
        private System.Windows.Forms.Button btnURLvpn1;
        private System.Windows.Forms.LinkLabel linkURLshop;
        private System.Windows.Forms.LinkLabel linkURLcontact;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.LinkLabel linkURLhelp;
        private System.Windows.Forms.Button btnURLvpn2;
        #endregion
        /// <summary>
        /// Assigned only in intr_gui_load, so any member that logs (WndProc, int_start) relies on
        /// the form having loaded first.
        /// </summary>
        private ALogger mlogger;
        /// <summary>
        /// Shared state from extr_before_form; read for the hosts path, endpoints, VPN file path
        /// and previous route result, and written back by int_start.
        /// </summary>
        private StateApp msts_App;
        private StateNet msts_Net;
        /// <summary>
        /// Cleared in extr_before_form and set only by the tray Exit item; evt_Frm_FormClosing
        /// checks it to decide between hiding and closing.
        /// </summary>
        private bool mvar_bExitFlag;
        /// <summary>
        /// Filled by intr_app_title during construction; used as the window caption and as the
        /// title of close and exit balloons.
        /// </summary>
        private string app_title;

        /// <summary>
        /// InitializeComponent must run first: intr_gui_init sets properties on pictureBox1 and the
        /// buttons, which exist only after it.
        /// </summary>
        public FrmFirst()
        {
            InitializeComponent();
            intr_gui_init();
        }
        /// <summary>
        /// Must be called before the form is shown, since the Load handler dereferences msts_App
        /// and would fail on null.
        /// </summary>
        public void extr_before_form(StateApp stsApp, StateNet stsNet)
        {
            msts_App = stsApp;
            msts_Net = stsNet;
            mvar_bExitFlag = false;
        }
        /// <summary>
        /// Order matters: the logger is fetched before anything is logged, and vpn_Create writes
        /// the VPN file before vpn_Change launches it; log_dump then flushes the whole load record.
        /// </summary>
        private void intr_gui_load()
        {
            AGUI.winform_top(this);

            mlogger = XApp.log_getref();
            mlogger.logadd_event("frm", "load");

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // HostFileUpdate writes its report into sb, which is then logged under the "host" tag.
            AOS.HostFileUpdate(sb, true, msts_App.hostsPath, msts_App.endp_bulk);
            mlogger.logadd_info("host", sb.ToString());

            vpn_Create();
            vpn_Change(false);

            XApp.log_dump();
        }
        /// <summary>
        /// With dev fixed to false, the release title is always the one chosen.
        /// </summary>
        private void intr_app_title()
        {
            bool dev       = false;

            if (dev)
            {
                app_title = "dev-2.0.6-omg";
                return;
            }

            app_title = "نرم افزار ارتباطی ثبت رایانه - 2.0.6";

        }

        //=============|
        //gui_init
        //layout
        //===========================================================|
        #region gui_init
        private void intr_gui_init()
        {
            //--| components is uicomponent container
            //--| initialize gui store component event on this.components
            if (components == null)
            {
                // The designer method here never creates components, so it is made on demand; the
                // tray icon and its menu are added to it so Dispose can release them.
                components = new System.ComponentModel.Container();
            }
            
            //--| get icon ref
            System.Drawing.Icon gui_ico = global::DradaTo.Properties.Resources.AppIcon1;

            //--| this form
            AGUI.apply_frm__startup_topright(this);
            AGUI.apply_frm__dialog(this);

            // Must run before the caption is assigned below, which reads app_title.
            intr_app_title();

            this.Text = app_title;
            this.Icon = gui_ico;
            // The Activated and Shown handlers are empty; only FormClosing carries behaviour.
            this.Activated += new EventHandler(evt_Frm_Activated);
            this.FormClosing += new FormClosingEventHandler(evt_Frm_FormClosing);
            this.Shown += new EventHandler(this.evt_Frm_Shown);

            //--| PictureBox : ico
            this.pictureBox1.Size = new System.Drawing.Size(220,220);
            // Replaces the designer's empty picture; StretchImage scales the resource to the
            // 220x220 box whatever its native size.
            this.pictureBox1.Image = global::DradaTo.Properties.Resources.AppFull0;
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;

            //--| create GUI objects
            this.tsmShow = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmVpn = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmInternet = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmContact = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmExit = new System.Windows.Forms.ToolStripMenuItem();

            // mf_notico
            this.mf_notico = new System.Windows.Forms.NotifyIcon(this.components);
            // Created in the same container as the tray icon and attached to it below, so a
            // right-click on the icon opens this menu.
            this.cmsNotify = new System.Windows.Forms.ContextMenuStrip(this.components);


            // 
            // mf_notico
            // 
            this.mf_notico.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.mf_notico.ContextMenuStrip = this.cmsNotify;
            this.mf_notico.Icon = gui_ico;
            this.mf_notico.Text = "ثبت رایانه";
            // Visible from construction, so the tray icon stays usable even while the window is
            // hidden.
            this.mf_notico.Visible = true;
            this.mf_notico.MouseDoubleClick  += new System.Windows.Forms.MouseEventHandler(this.evtnotf_MouseDoubleClick);

            // 
            // cmsNotify
            // 
            this.cmsNotify.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmShow,
            this.tsmVpn,
            this.tsmInternet,
            this.toolStripSeparator1,
            this.tsmContact,
            this.toolStripSeparator2,
            this.tsmExit});
            this.cmsNotify.Name = "contextMenuStrip1";
            // Right-to-left layout matches the script used by the item labels.
            this.cmsNotify.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.cmsNotify.Size = new System.Drawing.Size(230, 170);

            // 
            // tsmShow
            // 
            this.tsmShow.Name = "tsmShow";
            this.tsmShow.Size = new System.Drawing.Size(229, 22);
            this.tsmShow.Text = "نمایش";
            this.tsmShow.Click += new System.EventHandler(this.evtnotf_Show_Click);
            // 
            // tsmVpn
            // 
            this.tsmVpn.Name = "tsmVpn";
            this.tsmVpn.Size = new System.Drawing.Size(229, 22);
            this.tsmVpn.Text = "VPN";
            this.tsmVpn.Click += new System.EventHandler(this.evtnotf_Vpn_Click);
            // 
            // tsmInternet
            // 
            this.tsmInternet.Name = "tsmInternet";
            this.tsmInternet.Size = new System.Drawing.Size(229, 22);
            this.tsmInternet.Text = "سامانه ثبت آنی";
            this.tsmInternet.Click += new System.EventHandler(this.evtnotf_Internet_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(226, 6);
            // 
            // tsmContact
            // 
            this.tsmContact.Name = "tsmContact";
            this.tsmContact.Size = new System.Drawing.Size(229, 22);
            this.tsmContact.Text = "تماس با ما";
            this.tsmContact.Click += new System.EventHandler(this.evt_Contact_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(226, 6);
            // 
            // tsmExit
            // 
            this.tsmExit.Name = "tsmExit";
            this.tsmExit.Size = new System.Drawing.Size(229, 22);
            this.tsmExit.Text = "خروج";
            this.tsmExit.Click += new System.EventHandler(this.evtnotf_Exit_Click);

            //button
            this.btnStartvpn.Text = "VPN";

            this.btnURLvpn1.Text = "ssar.ir";
            this.btnURLvpn2.Text = "newra.ssaa.ir";

            // Each link's target is stored in its Links collection; the click handlers below open
            // their URLs directly.
            setLink(linkURLcontact, "https://dradato.example/contact", "تماس با ما");
            setLink(linkURLshop, "https://dradato.example/shop", "فروشگاه");
            setLink(linkURLhelp, "https://dradato.example/sabtconnect", "آموزش برنامه");
        }
        #endregion
        //gui_init
        //===========================================================|
        private void setLink(LinkLabel lnk,string link,string label)
        {
            // The designer's default link is cleared first, then one link spanning the whole label
            // is added: for a label of length 8 it covers characters 0 to 7, so any click on the
            // text hits it.
            lnk.Text = label;
            lnk.Links.Clear();
            lnk.Links.Add(0, label.Length, link);
        }
        #region gui_util
        /// <summary>
        /// period is the balloon timeout in milliseconds, defaulting to 1000; the tray icon must be
        /// visible for the balloon to appear.
        /// </summary>
        private void gui_ShowNotify(ToolTipIcon toolTipIcon, String Title, String message, int period = 1000)
        {
            this.mf_notico.ShowBalloonTip(period, Title, message, toolTipIcon);
        }
        #endregion
        //===========================================================|
        #region gui_eventcall
        private void evt_Frm_Activated(object sender, EventArgs e)
        {
        }
        private void evt_Frm_Shown(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Closing the window by the user only hides it to the tray unless mvar_bExitFlag is set.
        /// Only the tray Exit item sets it, so the close button leaves the process running; a
        /// shutdown, logoff or any other close reason lets the close go through. The log is
        /// flushed on every close attempt, including cancelled ones.
        /// </summary>
        private void evt_Frm_FormClosing(object sender, FormClosingEventArgs e)
        {
            XApp.log_dump();

            if (!mvar_bExitFlag && e.CloseReason == CloseReason.UserClosing)
            {
                this.Hide();
                mf_notico.Visible = true;

                
                gui_ShowNotify(ToolTipIcon.Info, app_title, "برنامه در حال اجراست. جهت خروج کامل بایستی بر روی آیکون راست کلیک نمایید.",1000);

                // Cancelling keeps the form alive while hidden, and the tray icon stays visible so
                // the user can restore or exit from it.
                e.Cancel = true;
            }
        }
        private void evt_Contact_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("https://dradato.example/contact");
        }
        private void evtnotf_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.Show();
        }
        private void evtnotf_Show_Click(object sender, EventArgs e)
        {
            this.Show();
        }
        private void evtnotf_Vpn_Click(object sender, EventArgs e)
        {
            vpn_Change(false);
        }
        /// <summary>
        /// Logs ipconfig output, runs ANet.route_prepare with the shared state, logs the route
        /// table, then opens webxaddr in AOS.progf_iexpl_app. It then reacts to the route result.
        /// If the result equals ANet.RoType.SsIn, it shows a balloon and hides the window. On 2 it
        /// warns and relaunches the VPN, and on 3 it only warns. Any other value gets no balloon.
        /// The result is then stored for the next call.
        /// </summary>
        private void int_start(string webxaddr)
        {
            int lastRun = msts_App.last_run;

            bool provided = (lastRun == ANet.RoType.SsIn) || (lastRun == ANet.RoType.Dg);

            if (true)
            {
                //log
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                sb.AppendLine("=================begin route_prepare");

                sb.AppendLine("==================================");
                sb.AppendLine("=====OS_ipconfig before route_prepare");

                ANet.OS_ipconfig(sb);

                sb.AppendLine("==================================");
                sb.AppendLine("=================do route_prepare");

                //run
                int result = ANet.route_prepare(sb, msts_App, msts_Net);

                // The numeric result goes into the log so the later branch taken can be matched to
                // it.
                sb.AppendLine("=====route_prepare= " + result.ToString());

                sb.AppendLine("==================================");
                sb.AppendLine("=====OS_route after route_prepare");

                ANet.OS_route(sb);

                sb.AppendLine("==================================");
                sb.AppendLine("=================end route_prepare");

                mlogger.logadd_info("route_Start", sb.ToString());


                // The browser is launched before the result is checked, so the page opens whatever
                // route_prepare returned.
                System.Diagnostics.Process.Start(AOS.progf_iexpl_app, webxaddr);

                //Application act
                if (result == ANet.RoType.SsIn)
                { 
                    gui_ShowNotify(ToolTipIcon.Info, "ارتباط وی پی ان", "ارتباط همزمان سامانه ثبت آنی و اینترنت برقرار شد.", 1000);
                    this.Hide();
                }
                else
                if(result == 2)
                {
                    gui_ShowNotify(ToolTipIcon.Warning, "ارتباط وی پی ان", "لطفا با وی پی وصل شوید سپس دکمه شروع را بزنید.", 1000);
                    vpn_Change(false);
                }
                else
                if(result == 3)
                {
                    gui_ShowNotify(ToolTipIcon.Warning, "ارتباط وی پی ان", "ارتباط همزمان اینترنت موفق نبود.", 1000);
                }

                // Saved into shared state so the next int_start call can read the previous outcome
                // from last_run.
                msts_App.last_run = result;
            }
        }
        private void evtnotf_Internet_Click(object sender, EventArgs e)
        {
            int_start("https://ssar.ir/");
        }
        private void evtnotf_Exit_Click(object sender, EventArgs e)
        {
            gui_ShowNotify(ToolTipIcon.Info, app_title, "امیدواریم که از برنامه لذت برده باشید.", 1000);
            System.Threading.Thread.Sleep(2000); 
            // Must be set before Close, otherwise evt_Frm_FormClosing treats this as a user close
            // and only hides the window; the Sleep above blocks the UI thread for two seconds
            // first.
            mvar_bExitFlag = true;
            this.Close();
        }
        //this function to one instance of form process policy
        protected override void WndProc(ref Message m)
        {
            // Only WM_SHOWME is handled here; every message, including this one, is still passed
            // to base.WndProc.
            if (m.Msg == NativeMethods.WM_SHOWME)
            {
                mlogger.logadd_event("xmsgyyyy0", "before");

                ShowMe();

                mlogger.logadd_event("xmsgyyyy9", "after");
                XApp.log_dump();
            }
            base.WndProc(ref m);
        }
        private void ShowMe()
        {
            // The prior window state is captured only for the log entry below.
            FormWindowState st = this.WindowState;

            mlogger.logadd_event("xmsgyyyy1", "before" + st.ToString());

            WindowState = System.Windows.Forms.FormWindowState.Normal;

            // Set focus
            bool wasTopMost = TopMost;
            // Setting TopMost and immediately restoring it brings the window above others without
            // leaving it permanently on top.
            TopMost = true;
            TopMost = wasTopMost;

            this.Show();

            // Re-applies the top-right placement, so a restored window always returns to that
            // corner.
            AGUI.apply_frm__startup_topright(this);

        }
        #endregion
        //===========================================================|

        private void vpn_Create()
        {
            //vpn
            File.WriteAllBytes(msts_App.vpnFilePath, Properties.Resources.VPNOr1);

        }
        /// <summary>
        /// Opens the file at vpnFilePath through the shell with its associated program; the file
        /// exists only after vpn_Create has run, which the Load handler does first.
        /// </summary>
        private void vpn_Change(bool DefaultGateway)
        {
            {
                 System.Diagnostics.Process.Start(msts_App.vpnFilePath);
            }
        }
        private void vpn_CheckConnectingxxxx()
        {
        }

        /// <summary>
        /// Wired in InitializeComponent; all load-time work, including the hosts update and VPN
        /// launch, happens through intr_gui_load.
        /// </summary>
        private void FrmFirst_Load(object sender, EventArgs e)
        {
            intr_gui_load();
        }

        private void btnStartvpn_Click(object sender, EventArgs e)
        {
            vpn_Change(false);
        }

        private void linkURLcheck_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the address held in ACnst.urlws_google with the default handler.
            System.Diagnostics.Process.Start(ACnst.urlws_google);
        }

        private void linkURLcontact_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://dradato.example/contact");
        }

        private void linkURLshop_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://dradato.example/shop");
        }

        private void linkURLhelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://dradato.example/sabtconnect");
        }

        /// <summary>
        /// Opens the site in AOS.progf_iexpl_app directly, without the route preparation that
        /// btnURLvpn2_Click performs through int_start.
        /// </summary>
        private void linkURLVpn2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

            System.Diagnostics.Process.Start(AOS.progf_iexpl_app, "https://newra.ssaa.ir/");
        }

        private void btnURLvpn1_Click(object sender, EventArgs e)
        {
            int_start("https://ssar.ir/");
        }

        private void btnURLvpn2_Click(object sender, EventArgs e)
        {
            int_start("https://newra.ssaa.ir/");
        }

        /// <summary>
        /// Disposing components disposes the tray icon and its menu along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout for the buttons, links and picture; several of the texts set here are
        /// overwritten by intr_gui_init right after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnStartvpn = new System.Windows.Forms.Button();
            this.btnURLvpn1 = new System.Windows.Forms.Button();
            this.linkURLshop = new System.Windows.Forms.LinkLabel();
            this.linkURLcontact = new System.Windows.Forms.LinkLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.linkURLhelp = new System.Windows.Forms.LinkLabel();
            this.btnURLvpn2 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnStartvpn
            // 
            this.btnStartvpn.Location = new System.Drawing.Point(225, 122);
            this.btnStartvpn.Name = "btnStartvpn";
            this.btnStartvpn.Size = new System.Drawing.Size(89, 23);
            this.btnStartvpn.TabIndex = 0;
            this.btnStartvpn.Text = "start vpn";
            this.btnStartvpn.UseVisualStyleBackColor = true;
            this.btnStartvpn.Click += new System.EventHandler(this.btnStartvpn_Click);
            // 
            // btnURLvpn1
            // 
            this.btnURLvpn1.Location = new System.Drawing.Point(225, 171);
            this.btnURLvpn1.Name = "btnURLvpn1";
            this.btnURLvpn1.Size = new System.Drawing.Size(89, 23);
            this.btnURLvpn1.TabIndex = 1;
            this.btnURLvpn1.Text = "sample url";
            this.btnURLvpn1.UseVisualStyleBackColor = true;
            this.btnURLvpn1.Click += new System.EventHandler(this.btnURLvpn1_Click);
            // 
            // linkURLshop
            // 
            this.linkURLshop.Location = new System.Drawing.Point(225, 33);
            this.linkURLshop.Name = "linkURLshop";
            this.linkURLshop.Size = new System.Drawing.Size(59, 13);
            this.linkURLshop.TabIndex = 2;
            this.linkURLshop.TabStop = true;
            this.linkURLshop.Text = "shop";
            this.linkURLshop.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkURLshop_LinkClicked);
            // 
            // linkURLcontact
            // 
            this.linkURLcontact.Location = new System.Drawing.Point(225, 9);
            this.linkURLcontact.Name = "linkURLcontact";
            this.linkURLcontact.Size = new System.Drawing.Size(59, 14);
            this.linkURLcontact.TabIndex = 3;
            this.linkURLcontact.TabStop = true;
            this.linkURLcontact.Text = "contact";
            this.linkURLcontact.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkURLcontact_LinkClicked);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(3, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(220, 220);
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            // 
            // linkURLhelp
            // 
            this.linkURLhelp.Location = new System.Drawing.Point(225, 104);
            this.linkURLhelp.Name = "linkURLhelp";
            this.linkURLhelp.Size = new System.Drawing.Size(59, 13);
            this.linkURLhelp.TabIndex = 6;
            this.linkURLhelp.TabStop = true;
            this.linkURLhelp.Text = "help";
            this.linkURLhelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkURLhelp_LinkClicked);
            // 
            // btnURLvpn2
            // 
            this.btnURLvpn2.Location = new System.Drawing.Point(225, 196);
            this.btnURLvpn2.Name = "btnURLvpn2";
            this.btnURLvpn2.Size = new System.Drawing.Size(89, 23);
            this.btnURLvpn2.TabIndex = 8;
            this.btnURLvpn2.Text = "sample url";
            this.btnURLvpn2.UseVisualStyleBackColor = true;
            this.btnURLvpn2.Click += new System.EventHandler(this.btnURLvpn2_Click);
            // 
            // FrmFirst
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(316, 224);
            this.Controls.Add(this.btnURLvpn2);
            this.Controls.Add(this.linkURLhelp);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.linkURLcontact);
            this.Controls.Add(this.linkURLshop);
            this.Controls.Add(this.btnURLvpn1);
            this.Controls.Add(this.btnStartvpn);
            this.Name = "FrmFirst";
            this.Text = "FrmFirst";
            this.Load += new System.EventHandler(this.FrmFirst_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
