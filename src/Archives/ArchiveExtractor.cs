using System;
using System.Collections.Generic;
using System.IO;
using Buffers;

namespace Archives
{
    /// <summary>
    /// The extract job that the node classes hand to QuestionProgressDialog. It copies the entries
    /// of an IArchiveNode.ListingState into the folder in its Path.
    /// </summary>
    internal static class ArchiveExtractor
    {
        /// <summary>
        /// Bytes read and written per ExtractEntry step.
        /// </summary>
        private const uint ChunkSize = 65536U;

        /// <summary>
        /// The QuestionProgressDialog.WorkerStartFunc: param is the ListingState. Returns 0 when
        /// done, 1 when the user cancelled, or an error code (-201 a file or folder could not be
        /// created, -205 no buffer, or the reader's code).
        /// </summary>
        public static int ExtractWorker(object param
                        , QuestionProgressDialog.ContinueFunc onContinue, object continueParam
                        , QuestionProgressDialog.QuestionFunc onQuestion, object questionParam
                        , QuestionProgressDialog.FileProgressFunc onNextFile, object nextFileParam)
        {
            IArchiveNode.ListingState state = (IArchiveNode.ListingState)param;
            BufferPointer buffer = new BufferPointer(ChunkSize);
            if (BufferPointer.AreEqual(buffer, null))
                return -205;
            ExtractContext context = new ExtractContext
            {
                Buffer = buffer,
                OnContinue = onContinue,
                ContinueParam = continueParam,
                OnQuestion = onQuestion,
                QuestionParam = questionParam,
                OnNextFile = onNextFile,
                NextFileParam = nextFileParam
            };
            return ExtractList(context, state.Owner, state.Children, state.Path);
        }

        private class ExtractContext
        {
            public BufferPointer Buffer;
            public QuestionProgressDialog.ContinueFunc OnContinue;
            public object ContinueParam;
            public QuestionProgressDialog.QuestionFunc OnQuestion;
            public object QuestionParam;
            public QuestionProgressDialog.FileProgressFunc OnNextFile;
            public object NextFileParam;
        }

        /// <summary>
        /// Extracts every visible entry of list, which belongs to owner, into directory.
        /// </summary>
        private static int ExtractList(ExtractContext context, IArchiveNode owner, List<ArchiveEntry> list, string directory)
        {
            foreach (ArchiveEntry entry in list)
            {
                // Unnamed entries, "." and ".." and other hidden entries are never written.
                string name = entry.GetName();
                if (string.IsNullOrEmpty(name) || !entry.IsVisible())
                    continue;
                string target = Path.Combine(directory, ToFileName(name));
                int ret;
                if (entry.IsDirectory())
                    ret = ExtractDirectory(context, owner, entry, target);
                else
                    ret = ExtractFile(context, owner, entry, target);
                if (ret != 0)
                    return ret;
            }
            return 0;
        }

        /// <summary>
        /// Creates the folder (or asks about the one in the way) and extracts its entries.
        /// </summary>
        private static int ExtractDirectory(ExtractContext context, IArchiveNode owner, ArchiveEntry entry, string target)
        {
            if (!context.OnNextFile(target, 0UL, 0UL, context.NextFileParam))
                return 1;

            // A file in the way: OK skips the folder. The folder exists: Yes extracts into it.
            int answer;
            if (AskAboutTarget(context, target, true, out answer))
                return answer;
            if (!Directory.Exists(target))
            {
                try
                {
                    Directory.CreateDirectory(target);
                }
                catch (Exception)
                {
                    return -201;
                }
            }

            // The child node is the one GetEntry built for this entry; build it here if the tree
            // has not done so.
            IArchiveNode child = entry.GetParent();
            if (child == null)
            {
                int index = owner.GetChildren().IndexOf(entry);
                if (index < 0)
                    return -207;
                child = owner.GetEntry((uint)index);
            }
            int ret = child.GetChildCount();
            if (ret != 0)
                return ret;
            return ExtractList(context, child, child.GetChildren(), target);
        }

        /// <summary>
        /// Creates the file (or asks about the one in the way) and copies the entry's bytes.
        /// </summary>
        private static int ExtractFile(ExtractContext context, IArchiveNode owner, ArchiveEntry entry, string target)
        {
            ulong size = entry.GetSize();
            if (!context.OnNextFile(target, 0UL, size, context.NextFileParam))
                return 1;

            // A folder in the way: OK skips the file. The file exists: Yes overwrites it.
            int answer;
            if (AskAboutTarget(context, target, false, out answer))
                return answer;

            FileStream stream;
            try
            {
                stream = new FileStream(target, FileMode.Create, FileAccess.Write);
            }
            catch (Exception)
            {
                return -201;
            }
            int ret;
            try
            {
                ret = owner.ExtractEntry(stream, entry, context.Buffer, ChunkSize, context.OnContinue, context.ContinueParam);
            }
            finally
            {
                stream.Close();
            }
            if (ret != 0)
            {
                // A cancelled or failed copy leaves no partial file behind.
                try
                {
                    File.Delete(target);
                }
                catch (Exception)
                {
                }
                return ret;
            }
            try
            {
                File.SetLastWriteTime(target, entry.GetModified());
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Asks about what already has target's name before a folder (directory true) or a file is
        /// extracted there. Something of the other kind in the way: OK skips the entry, Cancel
        /// stops. One of the same kind: Yes goes on, No skips the entry, Cancel stops. Returns false
        /// to go on; otherwise ret is 0 to skip the entry or 1 to stop.
        /// </summary>
        private static bool AskAboutTarget(ExtractContext context, string target, bool directory, out int ret)
        {
            QuestionProgressDialog.QuestionAnswer answer;
            ret = 1;
            if (directory ? File.Exists(target) : Directory.Exists(target))
            {
                answer = context.OnQuestion(target, directory ? QuestionProgressDialog.QuestionKind.DiskOk : QuestionProgressDialog.QuestionKind.FileOk, context.QuestionParam);
                if (answer == QuestionProgressDialog.QuestionAnswer.Ok)
                    ret = 0;
                return true;
            }
            if (!(directory ? Directory.Exists(target) : File.Exists(target)))
                return false;
            answer = context.OnQuestion(target, directory ? QuestionProgressDialog.QuestionKind.DiskYesNo : QuestionProgressDialog.QuestionKind.FileYesNo, context.QuestionParam);
            if (answer == QuestionProgressDialog.QuestionAnswer.No)
                ret = 0;
            return answer != QuestionProgressDialog.QuestionAnswer.Yes;
        }

        /// <summary>
        /// Replaces the characters a file name cannot hold here, such as a path separator, with
        /// '_', so that every entry stays inside the target folder.
        /// </summary>
        private static string ToFileName(string name)
        {
            char[] chars = name.ToCharArray();
            char[] invalid = Path.GetInvalidFileNameChars();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0 || chars[i] == '/' || chars[i] == '\\')
                    chars[i] = '_';
            }
            return new string(chars);
        }
    }
}
