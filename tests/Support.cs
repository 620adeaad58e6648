using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.Bytes;
using Archives;
using Buffers;
using Xunit;

// Mono's Windows Forms (fontconfig under it) crashes when several threads make windows at once,
// so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// What the test files share: running the Debian tools that make images, temp folders, opening
	/// an image through the format search, and driving the main window by reflection.
	/// </summary>
	internal static class Support
	{
		/// <summary>
		/// Runs tool (from /usr/sbin when it is there) with input on its standard input and
		/// returns its exit code, with what it wrote to standard error.
		/// </summary>
		internal static int RunTool(string tool, string arguments, out string error, string input = null)
		{
			string output;
			return RunTool(tool, arguments, out output, out error, input);
		}

		/// <summary>
		/// RunTool that also returns what the tool wrote to standard output.
		/// </summary>
		internal static int RunTool(string tool, string arguments, out string output, out string error, string input = null)
		{
			ProcessStartInfo info = new ProcessStartInfo(File.Exists("/usr/sbin/" + tool) ? "/usr/sbin/" + tool : tool, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardInput = input != null;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.EnvironmentVariables["MTOOLS_SKIP_CHECK"] = "1";
			using (Process p = Process.Start(info))
			{
				if (input != null)
				{
					p.StandardInput.Write(input);
					p.StandardInput.Close();
				}
				output = p.StandardOutput.ReadToEnd();
				error = p.StandardError.ReadToEnd();
				p.WaitForExit();
				return p.ExitCode;
			}
		}

		internal static void Run(string tool, string arguments, string input = null)
		{
			string error;
			Assert.True(RunTool(tool, arguments, out error, input) == 0, tool + " failed: " + error);
		}

		/// <summary>
		/// A new empty folder under the temp path; the test deletes it in Dispose.
		/// </summary>
		internal static string NewFolder(string prefix)
		{
			string dir = Path.Combine(Path.GetTempPath(), prefix + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		internal static BytePointer PathOf(string file)
		{
			return new NativeString(file, NativeString.EncodingKind).Bytes;
		}

		internal static Tag NewDriver()
		{
			Tag tag = ByteSearch.CreateDriver();
			ByteSearch.ResetDriver(tag);
			return tag;
		}

		/// <summary>
		/// Opens file through the format search, as Disk → Open does, and returns the driver.
		/// </summary>
		internal static Tag OpenDisk(string file, out int status)
		{
			Tag tag = NewDriver();
			status = ByteSearch.ExecuteDefault(tag, PathOf(file), 1);
			return tag;
		}

		/// <summary>
		/// A 1.44 MB FAT12 floppy in dir holding A.TXT with text; returns its path.
		/// </summary>
		internal static string MakeFloppy(string dir, string text)
		{
			File.WriteAllText(Path.Combine(dir, "a.txt"), text);
			return MakeFloppy(dir, Path.Combine(dir, "a.txt"), "::A.TXT");
		}

		/// <summary>
		/// A 1.44 MB FAT12 floppy (floppy.img in dir) holding file, copied by mcopy to target
		/// ("::" keeps its name); returns its path.
		/// </summary>
		internal static string MakeFloppy(string dir, string file, string target)
		{
			string floppy = Path.Combine(dir, "floppy.img");
			Run("mkfs.fat", "-C \"" + floppy + "\" 1440");
			Run("mcopy", "-i \"" + floppy + "\" \"" + file + "\" " + target);
			return floppy;
		}

		/// <summary>
		/// Writes the first entry of the MBR at the start of disk (a partition of type from sector
		/// start, count sectors long) and the boot signature.
		/// </summary>
		internal static void WritePartition(byte[] disk, byte type, uint start, uint count)
		{
			disk[446 + 4] = type;
			BitConverter.GetBytes(start).CopyTo(disk, 446 + 8);
			BitConverter.GetBytes(count).CopyTo(disk, 446 + 12);
			disk[510] = 0x55;
			disk[511] = 0xAA;
		}

		/// <summary>
		/// Wraps volume as an MBR partition of type from sector 2048 of a disk (disk.img beside vdi,
		/// deleted after) and converts that disk to the VDI vdi, so that it opens without the
		/// geometry dialog.
		/// </summary>
		internal static void WriteVdi(string volume, byte type, string vdi)
		{
			long size = new FileInfo(volume).Length;
			string disk = Path.Combine(Path.GetDirectoryName(vdi), "disk.img");
			byte[] mbr = new byte[512];
			WritePartition(mbr, type, 2048u, (uint)(size / 512));
			using (FileStream f = File.Create(disk))
			{
				f.Write(mbr, 0, mbr.Length);
				f.SetLength(size + (1L << 20));
			}
			Run("dd", "if=\"" + volume + "\" of=\"" + disk + "\" bs=1M seek=1 conv=sparse,notrunc status=none");
			Run("qemu-img", "convert -O vdi \"" + disk + "\" \"" + vdi + "\"");
			File.Delete(disk);
		}

		/// <summary>
		/// 16 MiB disk: MBR with one FAT16 partition (type 6) from sector 2048, holding a text file
		/// and 300000 random bytes (big.bin, also left in dir).
		/// </summary>
		internal static string MakeRawDisk(string dir)
		{
			string part = Path.Combine(dir, "part.img");
			using (FileStream f = File.Create(part))
				f.SetLength(14L << 20);
			Run("mkfs.fat", "-F 16 \"" + part + "\"");
			byte[] big = new byte[300000];
			new Random(11).NextBytes(big);
			File.WriteAllBytes(Path.Combine(dir, "big.bin"), big);
			File.WriteAllText(Path.Combine(dir, "small.txt"), "hello\n");
			Run("mcopy", "-i \"" + part + "\" \"" + Path.Combine(dir, "big.bin") + "\" \"" + Path.Combine(dir, "small.txt") + "\" ::");
			byte[] disk = new byte[16 << 20];
			byte[] fat = File.ReadAllBytes(part);
			Array.Copy(fat, 0, disk, 2048 * 512, fat.Length);
			WritePartition(disk, 6, 2048u, (uint)(fat.Length / 512));
			string raw = Path.Combine(dir, "raw.img");
			File.WriteAllBytes(raw, disk);
			return raw;
		}

		/// <summary>
		/// Opens file, checks its kind, that the partition scan finds one FAT partition (the whole
		/// disk when wholeDisk is 1) and returns the first length bytes of the disk.
		/// </summary>
		internal static byte[] ReadDisk(string file, uint kind, byte wholeDisk, long length)
		{
			int status;
			Tag tag = OpenDisk(file, out status);
			Assert.Equal(0, status);
			return ReadDisk(tag, kind, wholeDisk, length);
		}

		/// <summary>
		/// The same for a disk already open in tag, which it closes.
		/// </summary>
		internal static byte[] ReadDisk(Tag tag, uint kind, byte wholeDisk, long length)
		{
			Assert.Equal(kind, tag.Kind);
			try
			{
				DiskGeometry2 geometry = default(DiskGeometry2);
				ByteSearch.QueryGeometry(tag, ref geometry);
				Assert.True((long)geometry.TotalSectors * geometry.SectorSize >= length);
				Buffers.Cursor partitions = ByteSearch.CreatePending();
				ByteSearch.ResetPending(partitions);
				Assert.Equal(0, wholeDisk != 0 ? ByteSearch.AcquireCell(partitions, tag) : ByteSearch.AcquireHandle(partitions, tag));
				Assert.Equal(1u, partitions.Count);
				Assert.Equal(2u, (uint)partitions.Blocks[0].Checksum);
				if (wholeDisk != 0)
					Assert.Equal((long)geometry.TotalSectors, (long)partitions.Blocks[0].Length);
				ByteSearch.ClosePending(partitions);
				byte[] data = new byte[length];
				BufferPointer buffer = new BufferPointer(1u << 20);
				for (long position = 0; position < length; position += 1 << 20)
				{
					uint count = (uint)Math.Min(1L << 20, length - position);
					Assert.Equal(0, ByteSearch.ReadFromDriver(tag, position, count, buffer));
					for (int i = 0; i < count; i++)
						data[position + i] = buffer[i];
				}
				return data;
			}
			finally
			{
				ByteSearch.CloseDriver(tag);
			}
		}

		/// <summary>
		/// A main window with image opened as Disk → Open does.
		/// </summary>
		internal static MainForm Open(string image)
		{
			MainForm form = new MainForm();
			Call(form, "OpenImageFile", image);
			return form;
		}

		/// <summary>
		/// Open that checks that no message box or dialog came up on the way.
		/// </summary>
		internal static MainForm OpenWithoutDialogs(string image)
		{
			MainForm opened = null;
			Assert.Empty(Messages(() => opened = Open(image)));
			return opened;
		}

		internal static object Get(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
		}

		internal static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
		}

		/// <summary>
		/// Runs action and returns the texts of the message boxes it shows, each closed (as by its
		/// OK button), and the captions of the other dialogs, each filled in by answer (when
		/// given) and answered with its accept button, by a timer that ticks inside their modal
		/// loops. Dialogs of tests running on other threads are left alone.
		/// </summary>
		internal static List<string> Messages(Action action, Action<Form> answer = null)
		{
			List<string> texts = new List<string>();
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += (sender, e) =>
				{
					List<Form> dialogs = new List<Form>();
					foreach (Form form in Application.OpenForms)
						if (form.Modal && !form.InvokeRequired)
							dialogs.Add(form);
					foreach (Form dialog in dialogs)
					{
						if (dialog.GetType().Name == "MessageBoxForm")
						{
							texts.Add((string)Get(dialog, "msgbox_text"));
							dialog.DialogResult = DialogResult.OK;
						}
						else
						{
							texts.Add(dialog.Text);
							if (answer != null)
								answer(dialog);
							((Button)dialog.AcceptButton).PerformClick();
						}
					}
				};
				timer.Start();
				action();
			}
			return texts;
		}

		internal static TreeView Tree(MainForm form)
		{
			return (TreeView)Get(form, "treeView");
		}

		internal static IArchiveNode NodeOf(TreeNode node)
		{
			return (IArchiveNode)Get(node.Tag, "Filesystem");
		}

		/// <summary>
		/// Expands node as a click on its plus would and returns its child folder text.
		/// </summary>
		internal static TreeNode Child(MainForm form, TreeNode node, string text)
		{
			Call(form, "TreeView_BeforeExpand", form, new TreeViewCancelEventArgs(node, false, TreeViewAction.Expand));
			foreach (TreeNode child in node.Nodes)
				if (child.Text == text)
					return child;
			throw new Exception("no folder " + text);
		}

		/// <summary>
		/// Selects node as a click on the tree would and returns the list's rows (name, size, date).
		/// </summary>
		internal static List<string[]> Select(MainForm form, TreeNode node)
		{
			Call(form, "TreeView_AfterSelect", form, new TreeViewEventArgs(node));
			return Rows(form);
		}

		/// <summary>
		/// rows sorted by name in ordinal order.
		/// </summary>
		internal static List<string[]> ByName(List<string[]> rows)
		{
			rows.Sort((x, y) => string.CompareOrdinal(x[0], y[0]));
			return rows;
		}

		internal static List<string[]> Rows(MainForm form)
		{
			ListView list = (ListView)Get(form, "listView");
			List<string[]> rows = new List<string[]>();
			foreach (ListViewItem item in list.Items)
				rows.Add(new string[] { item.SubItems[0].Text, item.SubItems[1].Text, item.SubItems[2].Text });
			return rows;
		}

		/// <summary>
		/// A size as the list shows it.
		/// </summary>
		internal static string Size(ulong size)
		{
			return size.ToString(ResourceLookup.GetText("NmSizeFormat"));
		}

		/// <summary>
		/// Extracts entries of node into target, as Extract does, answering every question with
		/// answer and noting it (kind and file name) in questions; returns the worker's result.
		/// </summary>
		internal static int Extract(IArchiveNode node, List<ArchiveEntry> entries, string target, QuestionProgressDialog.QuestionAnswer answer, List<string> questions)
		{
			IArchiveNode.ListingState state = new IArchiveNode.ListingState();
			state.Owner = node;
			state.Children = entries;
			state.Path = target;
			return ArchiveExtractor.ExtractWorker(state,
				(done, total, p) => true, null,
				(name, kind, p) => { questions.Add(kind + " " + Path.GetFileName(name)); return answer; }, null,
				(name, done, total, p) => true, null);
		}

		/// <summary>
		/// The folder trees hold the same names and file bytes.
		/// </summary>
		internal static void AssertSameTree(string expected, string actual)
		{
			Assert.Equal(Directory.GetDirectories(expected).Length, Directory.GetDirectories(actual).Length);
			Assert.Equal(Directory.GetFiles(expected).Length, Directory.GetFiles(actual).Length);
			foreach (string file in Directory.GetFiles(expected))
				Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(actual, Path.GetFileName(file))));
			foreach (string sub in Directory.GetDirectories(expected))
				AssertSameTree(sub, Path.Combine(actual, Path.GetFileName(sub)));
		}
	}
}
