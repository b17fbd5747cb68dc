/*
 * Shows a modal progress dialog with a marquee bar while a CsAsyncTask runs through BeginInvoke,
 * receiving this form as its argument. The task and the dialog share state only through fields:
 * ProgressMessage is copied to the label on each timer tick, and IsCanceled is raised by Cancel or
 * by a close request. A 20 ms polling timer closes the dialog with DialogResult.OK once the call
 * has completed, or with Abort when it threw, and until then closing is refused. Minimizing the
 * dialog hides its owner.
 */
using System;
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;

using Lanrovia.Common;
using Lanrovia.Common.UI;

namespace Torsavia.UI
{
    public partial class FormAsyncTask : Form
    {
        CsAsyncTask asyncTask;
        object userObject;
        bool isCanceled = false;
        bool cancelable;

        public object UserObject
        {
            get { return userObject; }
            set { userObject = value; }
        }

        public bool IsCanceled
        {
            get { return isCanceled; }
        }

        public FormAsyncTask(CsAsyncTask task,string title)
            :this(task,title,false)
        {
        }

        int response;
        string lastTitle = "";
        string progressMessage = "";
        public int Response
        {
            get
            {
                return response;
            }
            set
            {
                response = value;
            }
        }

        /// <summary>
        /// A non-cancelable dialog hides Cancel and the title-bar controls, so it ends only when
        /// the task does.
        /// </summary>
        public FormAsyncTask(CsAsyncTask task, string title,bool isCanceable)
        {
            asyncTask = task;
            InitializeComponent();

            if (String.IsNullOrEmpty(title))
            {
                Text = LanroviaUIResourceManager.GetText("処理中");
            }
            else
            {
                Text = LanroviaUIResourceManager.GetText(title);
            }
            // Kept so the title can be restored after the minimized dialog has shown the progress
            // message in it.
            lastTitle = Text;
            cancelable = isCanceable;
            if (!cancelable)
            {
                bCancel.Visible = false;
                this.ControlBox = false;
                this.ShowInTaskbar = false;
            }
            else
            {
                bCancel.Visible = true;
                this.ControlBox = true;
                this.ShowIcon = true;
            }
        }

        IAsyncResult syncRes;
        Form lastOwner;

        private void FormAsyncTask_Load(object sender, EventArgs e)
        {
            if (Owner != null)
            {
                Owner.Resize += new EventHandler(Owner_Resize);
                lastOwner = Owner;

                if (cancelable)
                {
                    ShowIcon = true;
                    Icon = Owner.Icon;
                }
            }
            // Started in Load, so the task begins only once the dialog is being shown; the timer
            // and closing handlers poll syncRes.
            syncRes = asyncTask.BeginInvoke(this, null, null);
            timerPolling.Start();
        }

        public string ProgressMessage
        {
            get
            {
                return progressMessage;
            }
            set
            {
                progressMessage = value;
            }
        }

        private void timerPolling_Tick(object sender, EventArgs e)
        {
            lProgressMessage.Text = progressMessage;
            if (this.WindowState == FormWindowState.Minimized)
            {
                Text = progressMessage;
            }
            else
            {
                Text = lastTitle;
            }
            if (syncRes.IsCompleted)
            {
                // EndInvoke ends the call and rethrows what the task threw; a failed task closes
                // the dialog with Abort.
                timerPolling.Stop();
                try
                {
                    asyncTask.EndInvoke(syncRes);
                    DialogResult = DialogResult.OK;
                }
                catch (Exception ex)
                {
                    LanroviaErrorManager.WriteError("FormAsyncTask", ex);
                    DialogResult = DialogResult.Abort;
                }
                Close();
            }
        }



        private void bCancel_Click(object sender, EventArgs e)
        {
            isCanceled = true;
            bCancel.Enabled = false;
        }

        private void FormAsyncTask_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close attempt while the task runs counts as a cancel request and is refused; the
            // timer closes the form afterwards.
            if (!syncRes.IsCompleted)
            {
                isCanceled = true;
                bCancel.Enabled = false;
                e.Cancel = true;
            }
        }

        private void FormAsyncTask_Resize(object sender, EventArgs e)
        {
            if (Owner != null)
            {
                // Minimizing hides the owner, and restoring shows it again.
                if (this.WindowState == FormWindowState.Minimized)
                {


                    Owner.Hide();
                }
                else
                {
                    Owner.Show();
                }
            }
        }

        private void Owner_Resize(object sender, EventArgs e)
        {

        }

        private void FormAsyncTask_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (Owner != null)
            {
                // Removes the handler added in Load and brings back an owner hidden by minimizing.
                Owner.Resize -= new EventHandler(Owner_Resize);
                Owner.Show();

            }
        }


    }
}
