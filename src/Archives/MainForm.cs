/*
 * Shows a disk image as a tree of filesystem volumes and folders beside a sortable file list, and
 * extracts chosen entries to a folder. OpenImageFile tries the image formats in turn through one
 * driver handle. OpenPartitions then mounts each recognised partition with the matching Open*
 * helper and adds it as a root tree node. The driver and partition data stay in diskHandle and
 * diskInfo until CloseDisk releases them. Folder contents are read lazily by BuildTree, and each
 * node's NodeTag keeps a child array aligned with the entry list so list rows can be linked back
 * to tree nodes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using App.Bytes;
using Buffers;

namespace Archives
{
	using NmArgList = List<ArchiveEntry>;
	using TreeDirNode = TreeNode;
	using ListOfDirNode = List<ArchiveEntry>;

	/// <summary>
	/// メインフォーム
	/// </summary>
	public partial class MainForm : Form
	{
		/// <summary>
		/// 起動引数
		/// </summary>
		public string ImagePath;

		//---------------------------------------------------------------
		// 画面表示用のフィールド
		//---------------------------------------------------------------
		/// <summary>
		/// スプリットコンテナ
		/// </summary>
		private SplitContainer splitContainer;

		/// <summary>
		/// ディレクトリツリー
		/// </summary>
		private TreeView treeView;

		/// <summary>
		/// ファイル一覧
		/// </summary>
		private ListView listView;

		/// <summary>
		/// 一覧のソート順
		/// </summary>
		private SortOrder sortOrder;
		/// <summary>
		/// Each column owns an ascending and a descending member; ListView_ColumnClick switches
		/// between the pair, and SetSortOrder maps the member to a comparer and header text.
		/// </summary>
		private enum SortOrder
		{
			DateDescending = 5,
			SizeDescending = 4,
			NameDescending = 3,
			DateAscending = 2,
			SizeAscending = 1,
			NameAscending = 0
		}

		/// <summary>
		/// ファイル一覧のファイル列
		/// </summary>
		private ColumnHeader nameColumn;

		/// <summary>
		/// ファイル一覧のサイズ列
		/// </summary>
		private ColumnHeader sizeColumn;

		/// <summary>
		/// ファイル一覧の日付列
		/// </summary>
		private ColumnHeader dateColumn;

		/// <summary>
		/// メニュー
		/// </summary>
		private MenuStrip menuStrip;

		/// <summary>
		/// ディスクメニュー
		/// </summary>
		private ToolStripMenuItem diskMenu;

		/// <summary>
		/// ディスク開くメニュー
		/// </summary>
		private ToolStripMenuItem openMenu;

		/// <summary>
		/// ディスク閉じるメニュー
		/// </summary>
		private ToolStripMenuItem closeMenu;

		/// <summary>
		/// ディスク終了メニュー
		/// </summary>
		private ToolStripMenuItem exitMenu;

		/// <summary>
		/// ファイルメニュー
		/// </summary>
		private ToolStripMenuItem fileMenu;

		/// <summary>
		/// ファイル展開メニュー
		/// </summary>
		private ToolStripMenuItem extractMenu;

		/// <summary>
		/// ヘルプメニュー
		/// </summary>
		private ToolStripMenuItem helpMenu;

		/// <summary>
		/// バージョン情報メニュー
		/// </summary>
		private ToolStripMenuItem aboutMenu;

		/// <summary>
		/// 右クリックメニュー展開メニュー
		/// </summary>
		private ToolStripMenuItem contextExtractMenu;

		/// <summary>
		/// ステータスストリップ
		/// </summary>
		private StatusStrip statusStrip;

		/// <summary>
		/// ステータスラベルディスク名
		/// </summary>
		private ToolStripStatusLabel diskStatusLabel;

		/// <summary>
		/// ステータスラベルメッセージ
		/// </summary>
		private ToolStripStatusLabel messageStatusLabel;

		//---------------------------------------------------------------
		// ディスク・ドライブ用のフィールド
		//---------------------------------------------------------------
		/// <summary>
		/// 開いているファイルのハンドル
		/// </summary>
		private Buffers.Tag diskHandle;

		/// <summary>
		/// ディスク情報
		/// </summary>
		private Buffers.Cursor diskInfo;

		/// <summary>
		/// 実行中フラグ
		/// </summary>
		private volatile bool running;

		/// <summary>
		/// 実行中フラグロック
		/// </summary>
		private Object runningLock;

		/// <summary>
		/// 画面の描画を行います。
		/// </summary>
		public MainForm()
		{
			// If InitializeComponent throws, initialized stays false and the finally block
			// disposes the partly built form before the exception leaves the constructor.
			bool initialized = default(bool);
			try
			{
				this.InitializeComponent();
				diskHandle = null;
				diskInfo = null;
				running = false;
				runningLock = new Object();
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Builds every control under suspended layout and wires its events. The tree image list
		/// order fixes the indexes used elsewhere: 0 hard disk, 1 floppy, 2 closed folder, 3 open
		/// folder; both list image lists hold 0 file and 1 folder. SetSortOrder runs only after the
		/// three columns exist, because it rewrites their header text, and it starts the list in
		/// name ascending order.
		/// </summary>
		private void InitializeComponent()
		{
			//---------------------------------------------------------------
			// イメージリストの生成
			//---------------------------------------------------------------
			ImageList treeImages = new ImageList
			{
				Images =
				{
						ResourceLookup.GetIcon("SmallHardDiskIcon"),
						ResourceLookup.GetIcon("SmallFloppyIcon"),
						ResourceLookup.GetIcon("SmallFolCloseIcon"),
						ResourceLookup.GetIcon("SmallFolOpenIcon")
				}
			};
			ImageList largeImages = new ImageList
			{
				Images =
				{
					ResourceLookup.GetIcon("LargeFileIcon"),
					ResourceLookup.GetIcon("LargeFolCloseIcon")
				}
			};
			ImageList smallImages = new ImageList
			{
				Images =
				{
					ResourceLookup.GetIcon("SmallFileIcon"),
					ResourceLookup.GetIcon("SmallFolCloseIcon")
				}
			};

			//---------------------------------------------------------------
			// メニューの全体を作る
			//---------------------------------------------------------------

			this.splitContainer = new SplitContainer();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();

			//---------------------------------------------------------------
			// ディレクトリツリーを作る
			//---------------------------------------------------------------
			this.treeView = new TreeView()
			{
				Dock = DockStyle.Fill,
				ImageList = treeImages,
				TreeViewNodeSorter = new TreeNodeComparer(),
				TabIndex = 0
			};
			this.treeView.BeforeExpand += this.TreeView_BeforeExpand;
			this.treeView.AfterSelect += this.TreeView_AfterSelect;

			//---------------------------------------------------------------
			// ファイル一覧を作る
			//---------------------------------------------------------------
			this.nameColumn = new ColumnHeader();
			this.sizeColumn = new ColumnHeader();
			this.dateColumn = new ColumnHeader();
			this.listView = new ListView()
			{
				Columns =
				{
					this.nameColumn,
					this.sizeColumn,
					this.dateColumn
				},
				Dock = DockStyle.Fill,
				TabIndex = 0,
				UseCompatibleStateImageBehavior = false,
				View = View.Details,
				LargeImageList = largeImages,
				SmallImageList = smallImages
			};
			this.nameColumn.Text = ResourceLookup.GetText("NmName");
			this.nameColumn.Width = 300;
			this.sizeColumn.Text = ResourceLookup.GetText("NmSize");
			this.sizeColumn.Width = 100;
			this.sizeColumn.TextAlign = HorizontalAlignment.Right;
			this.dateColumn.Text = ResourceLookup.GetText("NmUpdateDate");
			this.dateColumn.Width = 120;

			//---------------------------------------------------------------
			// メニューを作る
			//---------------------------------------------------------------
			this.menuStrip = new MenuStrip();
			this.menuStrip.SuspendLayout();
			var separators = new ToolStripSeparator[2];
			for (int i = 0; i < separators.Length; ++i)
				separators[i] = new ToolStripSeparator();
			uint separatorIndex = 0;
			this.diskMenu = new ToolStripMenuItem
			{
				DropDownItems =
				{
					 (this.openMenu = new ToolStripMenuItem()),
					 (this.closeMenu = new ToolStripMenuItem()),
					 separators[separatorIndex++],
					 (this.exitMenu = new ToolStripMenuItem())
				}
			};
			this.fileMenu = new ToolStripMenuItem
			{
				DropDownItems =
				{
					 (this.extractMenu = new ToolStripMenuItem ())
				}
			};
			this.helpMenu = new ToolStripMenuItem
			{
				DropDownItems =
				{
					(this.aboutMenu = new ToolStripMenuItem ())
				}
			};
			this.menuStrip.Items.AddRange(new ToolStripItem[] { diskMenu, fileMenu, helpMenu });
			this.menuStrip.TabIndex = 1;
			this.diskMenu.Text = ResourceLookup.GetText("NmMenuDisk");
			this.openMenu.Text = ResourceLookup.GetText("NmMenuOpen");
			this.openMenu.Click += this.OpenMenu_Click;
			this.closeMenu.Text = ResourceLookup.GetText("NmMenuClose");
			this.closeMenu.Click += this.CloseMenu_Click;
			this.fileMenu.Text = ResourceLookup.GetText("NmMenuFile");
			this.extractMenu.Text = ResourceLookup.GetText("NmMenuExtract");
			this.extractMenu.Click += this.ExtractMenu_Click;
			this.exitMenu.Text = ResourceLookup.GetText("NmMenuExit");
			this.exitMenu.Click += this.ExitMenu_Click;
			this.helpMenu.Text = ResourceLookup.GetText("NmMenuHelp");
			this.aboutMenu.Text = ResourceLookup.GetText("NmMenuAbout");
			this.aboutMenu.Click += this.AboutMenu_Click;

			//---------------------------------------------------------------
			// ステータスバーを作る
			//---------------------------------------------------------------
			this.statusStrip = new StatusStrip
			{
				Dock = DockStyle.Bottom,
				Items =
				{
					(this.diskStatusLabel = new ToolStripStatusLabel ()),
					(this.messageStatusLabel = new ToolStripStatusLabel ())
				},
				TabIndex = 2
			};
			this.statusStrip.SuspendLayout();
			this.diskStatusLabel.Text = "";
			this.messageStatusLabel.Text = "";

			//---------------------------------------------------------------
			// ウインドウのサイズを設定
			//---------------------------------------------------------------
			AutoScaleDimensions = new SizeF(6F, 12F);
			ClientSize = new Size(800, 400);
			this.splitContainer.Panel1.Controls.Add(this.treeView);
			this.splitContainer.Panel2.Controls.Add(this.listView);
			this.splitContainer.Size = new Size(800, 0);
			this.splitContainer.SplitterDistance = 250;
			this.splitContainer.TabIndex = 0;
			this.splitContainer.Dock = DockStyle.Fill;
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.menuStrip);
			this.MainMenuStrip = this.menuStrip;
			Text = "NORTARA";
			Icon = ResourceLookup.GetIcon("NortaraIcon");

			this.contextExtractMenu = new ToolStripMenuItem()
			{
				Text = ResourceLookup.GetText("NmMenuExtract")
			};
			this.contextExtractMenu.Click += this.ExtractMenu_Click;
			var contextMenu = new ContextMenuStrip();
			contextMenu.Items.Add(this.contextExtractMenu);
			this.listView.ContextMenuStrip = contextMenu;


			this.SetSortOrder(SortOrder.NameAscending);

			Load += this.MainForm_Load;
			FormClosing += this.MainForm_FormClosing;
			this.listView.ColumnClick += this.ListView_ColumnClick;

			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// 引数を指定して画面を表示したときの処理を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainForm_Load(object sender, EventArgs e)
		{
			// ImagePath is read at load time rather than in the constructor, so a caller can set
			// it after construction and before the form is shown.
			if (this.ImagePath != null)
			{
				this.OpenImageFile(this.ImagePath);
			}
		}

		/// <summary>
		/// 開いているドライブを閉じます。
		/// </summary>
		private void CloseDisk()
		{
			// Does nothing when no disk is open, so it can run from the menu, from OpenImageFile,
			// and again at closing or disposal.
			if (this.diskHandle != null)
			{
				// diskHandle is cleared first, so BuildTree and TreeView_AfterSelect see no open
				// disk while the rest is torn down.
				Buffers.Tag handle = this.diskHandle;
				this.diskHandle = null;

				// ツリーを消す
				foreach (TreeNode treeNode in this.treeView.Nodes)
				{
					NodeTag tag = (NodeTag)treeNode.Tag;
					IArchiveNode node = tag.Filesystem;
					// Each root node's filesystem is refreshed before its tree nodes are dropped.
					node.Refresh();
				}
				this.treeView.Nodes.Clear();

				// ファイル一覧を消す
				this.listView.Items.Clear();

				// ディスクのハンドルを閉じる
				ByteSearch.ClosePending(this.diskInfo);
				// The partition data is released before the driver it was read from, the reverse
				// of the order OpenImageFile creates them.
				ByteSearch.ReleaseObject(this.diskInfo);
				this.diskInfo = null;
				ByteSearch.CloseDriver(handle);
				ByteSearch.ReleaseObject(handle);
			}
		}

		/// <summary>
		/// ドライブの情報からツリーを作ります。
		/// </summary>
		/// <param name="node"></param>
		/// <param name="flag"></param>
		/// <returns></returns>
		private int BuildTree(TreeNode node, bool flag)
		{
			// With no disk open this reports success without touching the node.
			if (this.diskHandle == null)
				return 0;

			//---------------------------------------------------------------
			// ディレクトリごとに木を構成する
			//---------------------------------------------------------------
			NodeTag tag = (NodeTag)node.Tag;
			IArchiveNode dir = tag.Filesystem;
			ListOfDirNode list = dir.GetChildren();
			int ret;
			// A null list means this folder's entries have not been read yet; GetChildCount loads
			// them, and any nonzero result is passed back to the caller as the error code.
			if (list == null)
			{
				// 名前の取得前
				ret = dir.GetChildCount();
				switch (ret)
				{
					case 0:
						// 成功した
						break;
					default:
						return ret;
				}

				// ノードを作る
				node.Nodes.Clear();
				// The children just cleared were the placeholder added by OpenPartitions or by an
				// earlier call with flag false; after a successful GetChildCount, GetChildren
				// returns the loaded list.
				list = dir.GetChildren();
				// ChildNodes has one slot per entry, index-aligned with the list, and only visible
				// directories fill their slot. Example: entries [file a, dir b, hidden dir c] give
				// ChildNodes [null, node b, null].
				tag.ChildNodes = new TreeDirNode[list.Count];
				for (int i = 0; i < list.Count; i++)
				{
					ArchiveEntry dirNode = list[i];
					if ((dirNode.IsDirectory()) && (dirNode.IsVisible()))
					{
						// The entry's index in the list is also the index GetEntry uses to open
						// that child directory as its own node.
						IArchiveNode file = dir.GetEntry((uint)i);
						TreeDirNode treeNode;
						treeNode = new TreeDirNode(file.GetPath())
						{
							Tag = new NodeTag
							{
								Filesystem = file,
								ChildNodes = null
							},
							ImageIndex = 2,
							SelectedImageIndex = 3
						};
						node.Nodes.Add(treeNode);

						tag.ChildNodes[i] = treeNode;

						// 子ノードの名前を取得する
						if (flag)
						{
							// 再帰的に取る。子に対して不成功ならそのエラーを返す
							ret = this.BuildTree(treeNode, flag);
							switch (ret)
							{
								case 0:
									// 成功した
									break;
								default:
									return ret;
							}
						}
						else
						{
							// とりあえず、子がいることにしておく
							treeNode.Nodes.Add(new TreeDirNode(""));
						}
					}
				}
			}
			else
			{
				// 作成済み
				if (flag)
				{
					// For a folder already read, only a full walk does more: it descends into each
					// directory slot and skips the null slots of files and hidden entries.
					foreach (TreeDirNode treeNodeSub in tag.ChildNodes)
					{
						if (treeNodeSub != null)
						{
							ret = this.BuildTree(treeNodeSub, flag);
							switch (ret)
							{
								case 0:
									// 成功した
									break;
								default:
									return ret;
							}
						}
					}
				}

			}
			return 0;
		}

		/// <summary>
		/// ウインドウを閉じる予定のときに呼ばれます
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The open image's driver and partition data are released before the window closes.
			this.CloseDisk();
		}

		/// <summary>
		/// ファイル一覧の列がクリックされたときの処理を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{

			SortOrder next;
			// Clicking the column that is already sorted flips its direction; clicking another
			// column starts it ascending. Example: from NameAscending, a click on column 1 gives
			// SizeAscending, and a second click gives SizeDescending. Any column index other than
			// 0 or 1 is handled as the date column.
			if (e.Column == 0)
			{
				if (sortOrder == SortOrder.NameAscending)
				{
					next = SortOrder.NameDescending;
				}
				else if (sortOrder == SortOrder.NameDescending)
				{
					next = SortOrder.NameAscending;
				}
				else
				{
					next = SortOrder.NameAscending;
				}
			}
			else if (e.Column == 1)
			{
				if (sortOrder == SortOrder.SizeAscending)
				{
					next = SortOrder.SizeDescending;
				}
				else if (sortOrder == SortOrder.SizeDescending)
				{
					next = SortOrder.SizeAscending;
				}
				else
				{
					next = SortOrder.SizeAscending;
				}
			}
			else
			{
				if (sortOrder == SortOrder.DateAscending)
				{
					next = SortOrder.DateDescending;
				}
				else if (sortOrder == SortOrder.DateDescending)
				{
					next = SortOrder.DateAscending;
				}
				else
				{
					next = SortOrder.DateAscending;
				}
			}
			this.SetSortOrder(next);
		}

		/// <summary>
		/// ファイル一覧の列の現在のソート順を見て、列のタイトルを再表示する。
		/// </summary>
		/// <param name="sorting"></param>
		private void SetSortOrder(SortOrder sorting)
		{
			// For each of the six orders exactly one branch below sets a comparer, and the headers
			// of the other two columns lose their marker.
			IComparer comparer = null;
			if (sorting == SortOrder.NameAscending)
			{
				// An ascending column shows " +" and a descending one " -" after its label; the
				// size column puts the sign in front of its label instead.
				nameColumn.Text = ResourceLookup.GetText("NmName") + " +";
				comparer = new NameComparer();
			}
			else if (sorting == SortOrder.NameDescending)
			{
				nameColumn.Text = ResourceLookup.GetText("NmName") + " -";
				comparer = new ReverseNameComparer();
			}
			else
			{
				nameColumn.Text = ResourceLookup.GetText("NmName");
			}
			if (sorting == SortOrder.SizeAscending)
			{
				sizeColumn.Text = "+ " + ResourceLookup.GetText("NmSize");
				comparer = new SizeComparer();
			}
			else if (sorting == SortOrder.SizeDescending)
			{
				sizeColumn.Text = "- " + ResourceLookup.GetText("NmSize");
				comparer = new ReverseSizeComparer();
			}
			else
			{
				sizeColumn.Text = ResourceLookup.GetText("NmSize");
			}
			if (sorting == SortOrder.DateAscending)
			{
				dateColumn.Text = ResourceLookup.GetText("NmUpdateDate") + " +";
				comparer = new DateComparer();
			}
			else if (sorting == SortOrder.DateDescending)
			{
				dateColumn.Text = ResourceLookup.GetText("NmUpdateDate") + " -";
				comparer = new ReverseDateComparer();
			}
			else
			{
				dateColumn.Text = ResourceLookup.GetText("NmUpdateDate");
			}
			sortOrder = sorting;
			// Assigning a new sorter makes the list view re-sort the items it already holds.
			listView.ListViewItemSorter = comparer;
		}

		/// <summary>
		/// NTFSのデータを開く。
		/// </summary>
		/// <param name="uio"></param>
		/// <param name="pi"></param>
		/// <returns></returns>
		private ArchiveFileItem OpenNtfs(Buffers.Tag uio, BlockRecord pi)
		{
			// Each Open* helper follows the same steps: create a state object, reset it, and open
			// it on the partition's Id and Length through the driver. On a nonzero result the
			// helper releases the state and returns null, so OpenPartitions skips the partition.
			TableDescriptor ntfs = ByteSearch.CreateFileState();
			if (ntfs == null)
				return null;
			ByteSearch.ResetFileState(ntfs);

			int ret = ByteSearch.OpenMftFile(ntfs, uio, pi.Id, pi.Length);
			if (ret != 0)
			{
				ByteSearch.ReleaseObject(ntfs);
				return null;
			}

			// The label carries the partition's Id and Length; for Id 2048 and Length 409600 it
			// reads "NTFS(2048[409600])".
			ArchiveFileItem item = new ArchiveFileItem()
			{
				Source = ntfs,
				Children = null,
				Key = 5,
				Label = "NTFS(" + pi.Id + "[" + pi.Length + "])",
				Folder = true,
				Attributes = pi.Id
			};
			return item;
		}

		/// <summary>
		/// EXT2のデータを開く。
		/// </summary>
		/// <param name="uio"></param>
		/// <param name="pi"></param>
		/// <returns></returns>
		private PackedFileItem OpenExt2(Buffers.Tag uio, BlockRecord pi)
		{

			// Same steps as OpenNtfs, through the mount call.
			StateHeader ext2 = ByteSearch.CreateFileSystemState();
			if (ext2 == null)
				return null;
			ByteSearch.ResetFileSystemState(ext2);

			int ret = ByteSearch.MountFileSystem(ext2, uio, pi.Id, pi.Length);
			if (ret != 0)
			{
				ByteSearch.ReleaseObject(ext2);
				return null;
			}

			PackedFileItem item = new PackedFileItem()
			{
				Source = ext2,
				Children = null,
				Id = 2,
				Label = "EXT2(" + pi.Id + "[" + pi.Length + "])",
				Folder = true,
				Attributes = pi.Id
			};
			return item;

		}

		/// <summary>
		/// XFSのデータを開く。
		/// </summary>
		/// <param name="uio"></param>
		/// <param name="pi"></param>
		/// <returns></returns>
		private BlockFileItem OpenXfs(Buffers.Tag uio, BlockRecord pi)
		{
			// Same steps; the item's Id is read from the opened state rather than fixed.
			BlockHeader xfs = ByteSearch.CreateExtentState();
			if (xfs == null)
				return null;
			ByteSearch.ResetExtentState(xfs);

			int ret = ByteSearch.OpenExtentList(xfs, uio, pi.Id, pi.Length);
			if (ret != 0)
			{
				ByteSearch.ReleaseObject(xfs);
				return null;
			}

			BlockFileItem item = new BlockFileItem()
			{
				Source = xfs,
				Children = null,
				Id = ByteSearch.GetExtentCounter(xfs),
				Label = "XFS(" + pi.Id + "[" + pi.Length + "])",
				Folder = true,
				Attributes = pi.Id
			};
			return item;
		}

		/// <summary>
		/// FATのデータを開く。
		/// </summary>
		/// <param name="uio"></param>
		/// <param name="pi"></param>
		/// <returns></returns>
		private VolumeNode OpenFat(Buffers.Tag uio, BlockRecord pi)
		{
			// Same steps; this item type uses Handle, ItemId and ItemName in place of Source, Id
			// and Label.
			VolumeContext fat = ByteSearch.CreateFileCursor();
			if (fat == null)
				return null;
			ByteSearch.ResetFileCursor(fat);

			int ret = ByteSearch.OpenFileCursor(fat, uio, pi.Id, pi.Length);
			if (ret != 0)
			{
				ByteSearch.ReleaseObject(fat);
				return null;
			}

			VolumeNode item = new VolumeNode
			{
				Handle = fat,
				Children = null,
				ItemId = ByteSearch.GetCursorStartCluster(fat),
				ItemName = "FAT(" + pi.Id + "[" + pi.Length + "])",
				Locked = true,
				SectorTotal = pi.Id
			};
			return item;
		}

		/// <summary>
		/// exFATのデータを開く。
		/// </summary>
		/// <param name="uio"></param>
		/// <param name="pi"></param>
		/// <returns></returns>
		private ExtendedVolumeNode OpenExFat(Buffers.Tag uio, BlockRecord pi)
		{

			// Same steps; the item starts with Size 0, and its Offset comes from the state's
			// current cluster.
			Node exfat = ByteSearch.CreateDirState();
			if (exfat == null)
				return null;
			ByteSearch.ResetDirState(exfat);

			int ret = ByteSearch.CreateDirEntry(exfat, uio, pi.Id, pi.Length);
			if (ret != 0)
			{
				ByteSearch.ReleaseObject(exfat);
				return null;
			}
			ExtendedVolumeNode item = new ExtendedVolumeNode()
			{
				Device = exfat,
				Children = null,
				Offset = ByteSearch.GetCurrentCluster(exfat),
				Flags = 1,
				Size = 0,
				Label = "exFAT(" + pi.Id + "[" + pi.Length + "])",
				Locked = true,
				SectorTotal = pi.Id
			};
			return item;
		}

		/// <summary>
		/// HFSのデータを開く。
		/// </summary>
		/// <param name="uio"></param>
		/// <param name="pi"></param>
		/// <returns></returns>
		private PartitionNode OpenHfs(Buffers.Tag uio, BlockRecord pi)
		{

			// Same steps as the other openers.
			SessionState hfs = ByteSearch.CreateHfsState();
			if (hfs == null)
				return null;
			ByteSearch.ResetHfsState(hfs);

			int ret = ByteSearch.OpenHfsVolume(hfs, uio, pi.Id, pi.Length);
			if (ret != 0)
			{
				ByteSearch.ReleaseObject(hfs);
				return null;
			}

			PartitionNode item = new PartitionNode()
			{
				Device = hfs,
				Children = null,
				ItemId = 2,
				Label = "HFS(" + pi.Id + "[" + pi.Length + "])",
				Locked = true,
				SectorTotal = pi.Id
			};
			return item;

		}

		/// <summary>
		/// ディスクを開く。
		/// </summary>
		/// <param name="uio"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		private Buffers.Cursor OpenPartitions(Buffers.Tag uio, byte type)
		{
			// When OpenDisk yields null, this returns at once, and OpenImageFile then releases the
			// driver.
			Buffers.Cursor mi = DiskOpener.OpenDisk(uio, type);
			if (mi == null) return null;

			uint num = 0;
			for (uint da = 0; da < mi.Count; da++)
			{
				IArchiveNode os = null;

				// Checksum selects the filesystem opener. A partition with any other value, or one
				// whose opener fails, gets no tree node.
				if (mi.Blocks[(int)da].Checksum == 0)
				{
					// NTFS
					ArchiveFileItem ntfs = OpenNtfs(uio, BlockRecord.Clone(mi.Blocks[(int)da]));
					if (ntfs == null) continue;
					os = ntfs;
				}
				else if (mi.Blocks[(int)da].Checksum == 1)
				{
					// EXT2
					PackedFileItem ext2 = OpenExt2(uio, BlockRecord.Clone(mi.Blocks[(int)da]));
					if (ext2 == null) continue;
					os = ext2;
				}
				else if (mi.Blocks[(int)da].Checksum == 3)
				{
					// XFS
					BlockFileItem xfs = OpenXfs(uio, BlockRecord.Clone(mi.Blocks[(int)da]));
					if (xfs == null) continue;
					os = xfs;
				}
				else if (mi.Blocks[(int)da].Checksum == 2)
				{
					// FAT*
					VolumeNode fat = OpenFat(uio, BlockRecord.Clone(mi.Blocks[(int)da]));
					if (fat == null) continue;
					os = fat;
				}
				else if (mi.Blocks[(int)da].Checksum == 4)
				{
					// exFAT
					ExtendedVolumeNode exfat = OpenExFat(uio, BlockRecord.Clone(mi.Blocks[(int)da]));
					if (exfat == null) continue;
					os = exfat;
				}
				else if (mi.Blocks[(int)da].Checksum == 6)
				{
					// HFS*
					PartitionNode hfs = OpenHfs(uio, BlockRecord.Clone(mi.Blocks[(int)da]));
					if (hfs == null) continue;
					os = hfs;
				}
				else
				{
					continue;
				}

				// The empty dummy child gives the root an expand box before its folders are read;
				// BuildTree clears it on first expansion.
				TreeNode[] TreeNodeDummy = new TreeNode[] { new TreeNode("") };
				TreeNode TreeNodeChild = new TreeNode(os.GetPath(), TreeNodeDummy)
				{
					Tag = new NodeTag
					{
						Filesystem = os,
						ChildNodes = null
					}
				};
				// type 1 (a listed floppy kind or a geometry matched from the file size) shows the
				// floppy icon at index 1; type 0 shows the hard disk icon at index 0.
				if (type != 0)
				{
					TreeNodeChild.ImageIndex = 1;
					TreeNodeChild.SelectedImageIndex = 1;
				}
				else
				{
					TreeNodeChild.ImageIndex = 0;
					TreeNodeChild.SelectedImageIndex = 0;
				}
				this.treeView.Nodes.Add(TreeNodeChild);
				num++;
			}

			// When no partition could be mounted, the partition data is released here, and null
			// tells OpenImageFile to release the driver too.
			if (num == 0)
			{
				MessageBox.Show(ResourceLookup.GetText("SuMessage2"));
				ByteSearch.ClosePending(mi);
				ByteSearch.ReleaseObject(mi);
				return null;
			}

			return mi;
		}

		/// <summary>
		/// ディスクイメージを開く
		/// </summary>
		/// <param name="hf"></param>
		/// <param name="uio"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		private int OpenImage(BytePointer hf, Buffers.Tag uio, ref byte type)
		{

			// A zero result from the size query becomes -206, the same code OpenImageFile uses
			// when no format accepted the file.
			long fileSize = 0;
			if (ByteSearch.TryGetImageSize(hf, ref fileSize) == 0)
				return -206;

			DiskGeometry2 param = default(DiskGeometry2);
			int ret;
			// A nonzero FindGeometry result means the size matched a known geometry, so the image
			// opens at offset 0 as type 1 without asking the user.
			if (ByteSearch.FindGeometry(fileSize, ref param) != 0)
			{
				ret = ByteSearch.InvokeWithRef(uio, hf, 1, 0, ref param);
				if (ret != 0) return ret;

				type = 1;
				return 0;
			}

			// CHS情報を入力する
			using (SectorAddressDialog ic = new SectorAddressDialog())
			{
				// The dialog proposes all sectors at 512 bytes, 16 heads, 63 sectors per track and
				// offset 0. Example: a 1,048,576-byte file proposes 2048 sectors, and any
				// remainder below 512 bytes is dropped by the integer division.
				ic.OffsetValue = 0;
				ic.SectorNumber = (uint)(fileSize / 512);
				ic.HeadNumber = 16;
				ic.SectorIndex = 63;
				ic.BytesPerSector = 512;
				// 1 is the cancellation code, which OpenImageFile handles without a message.
				if (ic.ShowAddressDialog(this) != DialogResult.OK) return 1;

				param.TotalSectors = ic.SectorNumber;
				param.Heads = ic.HeadNumber;
				param.SectorsPerTrack = ic.SectorIndex;
				param.SectorSize = ic.BytesPerSector;
				// The user's offset is passed here, while the geometry path above always passes 0.
				ret = ByteSearch.InvokeWithRef(uio, hf, 1, ic.OffsetValue, ref param);
				if (ret != 0) return ret;

				type = 0;
				return 0;
			}
		}

		/// <summary>
		/// イメージファイルを開き、パーティションをツリーに表示します。
		/// </summary>
		/// <param name="fileName"></param>
		private void OpenImageFile(string fileName)
		{
			// すでにあったら閉じる
			this.CloseDisk();
			// CloseDisk skips all clearing when no disk is open, so the view, title and status are
			// reset here in either case.
			this.treeView.Nodes.Clear();
			this.listView.Items.Clear();
			Text = "NORTARA";
			this.diskStatusLabel.Text = "";

			// From here uio belongs to this method until it is stored in diskHandle; every failing
			// path below closes and releases it.
			Buffers.Tag uio = ByteSearch.CreateDriver();
			if (uio == null)
			{
				MessageBox.Show(ResourceLookup.GetText("NmMessage2"));
				return;
			}
			ByteSearch.ResetDriver(uio);

			// The openers take the path as terminated bytes in the platform's encoding. Mode 1
			// opens read-only.
			NativeString path = new NativeString(fileName, NativeString.EncodingKind);
			BytePointer hf = path.Bytes;
			byte type = 0;

			// A VirtualBox settings file first; exist stays false when the file is not one.
			bool exist = false;
			// This result is kept only when exist comes back true; otherwise the default open
			// below overwrites it.
			int ret = ChainSelectionRunner.RunChainSelection(uio, hf, 1, ref exist, this);
			if (!exist)
			{
				// The driver is reset before each new attempt, so no state from the previous try
				// remains.
				ByteSearch.ResetDriver(uio);
				ret = ByteSearch.ExecuteDefault(uio, hf, 1);
				// A -210 result leads to a key prompt, and Kind 15 after success leads to a
				// snapshot choice. Either step's result replaces ret, so a cancelled prompt yields
				// 1.
				if (ret == -210)
				{
					// 暗号化されたイメージは鍵を入力する
					ret = this.OpenImageWithKey(uio, hf, fileName);
				}
				else if (ret == 0 && uio.Kind == 15)
				{
					// Parallels のスナップショットを選ぶ
					ret = this.OpenImageSnapshot(uio, hf);
				}

				// -206 can come from the default open or from the key step; the raw path then asks
				// for a geometry when the size matches none.
				if (ret == -206)
				{
					// No format took the file: open it as a raw image.
					ByteSearch.ResetDriver(uio);
					ret = this.OpenImage(hf, uio, ref type);
				}
				else if (ret == 0)
				{
					// Floppy formats hold one volume and no partition table.
					switch (uio.Kind)
					{
						// Kinds 26 to 31 and 33 set type 1; kind 32 is not among them, so it opens
						// as type 0 like any other successful kind.
						case 26:
						case 27:
						case 28:
						case 29:
						case 30:
						case 31:
						case 33:
							type = 1;
							break;
						default:
							type = 0;
							break;
					}
				}
			}

			Buffers.Cursor mi = null;
			// 1 is cancellation and shows nothing; -206 and -216 each have their own message, and
			// every other code shows the general one.
			switch (ret)
			{
				case 0:
					// 成功した
					// OpenPartitions shows its own message when nothing could be mounted.
					mi = this.OpenPartitions(uio, type);
					break;
				case 1:
					// キャンセルされた
					break;
				case -206:
					MessageBox.Show(ResourceLookup.GetText("NmMessage3"));
					break;
				case -216:
					MessageBox.Show(ResourceLookup.GetText("SuMessage3"));
					break;
				default:
					MessageBox.Show(ResourceLookup.GetText("NmMessage2"));
					break;
			}

			// Cancelled, failed, or nothing mounted: the driver is not kept.
			if (mi == null)
			{
				ByteSearch.CloseDriver(uio);
				ByteSearch.ReleaseObject(uio);
				return;
			}

			// Only a disk with at least one mounted partition is kept; the title gets the file
			// name without its folder, and the status bar shows the full path.
			this.diskHandle = uio;
			this.diskInfo = mi;
			Text = "NORTARA - " + Path.GetFileName(fileName);
			this.diskStatusLabel.Text = fileName;
		}

		/// <summary>
		/// 鍵を入力して暗号化されたイメージを開きます。
		/// </summary>
		/// <param name="uio"></param>
		/// <param name="hf"></param>
		/// <param name="fileName"></param>
		/// <returns></returns>
		private int OpenImageWithKey(Buffers.Tag uio, BytePointer hf, string fileName)
		{
			using (HexEditDialog dialog = new HexEditDialog())
			{
				dialog.Text = Path.GetFileName(fileName);
				// Cancelling returns 1, and the image is not opened.
				if (dialog.ShowHexDialog(this) != DialogResult.OK) return 1;

				// Data holds the key padded with zeros to 16 bytes.
				ByteSearch.ResetDriver(uio);
				// The dialog's Data buffer is passed by reference, and the open call runs inside
				// the using block while the dialog still holds it.
				BytePointer key = BufferPointer.ToBytePointer(ref dialog.Data);
				return ByteSearch.InvokeWithSpan(uio, hf, 1, key, 16);
			}
		}

		/// <summary>
		/// Parallels のディスク記述ファイルにスナップショットがあれば、開くものを選ばせます。
		/// </summary>
		/// <param name="uio"></param>
		/// <param name="hf"></param>
		/// <returns></returns>
		private int OpenImageSnapshot(Buffers.Tag uio, BytePointer hf)
		{
			// The cache is released in the finally block on every return path, including
			// cancellation.
			Node4 cache = new Node4();
			ByteSearch.ResetCache(cache);
			try
			{
				// With no snapshot beyond the base image, the image already opened stays open.
				if (ByteSearch.ReadEntries(cache, hf) != 0 || cache.Size < 2)
				{
					// Returning 0 keeps the image that ExecuteDefault has already opened.
					return 0;
				}

				using (TreeSelectDialog dialog = new TreeSelectDialog())
				{
					// The base image's ParentGUID is the all-zero GUID, so the tree starts below it.
					NativeString root = new NativeString("{00000000-0000-0000-0000-000000000000}", 2U);
					// The dialog tree is filled from the entries below root; if none come out, the
					// image already opened is kept.
					ByteSearch.PopulateTreeNodes(cache, ref root, dialog.Tree.Nodes);
					if (dialog.Tree.Nodes.Count == 0)
					{
						return 0;
					}
					dialog.Tree.ExpandAll();
					// Cancelling returns 1, so OpenImageFile releases the driver rather than
					// keeping the base image.
					if (dialog.ShowDialog(this) != DialogResult.OK)
					{
						return 1;
					}

					// The chosen GUID is a slice of the descriptor text; a terminated copy is passed on.
					NativeString guid = new NativeString(dialog.Selection.ToText(2U), 2U);
					// The image opened by ExecuteDefault is closed, and the driver is reset before
					// it reopens the file at the chosen snapshot.
					ByteSearch.CloseDriver(uio);
					ByteSearch.ResetDriver(uio);
					return ByteSearch.InvokeSpan(uio, hf, 1, guid.Bytes);
				}
			}
			finally
			{
				ByteSearch.ReleaseCache(cache);
			}
		}

		/// <summary>
		/// ディスクを開くメニューが選択されたときの処理を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OpenMenu_Click(object sender, EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog
			{
				Filter = ResourceLookup.GetText("NmFileFilter")
			};

			if (fileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			String fileName = fileDialog.FileName;

			// A blank or whitespace-only name shows a message instead of opening anything.
			if ((fileName == null) || (fileName.Trim().Length == 0))
			{
				MessageBox.Show(ResourceLookup.GetText("NmMessage1"));
			}
			else
			{
				this.OpenImageFile(fileName);
			}

		}

		/// <summary>
		/// ディスクを閉じるメニューが選択されたときの処理を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CloseMenu_Click(object sender, EventArgs e)
		{
			// すでにあったら閉じる
			this.CloseDisk();

			// 画面の初期化しちゃう
			this.treeView.Nodes.Clear();
			// CloseDisk leaves the view untouched when no disk is open, so the window is reset
			// here in either case.
			this.listView.Items.Clear();
			Text = "NORTARA";
			this.diskStatusLabel.Text = "";
		}

		/// <summary>
		/// ファイル展開メニューやファイルの右クリックメニューが選択されたときの処理を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ExtractMenu_Click(object sender, EventArgs e)
		{
			// Extraction needs a tree selection, because the selected folder's filesystem node
			// performs it; the folder dialog starts at the process's current directory.
			TreeNode selected = this.treeView.SelectedNode;
			if (selected == null)
				return;

			FolderBrowserDialog folderDialog = new FolderBrowserDialog
			{
				Description = ResourceLookup.GetText("NmMessage4"),
				SelectedPath = Directory.GetCurrentDirectory()
			};
			if (folderDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			// 展開するディレクトリのノードを取る
			NodeTag tag = (NodeTag)this.treeView.SelectedNode.Tag;
			IArchiveNode basedir = tag.Filesystem;

			// 展開対象のウインドウが選択されているので、その要素を取る
			var itemIndex = this.listView.SelectedIndices;
			// Entries keep the order of the list view's selected indices.
			NmArgList entries = new NmArgList(itemIndex.Count);
			int ret;
			for (int i = 0; i < itemIndex.Count; i++)
			{
				ListViewItem item = this.listView.Items[itemIndex[i]];
				ItemTag itemTag = (ItemTag)item.Tag;
				// A non-null Node marks a directory row. BuildTree with flag true reads its whole
				// subtree first so every nested entry is loaded, and any read failure aborts
				// before anything is extracted.
				if (itemTag.Node != null)
				{
					// ディレクトリの場合

					// 子のデータがないなら取る
					ret = this.BuildTree(itemTag.Node, true);
					switch (ret)
					{
						case 0:
							// 成功した
							break;
						default:
							// 失敗した
							MessageBox.Show(ResourceLookup.GetText("NmMessage5"));
							return;
					}
				}

				entries.Add(itemTag.Entry);
			}

			// 展開するファイルを作る
			ret = basedir.ExtractEntries(entries, this, folderDialog.SelectedPath);
			switch (ret)
			{
				case 1:
					return;
				case 0:
					// うまくやった
					break;
				default:
					// 失敗
					MessageBox.Show(ResourceLookup.GetText("NmMessage6"));
					break;
			}

		}

		/// <summary>
		/// 終了メニューが押されたときの処理を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ExitMenu_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// ヘルプやバージョン情報が選択されたときの処理を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AboutMenu_Click(object sender, EventArgs e)
		{
			using (AboutDialog aboutDialog = new AboutDialog())
				aboutDialog.ShowDialog(this);
		}

		/// <summary>
		/// ディレクトリツリーのノードが選択されたときの処理を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Selections made while no disk is open are ignored.
			if (diskHandle == null)
			{
				return;
			}

			TreeNode node = e.Node;
			// The placeholder child of a folder that could not be read has no tag.
			if (node.Tag == null)
			{
				return;
			}
			// One level of children is read if needed before the list is filled; on a read failure
			// the previous list content stays.
			int ret = this.BuildTree(node, false);
			switch (ret)
			{
				case 0:
					break;
				default:
					MessageBox.Show(ResourceLookup.GetText("NmMessage5"));
					return;
			}

			// ファイル一覧をクリアし 再度追加していく
			this.listView.Items.Clear();
			NodeTag tag = (NodeTag)node.Tag;
			IArchiveNode dirEntry = tag.Filesystem;
			// The index i is shared with tag.ChildNodes, whose slots BuildTree laid out in the
			// same order, so a directory row's Node is its tree node and a file row's Node is
			// null.
			for (int i = 0; i < dirEntry.GetChildren().Count; i++)
			{
				ArchiveEntry dirNode = dirEntry.GetChildren()[i];
				if (!dirNode.IsVisible()) continue;

				string strSize;
				if (dirNode.IsFile())
				{
					ulong uiSize = dirNode.GetSize();
					// Files show their size through the format string from resources; other
					// entries show their type label.
					strSize = uiSize.ToString(ResourceLookup.GetText("NmSizeFormat"));
				}
				else
				{
					strSize = dirNode.GetTypeLabel();
				}

				ListViewItem item = new ListViewItem(new string[] {
				dirNode.GetName(),
				strSize,
				dirNode.GetModified().ToString()
			}) { Tag = new ItemTag() { Entry = dirNode, Node = tag.ChildNodes[i] } };
				// Index 1 is the folder icon and 0 the file icon in both list image lists.
				item.ImageIndex = dirNode.IsDirectory() ? 1 : 0;

				this.listView.Items.Add(item);
			}

		}

		/// <summary>
		/// ディレクトリツリーのノードを拡張前の処理を行います。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			TreeNode node = e.Node;
			// Reads one level of children before the node opens, replacing its placeholder child.
			int ret = this.BuildTree(node, false);
			switch (ret)
			{
				case 0:
					break;
				default:
					MessageBox.Show(ResourceLookup.GetText("NmMessage5"));
					return;
			}
		}

		/// <summary>
		/// リソースを解放します。
		/// </summary>
		/// <param name="flag"></param>
		protected override void Dispose(bool flag)
		{
			// With flag true, the disk and the components the form does not own are released
			// first, and base disposal still runs in the finally block if that throws.
			if (flag)
			{
				try
				{
					this.ReleaseComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// フォームが持つ部品を解放します。
		/// </summary>
		private void ReleaseComponents()
		{
			// A form disposed without being closed still releases its disk.
			if (this.treeView != null && this.listView != null)
			{
				this.CloseDisk();
			}

			// The image lists and the right-click menu are not child controls, so the form does
			// not dispose them itself.
			if (this.treeView != null && this.treeView.ImageList != null)
			{
				this.treeView.ImageList.Dispose();
			}
			if (this.listView != null)
			{
				if (this.listView.LargeImageList != null)
				{
					this.listView.LargeImageList.Dispose();
				}
				if (this.listView.SmallImageList != null)
				{
					this.listView.SmallImageList.Dispose();
				}
				if (this.listView.ContextMenuStrip != null)
				{
					this.listView.ContextMenuStrip.Dispose();
				}
			}
		}

		//---------------------------------------------------------------
		// サイズ・日付・名前の比較用
		//---------------------------------------------------------------
		/// <summary>
		/// 名前でソートする
		/// </summary>
		private class NameComparer : IComparer
		{
			/// <summary>
			/// Directories sort before files; entries of the same kind compare by name with the
			/// culture-sensitive string.Compare.
			/// </summary>
			public virtual int Compare(Object first, Object second)
			{
				ListViewItem item = (ListViewItem)first;
				ListViewItem item2 = (ListViewItem)second;

				ArchiveEntry node = ((ItemTag)item.Tag).Entry;
				ArchiveEntry node2 = ((ItemTag)item2.Tag).Entry;
				int ret;
				if (node.IsDirectory() && !node2.IsDirectory())
				{
					ret = -1;
				}
				else if (!node.IsDirectory() && node2.IsDirectory())
				{
					ret = 1;
				}
				else
				{
					ret = string.Compare(node.GetName(), node2.GetName());
				}
				return ret;
			}
		}

		/// <summary>
		/// 名前の逆順にソートする
		/// </summary>
		private class ReverseNameComparer : NameComparer
		{
			public override int Compare(Object first, Object second)
			{
				// Negating the whole result also reverses the directory-first rule, so in
				// descending order files come before directories.
				int ret = -base.Compare(first, second);
				return ret;
			}
		}

		/// <summary>
		/// サイズ・名前でソートする
		/// </summary>
		private class SizeComparer : IComparer
		{
			public virtual int Compare(Object first, Object second)
			{
				ListViewItem item = (ListViewItem)first;
				ListViewItem item2 = (ListViewItem)second;

				ArchiveEntry node = ((ItemTag)item.Tag).Entry;
				ArchiveEntry node2 = ((ItemTag)item2.Tag).Entry;
				int ret;
				// Directories come first and compare by name only; files compare by size, with
				// name as the tie-break. Example: two 10-byte files named "b" and "a" sort as "a",
				// then "b".
				if (node.IsDirectory() && !node2.IsDirectory())
				{
					ret = -1;
				}
				else if (!node.IsDirectory() && node2.IsDirectory())
				{
					ret = 1;
				}
				else if (node.IsDirectory() && node2.IsDirectory())
				{
					ret = string.Compare(node.GetName(), node2.GetName());
				}
				else
				{
					ulong  iu64Fir = node.GetSize();
					ulong  iu64Sec = node2.GetSize();
					if (iu64Fir < iu64Sec)
					{
						ret = -1;
					}
					else if (iu64Fir > iu64Sec)
					{
						ret = 1;
					}
					else
					{
						ret = string.Compare(node.GetName(), node2.GetName());
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// サイズの逆順、名前でソートする
		/// </summary>
		private class ReverseSizeComparer : SizeComparer
		{
			public override int Compare(Object first, Object second)
			{
				// As with ReverseNameComparer, the negation moves directories after files.
				int ret = -base.Compare(first, second);
				return ret;
			}
		}

		/// <summary>
		/// 日付・名前でソート
		/// </summary>
	 	private class DateComparer : IComparer
		{
			public virtual int Compare(Object first, Object second)
			{
				ListViewItem item = (ListViewItem)first;
				ListViewItem item2 = (ListViewItem)second;

				ArchiveEntry node = ((ItemTag)item.Tag).Entry;
				ArchiveEntry node2 = ((ItemTag)item2.Tag).Entry;
				int ret;
				// Directories come first; entries of the same kind compare by modification time,
				// then by name when the times are equal.
				if (node.IsDirectory() && !node2.IsDirectory())
				{
					ret = -1;
				}
				else if (!node.IsDirectory() && node2.IsDirectory())
				{
					ret = 1;
				}
				else
				{
					DateTime dtFir = node.GetModified();
					DateTime dtSec = node2.GetModified();
					if (dtFir < dtSec)
					{
						ret = -1;
					}
					else if (dtFir > dtSec)
					{
						ret = 1;
					}
					else
					{
						ret = string.Compare(node.GetName(), node2.GetName());
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// 日付の逆順・名前でソート
		/// </summary>
		private class ReverseDateComparer : DateComparer
		{
			public override int Compare(Object first, Object second)
			{
				// Newest entries come first, and directories go after files.
				int ret = -base.Compare(first, second);
				return ret;
			}
		}

		/// <summary>
		/// ディレクトリの場合はこっち
		/// </summary>
		private class TreeNodeComparer : IComparer
		{
			/// <summary>
			/// Nodes whose filesystem reports CanExtract come first, with the smaller data size
			/// ahead; the rest compare by path. The tree uses this comparer at every level.
			/// </summary>
			public virtual int Compare(Object first, Object second)
			{
				TreeDirNode node = (TreeDirNode)first;
				TreeDirNode node2 = (TreeDirNode)second;

				IArchiveNode dirEntry = ((NodeTag)node.Tag).Filesystem;
				IArchiveNode dirEntry2 = ((NodeTag)node2.Tag).Filesystem;
				int ret;
				if (!dirEntry.CanExtract() && dirEntry2.CanExtract())
				{
					ret = 1;
				}
				else if (dirEntry.CanExtract() && !dirEntry2.CanExtract())
				{
					ret = -1;
				}
				else if (dirEntry.CanExtract() && dirEntry2.CanExtract())
				{
					if (dirEntry.GetDataSize() < dirEntry2.GetDataSize())
					{
						ret = -1;
					}
					else
					{
						ret = 1;
					}
				}
				else
				{
					ret = string.Compare(dirEntry.GetPath(), dirEntry2.GetPath());
				}
				return ret;
			}
		}

		/// <summary>
		/// Tag of each list row, linking the row to its archive entry and to the tree node of the
		/// folder it shows.
		/// </summary>
		private class ItemTag
		{
			public ArchiveEntry Entry;
			/// <summary>
			/// Set only for visible directory rows; null for files.
			/// </summary>
			public TreeNode Node;
		}

		/// <summary>
		/// ツリー展開時の子ノード取得の参照情報
		/// </summary>
		private class NodeTag
		{
			/// <summary>
			/// Node that lists this folder's entries and performs extraction from it.
			/// </summary>
			public IArchiveNode Filesystem;
			/// <summary>
			/// Null until BuildTree reads the folder; then it holds one slot per entry, matching
			/// the indexes of GetChildren.
			/// </summary>
			public TreeNode[] ChildNodes;
			
		}
	}

}
