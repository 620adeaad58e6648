/*
 * Modal progress dialog for a job that also reports per-file progress and asks the user questions
 * while it runs. The worker starts from the Load event, so the window is shown and its handle
 * exists before any callback arrives. RunWorker passes the job three static wrappers, each given
 * this dialog as its parameter. They use Invoke to run UpdateProgress, AskQuestion or
 * UpdateFileProgress on the UI thread and hand the answer back to the worker. flgDoContinue is the
 * shared stop signal: Cancel or closing the window clears it, and the job learns of it from the
 * next progress return. OnFinished records the result, sets flgFinished and closes the dialog.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Archives
{
    class QuestionProgressDialog : Form
    {
        /// <summary>
        /// Job's return value, or -202 when the job threw.
        /// </summary>
        public int ResultCode;

        private Label pPdHstrFileLabel;
        private Label pProgressLabel;
        private ProgressBar pProgressBar;

        private WorkerStartFunc pDoContinueFunction;

        private object pDoContinueParam;
        private volatile bool flgDoContinue;
        /// <summary>
        /// Set only by OnFinished on the UI thread; until then FormClosing refuses to close.
        /// </summary>
        private bool flgFinished;

        private delegate int WorkerFunc(QuestionProgressDialog pThis);
        private WorkerFunc pAsyncDelegate;

        public QuestionProgressDialog(WorkerStartFunc pDoContinueFunction, object pDoContinueParam)
        {
            this.pDoContinueFunction = pDoContinueFunction;
            this.pDoContinueParam = pDoContinueParam;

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

            Size kSize = new Size(QuestionProgressDialog.ToPixel(27), QuestionProgressDialog.ToPixel(13));
            this.Size = kSize;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;

            Button pPdCancelButton = ControlFactory.CreateButton(18, 8, 7, 2, "PdCancelButton", 1);
            pPdCancelButton.Click += new EventHandler(this.PdCancelButton_Click);
            this.pPdHstrFileLabel = ControlFactory.CreateLabel(1, 1, 24, 2, "", 2);
            this.pProgressLabel = ControlFactory.CreateLabel(2, 7, 11, 2, "", 3);
            this.pProgressBar = ControlFactory.CreateProgressBar(1, 4, 24, 2, 4);

            this.Controls.Add(pPdCancelButton);
            this.Controls.Add(this.pPdHstrFileLabel);
            this.Controls.Add(this.pProgressLabel);
            this.Controls.Add(this.pProgressBar);

            this.AcceptButton = pPdCancelButton;

            Load += new EventHandler(this.QuestionProgressDialog_Load);
            FormClosing += new FormClosingEventHandler(this.QuestionProgressDialog_FormClosing);
        }

        /// <summary>
        /// Blocks until OnFinished closes the dialog; the job is started by the Load handler, not
        /// here.
        /// </summary>
        public void ShowProgress(Form pParent)
        {
            this.ShowDialog(pParent);
        }

        /// <summary>
        /// Stops without confirmation; the job sees it only at its next progress or file callback.
        /// </summary>
        private void PdCancelButton_Click(object sender, EventArgs e)
        {
            if (this.flgDoContinue)
            {
                this.flgDoContinue = false;
            }
        }

        private void QuestionProgressDialog_Load(object sender, EventArgs e)
        {
            this.flgDoContinue = true;

            this.pAsyncDelegate = RunWorker;
            this.pAsyncDelegate.BeginInvoke(this, OnWorkerDone, this.pAsyncDelegate);
        }

        /// <summary>
        /// Closing the window while the worker runs counts as Cancel. The window stays until the
        /// worker has stopped, so its callbacks never reach a disposed form.
        /// </summary>
        private void QuestionProgressDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!this.flgFinished)
            {
                this.flgDoContinue = false;
                // A later close, such as the one OnFinished makes, passes once flgFinished is
                // true.
                e.Cancel = true;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool UpdateProgress(ulong ulPos, ulong ulAll)
        {
            this.pProgressLabel.Text
                    = String.Format("{0} / {1}", ulPos, ulAll);
            this.pProgressBar.Minimum = 0;
            // Example: ulAll of 100 gives 100/128 = 0, raised to 1 so Maximum stays positive and a
            // Value of 0 fits. ulAll of 1000000 gives 7812, and ulPos 500000 gives 3906.
            int iMax = (int)(ulAll / 128);
            if (iMax == 0)
            {
                iMax = 1;
            }
            this.pProgressBar.Maximum = iMax;
            this.pProgressBar.Value = (int)(ulPos / 128);
            return this.flgDoContinue;
        }

        private QuestionAnswer AskQuestion(string hstrName, QuestionKind nQuestion)
        {
            return ShowQuestion(this, hstrName, nQuestion);
        }

        /// <summary>
        /// Maps each QuestionKind to a message box, formatting the looked-up text with hstrName as
        /// {0}. OK-Cancel kinds answer Ok or Cancel, and Yes-No-Cancel kinds answer Yes, No or
        /// Cancel. A box closed any other way counts as Cancel.
        /// </summary>
        private static QuestionAnswer ShowQuestion(Form pParent, string hstrName, QuestionKind nQuestion)
        {
            QuestionAnswer eAnswer;
            if (nQuestion == QuestionKind.DiskOk)
            {
                DialogResult pDialogResult
                    = (MessageBox.Show(String.Format(ResourceLookup.GetText("EdDtfMessage")
                                , hstrName), "", MessageBoxButtons.OKCancel));
                if (pDialogResult == DialogResult.OK)
                {
                    eAnswer = QuestionAnswer.Ok;
                }
                else
                {
                    eAnswer = QuestionAnswer.Cancel;
                }
            }
            else if (nQuestion == QuestionKind.DiskYesNo)
            {
                DialogResult pDialogResult
                    = MessageBox.Show(String.Format(ResourceLookup.GetText("EdDtdMessage")
                                , hstrName), "", MessageBoxButtons.YesNoCancel);
                if (pDialogResult == DialogResult.Yes)
                {
                    eAnswer = QuestionAnswer.Yes;
                }
                else if (pDialogResult == DialogResult.No)
                {
                    eAnswer = QuestionAnswer.No;
                }
                else
                {
                    eAnswer = QuestionAnswer.Cancel;
                }
            }
            else if (nQuestion == QuestionKind.FileOk)
            {
                DialogResult pDialogResult
                    = MessageBox.Show(String.Format(ResourceLookup.GetText("EdFtdMessage")
                                , hstrName), "", MessageBoxButtons.OKCancel);
                if (pDialogResult == DialogResult.OK)
                {
                    eAnswer = QuestionAnswer.Ok;
                }
                else
                {
                    eAnswer = QuestionAnswer.Cancel;
                }
            }
            else if (nQuestion == QuestionKind.FileYesNo)
            {
                DialogResult pDialogResult
                    = MessageBox.Show(String.Format(ResourceLookup.GetText("EdFtfMessage")
                                , hstrName), "", MessageBoxButtons.YesNoCancel);
                if (pDialogResult == DialogResult.Yes)
                {
                    eAnswer = QuestionAnswer.Yes;
                }
                else if (pDialogResult == DialogResult.No)
                {
                    eAnswer = QuestionAnswer.No;
                }
                else
                {
                    eAnswer = QuestionAnswer.Cancel;
                }
            }
            else
            {
                // Any value outside the four kinds answers Yes without showing a box.
                eAnswer = QuestionAnswer.Yes;
            }

            return eAnswer;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool UpdateFileProgress(string hstrName, ulong ulPos, ulong ulAll)
        {
            // The file name label changes only here; UpdateProgress leaves it showing the last
            // file reported.
            this.pPdHstrFileLabel.Text = hstrName;
            this.pProgressLabel.Text
                    = String.Format("{0} / {1}", ulPos, ulAll);
            this.pProgressBar.Minimum = 0;
            int iMax = (int)(ulAll / 128);
            if (iMax == 0)
            {
                iMax = 1;
            }
            this.pProgressBar.Maximum = iMax;
            this.pProgressBar.Value = (int)(ulPos / 128);
            return this.flgDoContinue;
        }

        /// <summary>
        /// EndInvoke rethrows on this thread-pool callback any exception that escaped RunWorker,
        /// including one from the job.
        /// </summary>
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

        private void OnFinished(int ic)
        {
            // Result 0 and any code other than 1 clear flgDoContinue; 1 leaves it as it is.
            if (ic == 0)
            {
                this.flgDoContinue = false;
            }
            else if (ic == 1)
            {
            }
            else
            {
                this.flgDoContinue = false;
            }
            this.ResultCode = ic;

            // flgFinished must be set before DialogResult: setting DialogResult starts the close,
            // and FormClosing would cancel it while flgFinished is still false.
            this.flgFinished = true;
            this.DialogResult = DialogResult.No;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private delegate bool ReportProgressFunc(ulong ulPos
                                                    , ulong ulAll);
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool WrappedDoContinue
                                    (ulong ulPos, ulong ulAll, object pParam)
        {
            QuestionProgressDialog pThis = pParam as QuestionProgressDialog;

            object[] pArgs = { ulPos, ulAll };
            // Invoke waits for UpdateProgress on the UI thread and returns its flgDoContinue as
            // the answer to the job.
            bool b = (bool)pThis.Invoke(new ReportProgressFunc(pThis.UpdateProgress)
                                                    , pArgs);
            return b;
        }

        private delegate QuestionAnswer AskQuestionFunc(string hstrName, QuestionKind nQuestion);
        private static QuestionAnswer WrappedDoMessage
                        (string hstrName, QuestionKind nQuestion, object pParam)
        {
            QuestionProgressDialog pThis = pParam as QuestionProgressDialog;

            object[] pArgs = { hstrName, nQuestion };
            // The worker stays blocked until the user answers the message box, so the job waits on
            // every question.
            QuestionAnswer i = (QuestionAnswer)pThis.Invoke(new AskQuestionFunc(pThis.AskQuestion)
                                , pArgs);
            return i;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private delegate bool ReportFileFunc(string hstrName, ulong ulPos
                                                        , ulong ulAll);
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool WrappedDoNextFile(string hstrName, ulong ulPos
                                        , ulong ulAll, object pParam)
        {
            QuestionProgressDialog pThis = pParam as QuestionProgressDialog;

            object[] pArgs = { hstrName, ulPos, ulAll };
            return (bool)(pThis.Invoke(new ReportFileFunc(pThis.UpdateFileProgress)
                                , pArgs));
        }

        private delegate void FinishFunc(int iRet);

        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool ContinueFunc
                        (ulong ulPos, ulong ulAll, object pvParam);

        public delegate QuestionAnswer QuestionFunc
                        (string hstrName, QuestionKind nQuestion, object pvParam);

        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool FileProgressFunc
                        (string hstrName, ulong ulPos, ulong ulAll, object pvParam);

        /// <summary>
        /// Each callback is paired with the object passed back to it; RunWorker passes the dialog
        /// for all three so the static wrappers can find it.
        /// </summary>
        public delegate int WorkerStartFunc(object pv
                        , ContinueFunc hDoContinueFunc, object pvDoContinueParam
                        , QuestionFunc hDoMessageFunc, object pvDoMessageParam
                        , FileProgressFunc hDoNextFileFunc, object pvDoNextFileParam);

        /// <summary>
        /// Only these four values get a message box; ShowQuestion treats any other as answered Yes.
        /// </summary>
        public enum QuestionKind : int
        {
            FileYesNo = 3,
            FileOk = 2,
            DiskYesNo = 1,
            DiskOk = 0,
        }

        public enum QuestionAnswer : int
        {
            Cancel = 3,
            No = 2,
            Yes = 1,
            Ok = 0,
        }

        private static int RunWorker(QuestionProgressDialog pThis)
        {
            // A background thread does not keep the process alive if the UI exits while the job is
            // still running.
            Thread.CurrentThread.IsBackground = true;
            int iRet = pThis.pDoContinueFunction(pThis.pDoContinueParam
                        , new ContinueFunc(QuestionProgressDialog.WrappedDoContinue), pThis
                        , new QuestionFunc(QuestionProgressDialog.WrappedDoMessage), pThis
                        , new FileProgressFunc(QuestionProgressDialog.WrappedDoNextFile), pThis);

            object[] pArgs = { (int)iRet };
            // Invoke runs OnFinished on the UI thread and returns only after it has set the result
            // and started the close.
            pThis.Invoke(new FinishFunc(pThis.OnFinished), pArgs);

            return 0;
        }

        private static int ToPixel(int nNum)
        {
            return nNum * 12;
        }
    }
}
