/*
 * Modal progress dialog that runs a ProgressJob on a thread-pool thread and shows how many sectors
 * it has done. ShowProgress starts RunWorker through an asynchronous delegate, then blocks in
 * ShowDialog. The job reports through WrappedDoContinue, which marshals UpdateProgress onto the UI
 * thread with Invoke and hands back whether to go on. Cancel asks for confirmation in a
 * YesNoDialog, and only Yes clears flgDoContinue so the next report returns 0. When the job
 * returns, OnFinished stores its code in ResultCode and closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Archives
{
    class ProgressDialog : Form
    {
        /// <summary>
        /// Job's return value, or -202 when the job threw.
        /// </summary>
        public int ResultCode;

        private Label pProgressLabel;
        private ProgressBar pProgressBar;
        private YesNoDialog pYesNoMessageBox;

        private ProgressJob pDoFunction;

        private object pDoParam;
        private volatile bool flgDoContinue;
        /// <summary>
        /// True while the cancel confirmation is open, so OnFinished can dismiss it when the job
        /// ends first.
        /// </summary>
        private volatile bool flgQuestioning;

        private delegate int WorkerFunc(ProgressDialog pThis);
        private WorkerFunc pAsyncDelegate;

        public ProgressDialog(ProgressJob pDoFunction, object pDoParam)
        {
            this.pDoFunction = pDoFunction;
            this.pDoParam = pDoParam;

            bool bHasComponentsBeenInizialized = false;
            try
            {
                this.InitializeComponent();
                bHasComponentsBeenInizialized = true;
            }
            finally
            {
                if (!bHasComponentsBeenInizialized)
                {
                    this.Dispose(true);
                }
            }
        }

        private void InitializeComponent()
        {
            Text = ResourceLookup.GetText("PdCaption");

            Size kSize = new Size(ProgressDialog.ToPixel(27), ProgressDialog.ToPixel(11));
            this.Size = kSize;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;

            Button pPdCancelButton = ControlFactory.CreateButton(18, 6, 7, 2, "PdCancelButton", 1);
            pPdCancelButton.Click += new EventHandler(this.PdCancelButton_Click);
            this.pProgressLabel = ControlFactory.CreateLabel(2, 5, 11, 2, "", 2);
            this.pProgressBar = ControlFactory.CreateProgressBar(1, 2, 24, 2, 3);

            this.Controls.Add(pPdCancelButton);
            this.Controls.Add(this.pProgressLabel);
            this.Controls.Add(this.pProgressBar);

            this.AcceptButton = pPdCancelButton;

            this.pYesNoMessageBox = new YesNoDialog();
        }

        public void ShowProgress(Form pParent)
        {
            this.flgDoContinue = true;
            this.flgQuestioning = false;

            // The window handle is created here, so the worker's Invoke calls have a target even
            // before ShowDialog runs.
            IntPtr hWnd = this.Handle;

            this.pAsyncDelegate = RunWorker;
            // The delegate is passed as async state and kept in pAsyncDelegate so OnWorkerDone can
            // call EndInvoke on it.
            this.pAsyncDelegate.BeginInvoke(this, OnWorkerDone, this.pAsyncDelegate);

            this.ShowDialog(pParent);
        }

        private void PdCancelButton_Click(object sender, EventArgs e)
        {
            if (this.flgDoContinue)
            {
                this.flgQuestioning = true;
                DialogResult pDialogResult
                        = this.pYesNoMessageBox.ShowDialog(this);
                if (pDialogResult == DialogResult.Yes)
                {
                    this.flgDoContinue = false;
                }
                this.flgQuestioning = false;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool UpdateProgress(uint ulSectorNum, uint ulAllSectorNum)
        {
            this.pProgressLabel.Text
                    = String.Format("{0} / {1}", ulSectorNum, ulAllSectorNum);
            this.pProgressBar.Minimum = 0;
            // Values are scaled down by 128 to fit the bar: 300000 sectors gives Maximum 2343, and
            // sector 128000 gives Value 1000.
            this.pProgressBar.Maximum = (int)(ulAllSectorNum / 128);
            this.pProgressBar.Value = (int)(ulSectorNum / 128);
            return this.flgDoContinue;
        }

        private void OnWorkerDone(IAsyncResult result)
        {
            try
            {
                pAsyncDelegate.EndInvoke(result);
            }
            catch (Exception)
            {
                // A job that throws ends as a failed read, so the dialog still closes.
                this.BeginInvoke(new FinishFunc(this.OnFinished), -202);
            }
        }

        private void OnFinished(int iRet)
        {
            if (iRet == 0)
            {
                if (this.flgQuestioning)
                {
                    // Setting the open YesNoDialog's DialogResult closes it as if No were pressed,
                    // so the waiting cancel handler returns without touching flgDoContinue.
                    this.pYesNoMessageBox.DialogResult = DialogResult.No;
                }
                this.flgDoContinue = false;
            }
            else if (iRet == 1)
            {
            }
            else
            {
                if (this.flgQuestioning)
                {
                    this.pYesNoMessageBox.DialogResult = DialogResult.No;
                    this.flgQuestioning = false;
                }
                this.flgDoContinue = false;
            }
            this.ResultCode = iRet;

            // Assigning DialogResult ends the modal ShowDialog in ShowProgress, whatever the
            // result code.
            this.DialogResult = DialogResult.No;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private delegate bool ProgressFunc(uint ulSectorNum
                                                , uint ulAllSectorNum);
        private delegate void FinishFunc(int iRet);

        private static byte WrappedDoContinue(uint ulSectorNum
                                            , uint ulAllSectorNum
                                            , object pParam)
        {
            ProgressDialog pThis = pParam as ProgressDialog;

            object[] pArgs = { ulSectorNum, ulAllSectorNum };
            bool bContinue = (bool)(pThis.Invoke(new ProgressFunc(pThis.UpdateProgress)
                                , pArgs));
            // The job's callback returns a byte, so true and false become 1 and 0.
            return bContinue ? (byte)1 : (byte)0;
        }

        private static int RunWorker(ProgressDialog pThis)
        {
            int iRet = pThis.pDoFunction(pThis.pDoParam
                    , new Buffers.ProgressCallback(ProgressDialog.WrappedDoContinue), pThis);

            object[] pArgs = { iRet };
            // Invoke blocks the worker until OnFinished has run on the UI thread.
            pThis.Invoke(new FinishFunc(pThis.OnFinished), pArgs);

            return 0;
        }

        static int ToPixel(int nNum)
        {
            return nNum * 12;
        }
    }
}
