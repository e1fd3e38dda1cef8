/*
 * Shows the user's channel clusters for one device at a time in a three-column grid (visibility
 * check box, colour icon, name) and keeps a list of UserCluster objects in step with the grid
 * rows. Update picks the device by its BWGuid, binds a DataTable that is built once per device and
 * then cached, and replaces the cluster list. Every editing path changes the list and the bound
 * table, then calls FireClusterChangedEvent and UpdateControls. These paths are the dialogs,
 * inline rename, the check box, drag reordering, set operations between selected clusters, and
 * import. FireClusterChangedEvent pushes the clusters to the device's MeaResults, the device image
 * and ClustersChanged subscribers; UpdateControls enables buttons and menu items for the current
 * selection. Grid names carry a "  [empty]" suffix for clusters without channels, so every lookup
 * by grid text strips it first.
 */
using System;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using CybeNix.DataStorage;
using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.GUI.Forms;
using CybeNix.GUI;
using TD.SandDock;
using CybeNix.Configurations;
namespace CybeNix.GUI.UserControls
{
	/// <summary>
	/// The constructor is private, so Instance is the only way to get the control; creating it also
	/// hooks CommandsControl's channel selection so button states follow it.
	/// </summary>
	public class ClustersControl : UserControl
	{
		public delegate void ClustersChangedEventHandler(object sender, ClustersControl.ClustersChangedEventArgs e);
		/// <summary>
		/// Carries the device key and a fresh array of the current clusters; the array is new for
		/// each event, but its elements are the same UserCluster objects this control goes on
		/// editing.
		/// </summary>
		public class ClustersChangedEventArgs : EventArgs
		{
			private BWGuid bwGuid;
			private UserCluster[] userClusters;
			public BWGuid BWGuid
			{
				get
				{
					return this.bwGuid;
				}
			}
			public UserCluster[] UserClusters
			{
				get
				{
					return this.userClusters;
				}
			}
			public ClustersChangedEventArgs(BWGuid bwGuid, UserCluster[] userClusters)
			{
				this.bwGuid = bwGuid;
				this.userClusters = userClusters;
			}
		}
		/// <summary>
		/// Created lazily by the Instance getter on first access.
		/// </summary>
		protected static ClustersControl singleInstance;
		private IContainer components;
		private Panel clustersPanel;
		private ContextMenuStrip contextMenuStrip;
		private ToolStripMenuItem newListToolStripMenuItem;
		private ToolStripMenuItem deleteListToolStripMenuItem;
		private ToolStripMenuItem clearListToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem saveListToolStripMenuItem;
		private ToolStripMenuItem saveAllListsToolStripMenuItem;
		private ToolStripMenuItem importListsToolStripMenuItem;
		private DataGridView clusterDataGridView;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private ToolStrip lowerToolStrip;
		private ToolStripButton newListToolStripButton;
		private ToolStripButton addSelToListToolStripButton;
		private ToolStripButton remSelFromListToolStripButton;
		private ToolStripButton chsMaskToolStripButton;
		private ToolStripButton listsUnionToolStripButton;
		private ToolStripButton listsIntersectionToolStripButton;
		private ToolStripButton listsSubtractionToolStripButton;
		private ToolStripButton listsExclusionToolStripButton;
		private ToolStripMenuItem duplicateListToolStripMenuItem;
		/// <summary>
		/// Starts as an empty array and is exposed through SelChCoordsAllExps; no other member of
		/// this class assigns it.
		/// </summary>
		private ChCoord[] selChCoordsAllExps;
		/// <summary>
		/// Key of the device now shown, set by Update; its Obj is cast to DeviceControl when
		/// changes are published or the mask is toggled. While it is null, UpdateControls leaves
		/// every button as it is and ClustersCount reports zero.
		/// </summary>
		private BWGuid theBwGuid;
		private Dictionary<BWGuid, ChCoord[]> DictSelCoords;
		/// <summary>
		/// Name under inline edit with the empty marker stripped; CellBeginEdit sets it and
		/// CellEndEdit uses it to find the cluster and to restore the old text.
		/// </summary>
		private string editCellStr;
		/// <summary>
		/// Set by CellClick so the MouseClick raised for the same click does not clear the
		/// selection.
		/// </summary>
		private bool cellClicked;
		/// <summary>
		/// Clusters of the current device; Update replaces the whole list and every edit changes it
		/// in place.
		/// </summary>
		private List<UserCluster> userClusters;
		/// <summary>
		/// One table per device, built on the first Update for that device and reused afterwards,
		/// so a device's rows survive switching to another device and back.
		/// </summary>
		private Dictionary<BWGuid, DataTable> dataTables;
		/// <summary>
		/// Area around the mouse-down point that the pointer must leave before a row drag starts;
		/// Rectangle.Empty when the press was not on a row.
		/// </summary>
		private Rectangle dragBoxFromMouseDown;
		private int rowIndexFromMouseDown;
		private int rowIndexOfItemUnderMouseToDrop;
		public static ClustersControl Instance
		{
			get
			{
				bool flag = ClustersControl.singleInstance == null;
				if (flag)
				{
					ClustersControl.singleInstance = new ClustersControl();
				}
				return ClustersControl.singleInstance;
			}
		}
		public ChCoord[] SelChCoordsAllExps
		{
			get
			{
				return this.selChCoordsAllExps;
			}
		}
		public bool IsAnyListSelected
		{
			get
			{
				return this.clusterDataGridView.SelectedRows.Count != 0;
			}
		}
		public int ClustersCount
		{
			get
			{
				bool flag = this.theBwGuid == null;
				int result;
				if (flag)
				{
					result = 0;
				}
				else
				{
					bool flag2 = this.userClusters == null;
					if (flag2)
					{
						result = 0;
					}
					else
					{
						result = this.userClusters.Count;
					}
				}
				return result;
			}
		}
		public event ClustersControl.ClustersChangedEventHandler ClustersChanged;
		/// <summary>
		/// Touching CommandsControl.Instance here means that control exists no later than the first
		/// use of ClustersControl.Instance.
		/// </summary>
		private ClustersControl()
		{
			this.InitializeComponent();
			this.selChCoordsAllExps = new ChCoord[0];
			this.DictSelCoords = new Dictionary<BWGuid, ChCoord[]>();
			CommandsControl.Instance.SelectedChannelsChanged += new CommandsControl.SelectedChannelsChangedEventHandler(this.CommandsControl_SelectedChannelsChanged);
			this.dataTables = new Dictionary<BWGuid, DataTable>();
			this.userClusters = new List<UserCluster>();
		}
		/// <summary>
		/// Makes bwGuid the current device. On the first call for a device a table is built from
		/// userClusters and cached; later calls rebind the cached table. applyChMask only sets the
		/// mask button's check state.
		/// </summary>
		public void Update(BWGuid bwGuid, UserCluster[] userClusters, bool applyChMask)
		{
			this.theBwGuid = bwGuid;
			this.userClusters = userClusters.ToList<UserCluster>();
			// First Update for this device: build its table with check, icon and name columns.
			bool flag = !this.dataTables.ContainsKey(bwGuid);
			if (flag)
			{
				DataTable dataTable = new DataTable();
				dataTable.Columns.Add("checkColumn", typeof(bool));
				dataTable.Columns.Add("imageColumn", typeof(Icon));
				DataColumn dataColumn = dataTable.Columns.Add("nameColumn", typeof(string));
				// Making the name the primary key makes that column unique and non-null, so
				// clearing a name in the grid raises NoNullAllowedException, which
				// clusterDataGridView_DataError suppresses.
				dataTable.PrimaryKey = new DataColumn[]
				{
					dataColumn
				};
				this.dataTables[bwGuid] = dataTable;
				// The table is bound before rows are added, so each added row raises RowsAdded on
				// the grid and gets its height set there.
				this.clusterDataGridView.DataSource = dataTable;
				for (int i = 0; i < userClusters.Length; i++)
				{
					DataRow dataRow = dataTable.NewRow();
					dataRow[0] = userClusters[i].Visible;
					dataRow[1] = GuiUtilities.CreateColorIcon(25, 20, userClusters[i].Color, Color.DarkGray);
					// A cluster with no channels shows as its name plus "  [empty]"; GetValToName
					// removes this again for lookups.
					dataRow[2] = ((userClusters[i].Chs.Length == 0) ? (userClusters[i].Name + "  [empty]") : userClusters[i].Name);
					dataTable.Rows.Add(dataRow);
				}
				// The grid generates its columns from the table, so indexes 0, 1 and 2 are check,
				// icon and name. The sizes apply while column 0 is not yet 20 wide, in practice
				// the first time a table is bound.
				bool flag2 = this.clusterDataGridView.Columns[0].Width != 20;
				if (flag2)
				{
					this.clusterDataGridView.Columns[0].MinimumWidth = 20;
					this.clusterDataGridView.Columns[0].Width = 20;
					this.clusterDataGridView.Columns[0].Resizable = DataGridViewTriState.False;
					this.clusterDataGridView.Columns[1].MinimumWidth = 30;
					this.clusterDataGridView.Columns[1].Width = 30;
					this.clusterDataGridView.Columns[1].Resizable = DataGridViewTriState.False;
					this.clusterDataGridView.Columns[2].MinimumWidth = 5;
					this.clusterDataGridView.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				}
			}
			else
			{
				// A cached table is rebound as it is; its rows are not rebuilt from the
				// userClusters just passed in.
				this.clusterDataGridView.DataSource = this.dataTables[bwGuid];
			}
			this.UpdateControls();
			// The device image gets the visible clusters in reverse list order, as
			// GetVisibleClusters returns them.
			CommandsControl.Instance.DeviceImage.Clusters = this.GetVisibleClusters();
			// Setting Checked from code does not raise Click, so DeviceControl.ApplyChsMask is not
			// changed here.
			this.chsMaskToolStripButton.Checked = applyChMask;
		}
		/// <summary>
		/// Publishes the current list in three places, in order: the device's MeaResults, the
		/// device image, and ClustersChanged subscribers. theBwGuid must be set and its Obj must be
		/// a DeviceControl, or the cast throws.
		/// </summary>
		private void FireClusterChangedEvent()
		{
			MeaResults meaResults = ((DeviceControl)this.theBwGuid.Obj).MeaResults;
			UserCluster[] source = this.userClusters.ToArray();
			meaResults.UpdateUserClusters(source);
			CommandsControl.Instance.DeviceImage.Clusters = this.GetVisibleClusters();
			bool flag = this.ClustersChanged != null;
			if (flag)
			{
				this.ClustersChanged(this, new ClustersControl.ClustersChangedEventArgs(this.theBwGuid, this.userClusters.ToArray()));
			}
		}
		/// <summary>
		/// Merges the channels of all visible clusters without duplicates; for example visible
		/// {1,2} and {2,3} give {1,2,3}. With no visible cluster the result is an empty array.
		/// </summary>
		internal ChCoord[] GetVisibleChCoords()
		{
			UserCluster[] visibleClusters = this.GetVisibleClusters();
			ChCoord[] result;
			if (visibleClusters.Length != 0)
			{
				ChCoord[] array = new ChCoord[0];
				UserCluster[] array2 = visibleClusters;
				for (int i = 0; i < array2.Length; i++)
				{
					UserCluster userCluster = array2[i];
					array = array.Union(userCluster.Chs).ToArray<ChCoord>();
				}
				result = array.ToArray<ChCoord>();
			}
			else
			{
				result = new ChCoord[0];
			}
			return result;
		}
		/// <summary>
		/// Opens the cluster dialog on a new cluster with the given name and, if any are passed,
		/// its channels. The dialog gets the existing clusters and may replace the object through
		/// ref; only on OK is the result added, and AddCluster still rejects a duplicate name.
		/// </summary>
		public void CreateNewCluster(string clusterName, params ChCoord[] includedChCoords)
		{
			UserCluster userCluster = new UserCluster
			{
				Name = clusterName
			};
			// A null or empty channel list leaves Chs at whatever UserCluster sets by default.
			bool flag = includedChCoords != null && includedChCoords.Length != 0;
			if (flag)
			{
				userCluster.Chs = includedChCoords;
			}
			using (ClusterCreationForm clusterCreationForm = new ClusterCreationForm(ref userCluster, this.userClusters.ToArray()))
			{
				FormUtilities.LocateForm(clusterCreationForm, FormLocation.MainFormBased, false, false);
				bool flag2 = clusterCreationForm.ShowDialog() == DialogResult.OK;
				if (flag2)
				{
					this.AddCluster(userCluster, true);
				}
			}
		}
		/// <summary>
		/// Adds each cluster without firing, then publishes once; any cluster whose name already
		/// exists is skipped after its own message box.
		/// </summary>
		public void AddClusters(UserCluster[] newUserClusters)
		{
			UserCluster[] array = newUserClusters;
			for (int i = 0; i < array.Length; i++)
			{
				UserCluster userCluster = array[i];
				this.AddCluster(userCluster, false);
			}
			this.FireClusterChangedEvent();
			this.UpdateControls();
		}
		/// <summary>
		/// The list and table get the new entry at the same position, so list index i matches row
		/// i. Names are compared case-insensitively, as DeviceImage does.
		/// </summary>
		public void AddCluster(UserCluster newUserCluster, bool fireChanges)
		{
			// On a name clash nothing is added to the list or the table, and the method returns
			// before UpdateControls.
			bool flag = ClustersControl.ExistClusterName(this.userClusters.ToArray(), newUserCluster.Name);
			if (flag)
			{
				MessageBox.Show("List " + newUserCluster.Name + " cannot be added since another list with the same name is already defined.");
				return;
			}
			else
			{
				this.userClusters.Add(newUserCluster);
				// The row goes into the cached table of the current device, so Update must have
				// run for theBwGuid first; otherwise the dictionary indexer throws
				// KeyNotFoundException.
				DataRow dataRow = this.dataTables[this.theBwGuid].NewRow();
				dataRow[0] = newUserCluster.Visible;
				dataRow[1] = GuiUtilities.CreateColorIcon(25, 20, newUserCluster.Color, Color.DarkGray);
				dataRow[2] = ((newUserCluster.Chs.Length == 0) ? (newUserCluster.Name + "  [empty]") : newUserCluster.Name);
				this.dataTables[this.theBwGuid].Rows.Add(dataRow);
				bool flag2 = !fireChanges;
				if (!flag2)
				{
					this.FireClusterChangedEvent();
				}
			}
			this.UpdateControls();
		}
		/// <summary>
		/// Works like AddCluster but places the cluster at index in both the list and the table;
		/// List.Insert accepts 0 up to the current count. Drag and drop uses it to move a row.
		/// </summary>
		public void InsertCluster(UserCluster newUserCluster, int index, bool fireChanges)
		{
			bool flag = ClustersControl.ExistClusterName(this.userClusters.ToArray(), newUserCluster.Name);
			if (flag)
			{
				MessageBox.Show("List " + newUserCluster.Name + " cannot be added since another list with the same name is already defined.");
				return;
			}
			else
			{
				this.userClusters.Insert(index, newUserCluster);
				DataRow dataRow = this.dataTables[this.theBwGuid].NewRow();
				dataRow[0] = newUserCluster.Visible;
				dataRow[1] = GuiUtilities.CreateColorIcon(25, 20, newUserCluster.Color, Color.DarkGray);
				dataRow[2] = ((newUserCluster.Chs.Length == 0) ? (newUserCluster.Name + "  [empty]") : newUserCluster.Name);
				this.dataTables[this.theBwGuid].Rows.InsertAt(dataRow, index);
				bool flag2 = !fireChanges;
				if (!flag2)
				{
					this.FireClusterChangedEvent();
				}
			}
			this.UpdateControls();
		}
		/// <summary>
		/// Removes each cluster without firing, then publishes and refreshes the buttons once for
		/// the whole batch.
		/// </summary>
		private void RemoveClusters(UserCluster[] delUserClusters, bool removeRows)
		{
			int i = 0;
			while (i < delUserClusters.Length)
			{
				UserCluster uc = delUserClusters[i];
				bool removeRow = removeRows;
				bool fireChanges = false;
				this.RemoveCluster(uc, removeRow, fireChanges);
				i++;
			}
			this.FireClusterChangedEvent();
			this.UpdateControls();
		}
		/// <summary>
		/// Same batch removal, keyed by grid text; each name may still carry the empty marker,
		/// which the single-name overload strips.
		/// </summary>
		private void RemoveClusters(string[] clusterNames, bool removeRows)
		{
			int i = 0;
			while (i < clusterNames.Length)
			{
				string text = clusterNames[i];
				bool removeRow = removeRows;
				bool fireChanges = false;
				this.RemoveCluster(text, removeRow, fireChanges);
				i++;
			}
			this.FireClusterChangedEvent();
			this.UpdateControls();
		}
		/// <summary>
		/// If no cluster matches, GetClusterFromName returns null and that null is passed on.
		/// </summary>
		private void RemoveCluster(string clusterName, bool removeRow, bool fireChanges)
		{
			this.RemoveCluster(this.GetClusterFromName(clusterName), removeRow, fireChanges);
		}
		/// <summary>
		/// The cluster is removed from the list by reference. The grid row is found by its display
		/// name with the marker stripped, and its DataRow is removed from the bound table.
		/// </summary>
		private void RemoveCluster(UserCluster userCluster, bool removeRow, bool fireChanges)
		{
			// removeRow is false when the grid deletes the row itself (UserDeletingRow), so only
			// the list entry is removed here.
			this.userClusters.Remove(userCluster);
			if (removeRow)
			{
				for (int i = 0; i < this.clusterDataGridView.Rows.Count; i++)
				{
					// The match is exact and case-sensitive, and only the first matching row is
					// removed.
					string valToName = ClustersControl.GetValToName((string)this.clusterDataGridView.Rows[i].Cells["nameColumn"].Value);
					bool flag = valToName == userCluster.Name;
					if (flag)
					{
						this.dataTables[this.theBwGuid].Rows.Remove(((DataRowView)this.clusterDataGridView.Rows[i].DataBoundItem).Row);
						break;
					}
				}
			}
			if (fireChanges)
			{
				this.FireClusterChangedEvent();
			}
			this.UpdateControls();
		}
		/// <summary>
		/// Empties both the list and the current device's table, then publishes the empty list.
		/// </summary>
		private void ClearClusters()
		{
			this.userClusters.Clear();
			this.dataTables[this.theBwGuid].Rows.Clear();
			this.FireClusterChangedEvent();
			this.UpdateControls();
		}
		private void DuplicateClusters(UserCluster[] clusters)
		{
			for (int i = 0; i < clusters.Length; i++)
			{
				UserCluster userCluster = clusters[i];
				this.DuplicateCluster(userCluster);
			}
		}
		/// <summary>
		/// Opens the new-cluster dialog prefilled with the source's channels and a free name
		/// derived from the source name.
		/// </summary>
		private void DuplicateCluster(UserCluster userCluster)
		{
			string text;
			// Each pass cuts the name at the first " copy" and drops everything after it, so "Map
			// copy 2" becomes "Map"; the loop stops once no " copy" is left.
			for (text = userCluster.Name; text.Contains(" copy"); text = text.Remove(text.IndexOf(" copy")))
			{
			}
			string[] existingNames = this.GetUserClustersNames();
			// IOUtilities picks the name from the stripped base, the existing names and the "
			// copy" suffix. The source's own Chs array object is handed to CreateNewCluster.
			this.CreateNewCluster(IOUtilities.GetFirstAvailableName(text, existingNames, " copy"), userCluster.Chs);
		}
		/// <summary>
		/// Case-insensitive match through ToLower, so "Map" and "MAP" count as the same name; an
		/// empty array gives false.
		/// </summary>
		public static bool ExistClusterName(UserCluster[] clusters, string clusterName)
		{
			bool result = false;
			for (int i = 0; i < clusters.Length; i++)
			{
				bool flag = clusters[i].Name.ToLower() == clusterName.ToLower();
				if (flag)
				{
					result = true;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Names in list order, with no empty marker, because the marker lives only in the grid
		/// text.
		/// </summary>
		private string[] GetUserClustersNames()
		{
			string[] array = new string[this.userClusters.Count];
			for (int i = 0; i < this.userClusters.Count; i++)
			{
				array[i] = this.userClusters[i].Name;
			}
			return array;
		}
		/// <summary>
		/// Cuts from the first "  [empty]" to the end and repeats while one remains, so "Map
		/// [empty]" gives "Map"; text without the marker comes back unchanged.
		/// </summary>
		private static string GetValToName(string clusterValue)
		{
			while (clusterValue.Contains("  [empty]"))
			{
				clusterValue = clusterValue.Remove(clusterValue.IndexOf("  [empty]"));
			}
			return clusterValue;
		}
		/// <summary>
		/// Compares by Color.Name rather than by ARGB value, and returns on the first match.
		/// </summary>
		public static bool ExistClusterColor(UserCluster[] clusters, string colorName)
		{
			bool result = false;
			for (int i = 0; i < clusters.Length; i++)
			{
				Color color = clusters[i].Color;
				bool flag = color.Name == colorName;
				if (flag)
				{
					result = true;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Does nothing unless a row is selected and chCoords is non-empty. Each selected cluster
		/// gets the union of its channels and chCoords; that union is never empty, so the row text
		/// is rewritten without the marker.
		/// </summary>
		public void AddChsToSelectedLists(ChCoord[] chCoords)
		{
			bool flag = this.clusterDataGridView.SelectedRows.Count > 0 && chCoords != null && chCoords.Length > 0;
			if (flag)
			{
				for (int i = 0; i < this.clusterDataGridView.SelectedRows.Count; i++)
				{
					UserCluster clusterFromName = this.GetClusterFromName((string)this.clusterDataGridView.SelectedRows[i].Cells["nameColumn"].Value);
					clusterFromName.Chs = clusterFromName.Chs.Union(chCoords).ToArray<ChCoord>();
					this.clusterDataGridView.SelectedRows[i].Cells["nameColumn"].Value = clusterFromName.Name;
				}
				this.FireClusterChangedEvent();
				this.UpdateControls();
			}
		}
		/// <summary>
		/// Each selected cluster loses chCoords through ManageChCoords.SubtractChCoords; if that
		/// leaves it empty, the marker is put back on its row text.
		/// </summary>
		public void RemoveChsToSelectedLists(ChCoord[] chCoords)
		{
			bool flag = this.clusterDataGridView.SelectedRows.Count > 0 && chCoords != null && chCoords.Length > 0;
			if (flag)
			{
				for (int i = 0; i < this.clusterDataGridView.SelectedRows.Count; i++)
				{
					UserCluster clusterFromName = this.GetClusterFromName((string)this.clusterDataGridView.SelectedRows[i].Cells["nameColumn"].Value);
					clusterFromName.Chs = ManageChCoords.SubtractChCoords(clusterFromName.Chs, chCoords);
					this.clusterDataGridView.SelectedRows[i].Cells["nameColumn"].Value = ((clusterFromName.Chs.Length == 0) ? (clusterFromName.Name + "  [empty]") : clusterFromName.Name);
				}
				this.FireClusterChangedEvent();
				this.UpdateControls();
			}
		}
		/// <summary>
		/// Renames only the UserCluster object; CellEndEdit rewrites the grid cell afterwards.
		/// </summary>
		private void EditClusterName(string oldName, string newName)
		{
			UserCluster clusterFromName = this.GetClusterFromName(oldName);
			clusterFromName.Name = newName;
		}
		/// <summary>
		/// Disables every selection-dependent item, then re-enables them step by step. Any rows
		/// enable Save All; a selection enables duplicate, delete, clear and save; a selection plus
		/// selected channels enables add and remove; two or more selected rows enable the four set
		/// operations; any visible cluster enables the mask button. New and Import are never
		/// touched.
		/// </summary>
		private void UpdateControls()
		{
			bool flag = this.theBwGuid != null;
			if (flag)
			{
				this.duplicateListToolStripMenuItem.Enabled = false;
				this.clearListToolStripMenuItem.Enabled = false;
				this.deleteListToolStripMenuItem.Enabled = false;
				this.saveListToolStripMenuItem.Enabled = false;
				this.saveAllListsToolStripMenuItem.Enabled = false;
				this.addSelToListToolStripButton.Enabled = false;
				this.remSelFromListToolStripButton.Enabled = false;
				this.listsUnionToolStripButton.Enabled = false;
				this.listsIntersectionToolStripButton.Enabled = false;
				this.listsSubtractionToolStripButton.Enabled = false;
				this.listsExclusionToolStripButton.Enabled = false;
				this.chsMaskToolStripButton.Enabled = false;
				bool flag2 = this.dataTables[this.theBwGuid].Rows.Count != 0;
				if (flag2)
				{
					this.saveAllListsToolStripMenuItem.Enabled = true;
					bool flag3 = this.clusterDataGridView.SelectedRows.Count != 0;
					if (flag3)
					{
						this.duplicateListToolStripMenuItem.Enabled = true;
						this.deleteListToolStripMenuItem.Enabled = true;
						this.clearListToolStripMenuItem.Enabled = true;
						this.saveListToolStripMenuItem.Enabled = true;
						bool flag4 = CommandsControl.Instance.GetSelectedChannels().Length != 0 && this.clusterDataGridView.SelectedRows.Count > 0;
						if (flag4)
						{
							this.addSelToListToolStripButton.Enabled = true;
							this.remSelFromListToolStripButton.Enabled = true;
						}
					}
					bool flag5 = this.clusterDataGridView.SelectedRows.Count > 1;
					if (flag5)
					{
						this.listsUnionToolStripButton.Enabled = true;
						this.listsIntersectionToolStripButton.Enabled = true;
						this.listsSubtractionToolStripButton.Enabled = true;
						this.listsExclusionToolStripButton.Enabled = true;
					}
					bool flag6 = this.GetVisibleClusters().Length != 0;
					if (flag6)
					{
						this.chsMaskToolStripButton.Enabled = true;
					}
				}
			}
		}
		/// <summary>
		/// Strips the empty marker from clusterName and returns the first cluster whose name
		/// matches exactly (case-sensitive); returns null when none matches.
		/// </summary>
		private UserCluster GetClusterFromName(string clusterName)
		{
			string valToName = ClustersControl.GetValToName(clusterName);
			UserCluster result;
			for (int i = 0; i < this.userClusters.Count; i++)
			{
				UserCluster userCluster = this.userClusters[i];
				bool flag = userCluster.Name == valToName;
				if (flag)
				{
					result = this.userClusters[i];
					return result;
				}
			}
			result = null;
			return result;
		}
		/// <summary>
		/// Visible clusters in reverse list order; for a list [A, B, C] with A and C visible the
		/// result is [C, A].
		/// </summary>
		public UserCluster[] GetVisibleClusters()
		{
			List<UserCluster> list = this.userClusters.FindAll(UC => UC.Visible);
			list.Reverse();
			return list.ToArray();
		}
		/// <summary>
		/// Lets the docking host open this control's context menu at a point of its choosing.
		/// </summary>
		public void ShowContextMenuStrip(DockControl dockControl, Point point)
		{
			this.contextMenuStrip.Show(dockControl, point);
		}
		/// <summary>
		/// Channel selection changes affect whether add and remove are enabled, so the buttons are
		/// refreshed.
		/// </summary>
		private void CommandsControl_SelectedChannelsChanged(object sender, CommandsControl.SelectedChannelsChangedEventArgs e)
		{
			this.UpdateControls();
		}
		/// <summary>
		/// Starts the new-cluster dialog with an empty name and no channels.
		/// </summary>
		private void newListToolStripButton_Click(object sender, EventArgs e)
		{
			this.CreateNewCluster("", new ChCoord[0]);
		}
		private void addSelToListToolStripButton_Click(object sender, EventArgs e)
		{
			this.AddChsToSelectedLists(CommandsControl.Instance.GetSelectedChannels());
		}
		private void remSelFromListToolStripButton_Click(object sender, EventArgs e)
		{
			this.RemoveChsToSelectedLists(CommandsControl.Instance.GetSelectedChannels());
		}
		private void newListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.newListToolStripButton_Click(sender, e);
		}
		/// <summary>
		/// Clusters are gathered first; each one then goes through its own duplicate dialog, in
		/// SelectedRows order.
		/// </summary>
		private void duplicateListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			UserCluster[] array = new UserCluster[this.clusterDataGridView.SelectedRows.Count];
			for (int i = 0; i < this.clusterDataGridView.SelectedRows.Count; i++)
			{
				array[i] = this.GetClusterFromName((string)this.clusterDataGridView.SelectedRows[i].Cells["nameColumn"].Value);
			}
			this.DuplicateClusters(array);
		}
		/// <summary>
		/// Empties each selected cluster and marks its row, then publishes once.
		/// </summary>
		private void clearListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < this.clusterDataGridView.SelectedRows.Count; i++)
			{
				UserCluster clusterFromName = this.GetClusterFromName((string)this.clusterDataGridView.SelectedRows[i].Cells["nameColumn"].Value);
				UserCluster userCluster = clusterFromName;
				ChCoord[] array = new ChCoord[0];
				userCluster.Chs = array;
				this.clusterDataGridView.SelectedRows[i].Cells["nameColumn"].Value = clusterFromName.Name + "  [empty]";
			}
			this.FireClusterChangedEvent();
			this.UpdateControls();
		}
		/// <summary>
		/// Names are collected before any removal, because removing rows changes SelectedRows while
		/// it is being read.
		/// </summary>
		private void deleteListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			bool flag = this.clusterDataGridView.SelectedRows.Count != 0;
			if (flag)
			{
				string[] array = new string[this.clusterDataGridView.SelectedRows.Count];
				for (int i = 0; i < this.clusterDataGridView.SelectedRows.Count; i++)
				{
					array[i] = (string)this.clusterDataGridView.SelectedRows[i].Cells["nameColumn"].Value;
				}
				this.RemoveClusters(array, true);
			}
		}
		/// <summary>
		/// Resolves the selected rows to clusters and writes only those to one file.
		/// </summary>
		private void saveListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			bool flag = this.clusterDataGridView.SelectedRows.Count != 0;
			if (flag)
			{
				UserCluster[] array = new UserCluster[this.clusterDataGridView.SelectedRows.Count];
				for (int i = 0; i < this.clusterDataGridView.SelectedRows.Count; i++)
				{
					array[i] = this.GetClusterFromName((string)this.clusterDataGridView.SelectedRows[i].Cells["nameColumn"].Value);
				}
				this.SaveUserClusters(array);
			}
		}
		private void saveAllListsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.SaveUserClusters(this.userClusters.ToArray());
		}
		/// <summary>
		/// Loads clusters from a .bwcl file sized to the device image's row and column counts, then
		/// adds them to the list or replaces it.
		/// </summary>
		private void importListsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog openFileDialog = new OpenFileDialog())
			{
				openFileDialog.Title = "Open channels lists file";
				openFileDialog.Filter = "BWCL files (*.bwcl)|*.bwcl";
				openFileDialog.InitialDirectory = Environment.SpecialFolder.Recent.ToString();
				bool flag = openFileDialog.ShowDialog() == DialogResult.OK;
				if (flag)
				{
					ICluster[] array = null;
					bool flag2 = false;
					// The loop runs at most once: success ends it, and a read error shows its
					// message and leaves the method.
					while (!flag2)
					{
						try
						{
							BwclFile.ReadData(openFileDialog.FileName, CommandsControl.Instance.DeviceImage.NumberOfRows, CommandsControl.Instance.DeviceImage.NumberOfColumns, ref array);
							flag2 = true;
						}
						catch (Exception ex)
						{
							MessageBox.Show(ex.Message, "Import error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
							return;
						}
					}
					UserCluster[] array2 = new UserCluster[array.Length];
					int num;
					for (num = 0; num < array2.Length; num++)
					{
						// Each ICluster read from the file is turned into a UserCluster before
						// adding.
						array2[num] = UserCluster.FromBase(array[num]);
					}
					// With no clusters yet, the imported ones are simply added. Otherwise Yes
					// clears the list first, No appends, and Cancel stops; duplicates by name are
					// still rejected one by one.
					bool flag3 = this.userClusters.Count == 0;
					if (flag3)
					{
						this.AddClusters(array2);
					}
					else
					{
						DialogResult dialogResult = MessageBox.Show("Would you like to substitute new loaded list(s) or to add them to the preexistent list(s)?\nChoose \"Yes\" to substitute, \"No\" to add, \"Cancel\" to cancel the loading operation", "Select importing action", MessageBoxButtons.YesNoCancel);
						bool flag4 = dialogResult == DialogResult.Cancel;
						if (flag4)
						{
							return;
						}
						bool flag5 = dialogResult == DialogResult.Yes;
						if (flag5)
						{
							this.ClearClusters();
						}
						this.AddClusters(array2);
					}
				}
			}
		}
		/// <summary>
		/// Writes the given clusters together with the device image's row and column counts; a
		/// write error shows a message instead of throwing.
		/// </summary>
		private void SaveUserClusters(UserCluster[] clustersToSave)
		{
			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Title = "Save channels list(s)";
				saveFileDialog.Filter = "BWCL files (*.bwcl)|*.bwcl";
				saveFileDialog.InitialDirectory = Environment.SpecialFolder.Recent.ToString();
				bool flag = saveFileDialog.ShowDialog() == DialogResult.OK;
				if (flag)
				{
					try
					{
						BwclFile.WriteData(saveFileDialog.FileName, CommandsControl.Instance.DeviceImage.NumberOfRows, CommandsControl.Instance.DeviceImage.NumberOfColumns, clustersToSave.ToArray<ICluster>());
					}
					catch (Exception)
					{
						MessageBox.Show("Unable to save data to the " + saveFileDialog.FileName + " path.\nCheck whether the file is already in use.", "Error", MessageBoxButtons.OK);
					}
				}
			}
		}
		/// <summary>
		/// Runs when the user deletes a row from the grid. If the preference asks for it, a Yes/No
		/// prompt decides; No cancels the deletion. Otherwise the cluster is removed from the list
		/// and published, and the grid removes the row itself.
		/// </summary>
		private void clusterDataGridView_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			using (MessageForm messageForm = new MessageForm("", "Are you sure?", BWMessageIcon.Question, BWMessageButtons.YesNo))
			{
				bool askForDeletingChannelList = AppPreferences.Instance.warningPrompts.askForDeletingChannelList;
				if (askForDeletingChannelList)
				{
					bool flag = messageForm.ShowDialog(MainForm.Instance) != DialogResult.Yes;
					if (flag)
					{
						e.Cancel = true;
					}
					else
					{
						this.RemoveCluster((string)e.Row.Cells["nameColumn"].Value, false, true);
					}
				}
				else
				{
					this.RemoveCluster((string)e.Row.Cells["nameColumn"].Value, false, true);
				}
				// The dialog's prompt-next-time answer is written back to the preferences after
				// either branch.
				AppPreferences.Instance.warningPrompts.askForDeletingChannelList = messageForm.DialogAdvancedResult.PromptNextTime;
			}
		}
		/// <summary>
		/// Clicks on a cell arrive with cellClicked set by CellClick, so the flag is just cleared.
		/// Clicks elsewhere in the grid clear the selection and end any edit in progress.
		/// </summary>
		private void clusterDataGridView_MouseClick(object sender, MouseEventArgs e)
		{
			bool flag = this.cellClicked;
			if (flag)
			{
				this.cellClicked = false;
			}
			else
			{
				foreach (DataGridViewRow dataGridViewRow in this.clusterDataGridView.Rows)
				{
					dataGridViewRow.Selected = false;
				}
				bool flag2 = this.clusterDataGridView.CurrentCell != null;
				if (flag2)
				{
					bool isInEditMode = this.clusterDataGridView.CurrentCell.IsInEditMode;
					if (isInEditMode)
					{
						this.clusterDataGridView.EndEdit();
					}
				}
			}
		}
		/// <summary>
		/// EditMode is EditProgrammatically, so a click on the check column has to start editing
		/// here; CurrentCellDirtyStateChanged then commits the toggle at once.
		/// </summary>
		private void clusterDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			int columnIndex = e.ColumnIndex;
			int num = columnIndex;
			if (num == 0)
			{
				this.clusterDataGridView.BeginEdit(false);
			}
			this.cellClicked = true;
		}
		/// <summary>
		/// The check column is ignored. A double click on the name text starts an inline rename;
		/// any other double click opens the cluster dialog on that row's cluster.
		/// </summary>
		private void clusterDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == 0)
			{
				return;
			}
			if (e.ColumnIndex == 2)
			{
				Point point = this.clusterDataGridView.PointToClient(Control.MousePosition);
				DataGridView.HitTestInfo hitTestInfo = this.clusterDataGridView.HitTest(point.X, point.Y);
				// Shifting by the hit cell's left and top edges makes the point relative to the
				// cell, so X can be compared with the width of the name text.
				point.Offset(-hitTestInfo.ColumnX, -hitTestInfo.RowY);
				int val = DataGridViewCell.MeasureTextWidth(this.clusterDataGridView.CreateGraphics(), (string)this.clusterDataGridView.Rows[e.RowIndex].Cells["nameColumn"].Value, this.clusterDataGridView.Font, 10, TextFormatFlags.EndEllipsis);
				// Rename only when the click lands on the text itself, up to one pixel past its
				// measured end.
				bool flag = point.X <= val + 1;
				if (flag)
				{
					this.clusterDataGridView.CurrentCell = this.clusterDataGridView.Rows[e.RowIndex].Cells["nameColumn"];
					this.clusterDataGridView.BeginEdit(true);
					return;
				}
			}
			this.clusterDataGridView.EndEdit();
			UserCluster clusterFromName = this.GetClusterFromName((string)this.clusterDataGridView.Rows[e.RowIndex].Cells["nameColumn"].Value);
			// The cluster under edit is left out of the list passed to the dialog, so its own
			// current name does not count as a clash.
			List<UserCluster> source = new List<UserCluster>(this.userClusters);
			source.Remove(clusterFromName);
			using (ClusterCreationForm clusterCreationForm = new ClusterCreationForm(ref clusterFromName, source.ToArray()))
			{
				FormUtilities.LocateForm(clusterCreationForm, FormLocation.MainFormBased, false, false);
				bool flag2 = clusterCreationForm.ShowDialog() == DialogResult.OK;
				if (flag2)
				{
					// On OK the dialog may have changed visibility, colour and name, so all three
					// cells are rewritten and the change is published.
					this.clusterDataGridView.Rows[e.RowIndex].Cells["checkColumn"].Value = clusterFromName.Visible;
					this.clusterDataGridView.Rows[e.RowIndex].Cells["imageColumn"].Value = GuiUtilities.CreateColorIcon(25, 20, clusterFromName.Color, Color.DarkGray);
					this.clusterDataGridView.Rows[e.RowIndex].Cells["nameColumn"].Value = clusterFromName.Name;
					this.FireClusterChangedEvent();
					this.UpdateControls();
				}
			}
		}
		/// <summary>
		/// For the name column, stores the old name without the marker and puts that bare name into
		/// the cell, so the user edits only the name.
		/// </summary>
		private void clusterDataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			object value = this.clusterDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
			bool flag = value is string && this.clusterDataGridView.Columns[e.ColumnIndex].Name == "nameColumn";
			if (flag)
			{
				this.editCellStr = (string)value;
				bool flag2 = this.editCellStr.Contains("  [empty]");
				if (flag2)
				{
					// The marker is always appended at the end in this class, so cutting its nine
					// characters off the end leaves the bare name.
					this.editCellStr = ((string)value).Remove(this.editCellStr.Length - "  [empty]".Length);
					this.clusterDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = this.editCellStr;
				}
			}
		}
		/// <summary>
		/// Only NoNullAllowedException is swallowed, so a cleared name reaches CellEndEdit as null;
		/// other data errors follow the grid's default handling.
		/// </summary>
		private void clusterDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			bool flag = e.Exception is NoNullAllowedException;
			if (flag)
			{
				e.ThrowException = false;
			}
		}
		/// <summary>
		/// Checks the edited name and either applies the rename or restores the old name and
		/// reopens the editor.
		/// </summary>
		private void clusterDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			bool flag = this.editCellStr == null;
			if (!flag)
			{
				// The cluster is found by the old name, before any rename.
				UserCluster clusterFromName = this.GetClusterFromName(this.editCellStr);
				object value = this.clusterDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
				// An empty name arrives as null: the old name goes back into the cell and editing
				// restarts on the same cell.
				bool flag2 = value == null && this.clusterDataGridView.Columns[e.ColumnIndex].Name == "nameColumn";
				if (flag2)
				{
					MessageBox.Show(MainForm.Instance, "You must enter a Name.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					this.clusterDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = this.editCellStr;
					this.clusterDataGridView.CurrentCell = this.clusterDataGridView[e.ColumnIndex, e.RowIndex];
					this.clusterDataGridView.BeginEdit(true);
				}
				else
				{
					bool flag3 = value is string && this.clusterDataGridView.Columns[e.ColumnIndex].Name == "nameColumn";
					if (flag3)
					{
						// Duplicates are tested case-insensitively, as in AddCluster.
						bool flag4 = this.editCellStr != (string)value && ClustersControl.ExistClusterName(this.userClusters.ToArray<UserCluster>(), (string)value);
						if (flag4)
						{
							MessageBox.Show(MainForm.Instance, "A cluster with the same Name already exist. Please choose another...", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
							this.clusterDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = ((clusterFromName.Chs.Length == 0) ? (this.editCellStr + "  [empty]") : this.editCellStr);
							this.clusterDataGridView.CurrentCell = this.clusterDataGridView[e.ColumnIndex, e.RowIndex];
							this.clusterDataGridView.BeginEdit(true);
							return;
						}
						else
						{
							// An unchanged name skips the rename, but the cell is still rewritten
							// below so the marker comes back for an empty cluster.
							bool flag5 = this.editCellStr != (string)value;
							if (flag5)
							{
								this.EditClusterName(this.editCellStr, (string)value);
							}
						}
						this.clusterDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = ((clusterFromName.Chs.Length == 0) ? (clusterFromName.Name + "  [empty]") : clusterFromName.Name);
					}
				}
			}
		}
		private void clusterDataGridView_SelectionChanged(object sender, EventArgs e)
		{
			this.UpdateControls();
		}
		/// <summary>
		/// Commits a check box change as soon as it is made, so CellValueChanged fires without
		/// leaving the cell.
		/// </summary>
		private void clusterDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			DataGridViewCheckBoxCell dataGridViewCheckBoxCell = this.clusterDataGridView.CurrentCell as DataGridViewCheckBoxCell;
			bool flag = dataGridViewCheckBoxCell != null;
			if (flag)
			{
				bool isCurrentCellDirty = this.clusterDataGridView.IsCurrentCellDirty;
				if (isCurrentCellDirty)
				{
					this.clusterDataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
				}
			}
		}
		/// <summary>
		/// A visibility toggle updates the cluster's Visible flag from the cell and publishes. If
		/// no cluster is visible, the mask button is unchecked.
		/// </summary>
		private void clusterDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			bool flag = this.clusterDataGridView.Columns[e.ColumnIndex].Name == "checkColumn";
			if (flag)
			{
				bool flag2 = this.GetVisibleClusters().Length == 0;
				if (flag2)
				{
					this.chsMaskToolStripButton.Checked = false;
				}
				this.UpdateControls();
				UserCluster clusterFromName = this.GetClusterFromName((string)this.clusterDataGridView.Rows[e.RowIndex].Cells["nameColumn"].Value);
				clusterFromName.Visible = (bool)this.clusterDataGridView.Rows[e.RowIndex].Cells["checkColumn"].Value;
				this.FireClusterChangedEvent();
			}
		}
		/// <summary>
		/// Every row, not only the added ones, is set to 30 pixels high; DragDrop relies on this
		/// uniform height.
		/// </summary>
		private void clusterDataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			for (int i = 0; i < this.clusterDataGridView.Rows.Count; i++)
			{
				this.clusterDataGridView.Rows[i].Height = 30;
			}
		}
		/// <summary>
		/// The selected rows from the bottom up: the last one is the top selected row (the lowest
		/// index), whatever order the rows were selected in.
		/// </summary>
		private DataGridViewRow[] GetSelectedRowsTopLast()
		{
			return this.clusterDataGridView.SelectedRows.Cast<DataGridViewRow>().OrderByDescending((DataGridViewRow r) => r.Index).ToArray<DataGridViewRow>();
		}
		/// <summary>
		/// The top selected cluster survives and receives the result; the others are merged in,
		/// then deleted. Example: survivor {1,2}, others {2,3} and {4} give
		/// {1,2,3,4}, with duplicates dropped by Union.
		/// </summary>
		private void listsUnionToolStripItem_Click(object sender, EventArgs e)
		{
			DataGridViewRow[] selectedRows = this.GetSelectedRowsTopLast();
			bool flag = selectedRows.Length > 1;
			if (flag)
			{
				UserCluster survivor = this.GetClusterFromName((string)selectedRows[selectedRows.Length - 1].Cells["nameColumn"].Value);
				ChCoord[] chs = survivor.Chs;
				UserCluster[] array = new UserCluster[selectedRows.Length - 1];
				for (int i = 0; i < selectedRows.Length - 1; i++)
				{
					array[i] = this.GetClusterFromName((string)selectedRows[i].Cells["nameColumn"].Value);
					chs = chs.Union(array[i].Chs).ToArray<ChCoord>();
				}
				survivor.Chs = chs;
				this.RemoveClusters(array, true);
			}
		}
		/// <summary>
		/// The top selected cluster keeps only channels found in every other selected cluster; for
		/// example {1,2,3} with {2,3,4} and {3,5} gives {3}. The others are then deleted.
		/// </summary>
		private void listsIntersectionToolStripItem_Click(object sender, EventArgs e)
		{
			DataGridViewRow[] selectedRows = this.GetSelectedRowsTopLast();
			bool flag = selectedRows.Length > 1;
			if (flag)
			{
				UserCluster survivor = this.GetClusterFromName((string)selectedRows[selectedRows.Length - 1].Cells["nameColumn"].Value);
				ChCoord[] chs = survivor.Chs;
				UserCluster[] array = new UserCluster[selectedRows.Length - 1];
				for (int i = 0; i < selectedRows.Length - 1; i++)
				{
					array[i] = this.GetClusterFromName((string)selectedRows[i].Cells["nameColumn"].Value);
					chs = chs.Intersect(array[i].Chs).ToArray<ChCoord>();
				}
				survivor.Chs = chs;
				this.RemoveClusters(array, true);
			}
		}
		/// <summary>
		/// The top selected cluster loses every channel found in any other selected cluster; for
		/// example {1,2,3,4} minus {2} and {4} gives {1,3}. The others are then deleted.
		/// </summary>
		private void listsSubtractionToolStripItem_Click(object sender, EventArgs e)
		{
			DataGridViewRow[] selectedRows = this.GetSelectedRowsTopLast();
			bool flag = selectedRows.Length > 1;
			if (flag)
			{
				UserCluster survivor = this.GetClusterFromName((string)selectedRows[selectedRows.Length - 1].Cells["nameColumn"].Value);
				ChCoord[] chs = survivor.Chs;
				UserCluster[] array = new UserCluster[selectedRows.Length - 1];
				for (int i = 0; i < selectedRows.Length - 1; i++)
				{
					array[i] = this.GetClusterFromName((string)selectedRows[i].Cells["nameColumn"].Value);
					chs = chs.Except(array[i].Chs).ToArray<ChCoord>();
				}
				survivor.Chs = chs;
				this.RemoveClusters(array, true);
			}
		}
		/// <summary>
		/// The top selected cluster gets the union of all selected clusters minus their common
		/// intersection. For example {1,2}, {2,3} and {2,4}: the union is {1,2,3,4}, the
		/// intersection is {2}, and the result is {1,3,4}.
		/// </summary>
		private void listsExclusionToolStripItem_Click(object sender, EventArgs e)
		{
			DataGridViewRow[] selectedRows = this.GetSelectedRowsTopLast();
			bool flag = selectedRows.Length > 1;
			if (flag)
			{
				UserCluster survivor = this.GetClusterFromName((string)selectedRows[selectedRows.Length - 1].Cells["nameColumn"].Value);
				ChCoord[] chs = survivor.Chs;
				UserCluster[] array = new UserCluster[selectedRows.Length - 1];
				ChCoord[] array2 = survivor.Chs;
				for (int i = 0; i < selectedRows.Length - 1; i++)
				{
					array[i] = this.GetClusterFromName((string)selectedRows[i].Cells["nameColumn"].Value);
					chs = chs.Union(array[i].Chs).ToArray<ChCoord>();
					array2 = array2.Intersect(array[i].Chs).ToArray<ChCoord>();
				}
				survivor.Chs = chs.Except(array2).ToArray<ChCoord>();
				this.RemoveClusters(array, true);
			}
		}
		/// <summary>
		/// CheckOnClick flips Checked before Click is raised, so the new state is passed to the
		/// current device's mask flag.
		/// </summary>
		private void chsMaskToolStripButton_Click(object sender, EventArgs e)
		{
			((DeviceControl)this.theBwGuid.Obj).ApplyChsMask = this.chsMaskToolStripButton.Checked;
		}
		/// <summary>
		/// Starts dragging the row pressed in MouseDown once the left button is held and the
		/// pointer leaves the drag box.
		/// </summary>
		private void clusterDataGridView_MouseMove(object sender, MouseEventArgs e)
		{
			bool flag = (e.Button & MouseButtons.Left) == MouseButtons.Left;
			if (flag)
			{
				bool flag2 = this.dragBoxFromMouseDown != Rectangle.Empty && !this.dragBoxFromMouseDown.Contains(e.X, e.Y);
				if (flag2)
				{
					this.clusterDataGridView.DoDragDrop(this.clusterDataGridView.Rows[this.rowIndexFromMouseDown], DragDropEffects.Move);
				}
			}
		}
		/// <summary>
		/// Records the pressed row and a drag-threshold box centred on the press; a press outside
		/// any row sets the box to empty, so no drag can start.
		/// </summary>
		private void clusterDataGridView_MouseDown(object sender, MouseEventArgs e)
		{
			this.rowIndexFromMouseDown = this.clusterDataGridView.HitTest(e.X, e.Y).RowIndex;
			bool flag = this.rowIndexFromMouseDown != -1;
			if (flag)
			{
				Size dragSize = SystemInformation.DragSize;
				// For example, with a 4 by 4 DragSize and a press at (50, 40), the box spans 48 to
				// 52 across and 38 to 42 down.
				this.dragBoxFromMouseDown = new Rectangle(new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
			}
			else
			{
				this.dragBoxFromMouseDown = Rectangle.Empty;
			}
		}
		/// <summary>
		/// Every drag over the grid is accepted as a move.
		/// </summary>
		private void clusterDataGridView_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.Move;
		}
		/// <summary>
		/// Moves the dragged cluster to the row under the drop point, in both the list and the
		/// table, then selects that row.
		/// </summary>
		private void clusterDataGridView_DragDrop(object sender, DragEventArgs e)
		{
			// Drop coordinates come in screen space and are converted to the grid's client space
			// before hit testing.
			Point pt = this.clusterDataGridView.PointToClient(new Point(e.X, e.Y));
			this.rowIndexOfItemUnderMouseToDrop = this.clusterDataGridView.HitTest(pt.X, pt.Y).RowIndex;
			// A drop below the last row targets the last row. With 30-pixel rows and 3 rows, any
			// miss lower than Y 90 counts as row 2.
			bool flag = this.rowIndexOfItemUnderMouseToDrop == -1 && pt.Y > this.clusterDataGridView.Rows[0].Height * this.clusterDataGridView.Rows.Count;
			if (flag)
			{
				this.rowIndexOfItemUnderMouseToDrop = this.clusterDataGridView.Rows.Count - 1;
			}
			bool flag2 = e.Effect == DragDropEffects.Move && this.rowIndexOfItemUnderMouseToDrop != -1;
			if (flag2)
			{
				DataGridViewRow dataGridViewRow = e.Data.GetData(typeof(DataGridViewRow)) as DataGridViewRow;
				UserCluster clusterFromName = this.GetClusterFromName((string)dataGridViewRow.Cells["nameColumn"].Value);
				// Removal fires no event; InsertCluster then publishes the new order once.
				this.RemoveCluster(clusterFromName, true, false);
				this.InsertCluster(clusterFromName, this.rowIndexOfItemUnderMouseToDrop, true);
				for (int i = 0; i < this.clusterDataGridView.Rows.Count; i++)
				{
					this.clusterDataGridView.Rows[i].Selected = false;
				}
				// Only the moved row stays selected.
				this.clusterDataGridView.Rows[this.rowIndexOfItemUnderMouseToDrop].Selected = true;
			}
		}
		/// <summary>
		/// Disposes the designer container, which owns the context menu, before the base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Builds the panel, grid, bottom toolbar and context menu and wires their handlers. The
		/// grid allows drops, full-row selection and programmatic editing only; rows start 20 high
		/// until RowsAdded sets 30.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.clustersPanel = new Panel();
			this.clusterDataGridView = new DataGridView();
			this.lowerToolStrip = new ToolStrip();
			this.newListToolStripButton = new ToolStripButton();
			this.addSelToListToolStripButton = new ToolStripButton();
			this.remSelFromListToolStripButton = new ToolStripButton();
			this.chsMaskToolStripButton = new ToolStripButton();
			this.listsUnionToolStripButton = new ToolStripButton();
			this.listsIntersectionToolStripButton = new ToolStripButton();
			this.listsSubtractionToolStripButton = new ToolStripButton();
			this.listsExclusionToolStripButton = new ToolStripButton();
			this.contextMenuStrip = new ContextMenuStrip(this.components);
			this.newListToolStripMenuItem = new ToolStripMenuItem();
			this.duplicateListToolStripMenuItem = new ToolStripMenuItem();
			this.clearListToolStripMenuItem = new ToolStripMenuItem();
			this.deleteListToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.saveListToolStripMenuItem = new ToolStripMenuItem();
			this.saveAllListsToolStripMenuItem = new ToolStripMenuItem();
			this.importListsToolStripMenuItem = new ToolStripMenuItem();
			this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
			this.clustersPanel.SuspendLayout();
			((ISupportInitialize)this.clusterDataGridView).BeginInit();
			this.lowerToolStrip.SuspendLayout();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			this.clustersPanel.Controls.Add(this.clusterDataGridView);
			this.clustersPanel.Controls.Add(this.lowerToolStrip);
			this.clustersPanel.Dock = DockStyle.Fill;
			this.clustersPanel.Location = new Point(0, 0);
			this.clustersPanel.Name = "clustersPanel";
			this.clustersPanel.Size = new Size(335, 230);
			this.clustersPanel.TabIndex = 107;
			this.clusterDataGridView.AllowDrop = true;
			this.clusterDataGridView.AllowUserToAddRows = false;
			this.clusterDataGridView.AllowUserToResizeColumns = false;
			this.clusterDataGridView.AllowUserToResizeRows = false;
			this.clusterDataGridView.BackgroundColor = SystemColors.Control;
			this.clusterDataGridView.BorderStyle = BorderStyle.Fixed3D;
			this.clusterDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
			this.clusterDataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
			this.clusterDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.clusterDataGridView.ColumnHeadersVisible = false;
			this.clusterDataGridView.Dock = DockStyle.Fill;
			this.clusterDataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.clusterDataGridView.Location = new Point(0, 0);
			this.clusterDataGridView.Name = "clusterDataGridView";
			this.clusterDataGridView.RowHeadersVisible = false;
			this.clusterDataGridView.RowTemplate.Height = 20;
			this.clusterDataGridView.ScrollBars = ScrollBars.Vertical;
			this.clusterDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.clusterDataGridView.Size = new Size(335, 205);
			this.clusterDataGridView.TabIndex = 112;
			this.clusterDataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.clusterDataGridView_CellBeginEdit);
			this.clusterDataGridView.CellClick += new DataGridViewCellEventHandler(this.clusterDataGridView_CellClick);
			this.clusterDataGridView.CellDoubleClick += new DataGridViewCellEventHandler(this.clusterDataGridView_CellDoubleClick);
			this.clusterDataGridView.CellEndEdit += new DataGridViewCellEventHandler(this.clusterDataGridView_CellEndEdit);
			this.clusterDataGridView.CellValueChanged += new DataGridViewCellEventHandler(this.clusterDataGridView_CellValueChanged);
			this.clusterDataGridView.CurrentCellDirtyStateChanged += new EventHandler(this.clusterDataGridView_CurrentCellDirtyStateChanged);
			this.clusterDataGridView.DataError += new DataGridViewDataErrorEventHandler(this.clusterDataGridView_DataError);
			this.clusterDataGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(this.clusterDataGridView_RowsAdded);
			this.clusterDataGridView.SelectionChanged += new EventHandler(this.clusterDataGridView_SelectionChanged);
			this.clusterDataGridView.UserDeletingRow += new DataGridViewRowCancelEventHandler(this.clusterDataGridView_UserDeletingRow);
			this.clusterDataGridView.DragDrop += new DragEventHandler(this.clusterDataGridView_DragDrop);
			this.clusterDataGridView.DragOver += new DragEventHandler(this.clusterDataGridView_DragOver);
			this.clusterDataGridView.MouseClick += new MouseEventHandler(this.clusterDataGridView_MouseClick);
			this.clusterDataGridView.MouseDown += new MouseEventHandler(this.clusterDataGridView_MouseDown);
			this.clusterDataGridView.MouseMove += new MouseEventHandler(this.clusterDataGridView_MouseMove);
			this.lowerToolStrip.Dock = DockStyle.Bottom;
			this.lowerToolStrip.GripStyle = ToolStripGripStyle.Hidden;
			this.lowerToolStrip.Items.AddRange(new ToolStripItem[]
			{
				this.newListToolStripButton,
				this.addSelToListToolStripButton,
				this.remSelFromListToolStripButton,
				this.chsMaskToolStripButton,
				this.listsUnionToolStripButton,
				this.listsIntersectionToolStripButton,
				this.listsSubtractionToolStripButton,
				this.listsExclusionToolStripButton
			});
			this.lowerToolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.lowerToolStrip.Location = new Point(0, 205);
			this.lowerToolStrip.Name = "lowerToolStrip";
			this.lowerToolStrip.Size = new Size(335, 25);
			this.lowerToolStrip.TabIndex = 110;
			this.lowerToolStrip.Text = "toolStrip1";
			this.newListToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.newListToolStripButton.Image = global::CybeNix.Properties.Resources.fww;
			this.newListToolStripButton.ImageTransparentColor = Color.Magenta;
			this.newListToolStripButton.Name = "newListToolStripButton";
			this.newListToolStripButton.Size = new Size(23, 22);
			this.newListToolStripButton.Text = "toolStripButton1";
			this.newListToolStripButton.ToolTipText = "Create a new cluster";
			this.newListToolStripButton.Click += new EventHandler(this.newListToolStripButton_Click);
			this.addSelToListToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.addSelToListToolStripButton.Image = global::CybeNix.Properties.Resources.fwv;
			this.addSelToListToolStripButton.ImageTransparentColor = Color.Magenta;
			this.addSelToListToolStripButton.Name = "addSelToListToolStripButton";
			this.addSelToListToolStripButton.Size = new Size(23, 22);
			this.addSelToListToolStripButton.Text = "toolStripButton1";
			this.addSelToListToolStripButton.ToolTipText = "Add selected channels to the selected cluster";
			this.addSelToListToolStripButton.Click += new EventHandler(this.addSelToListToolStripButton_Click);
			this.remSelFromListToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.remSelFromListToolStripButton.Image = global::CybeNix.Properties.Resources.fwx;
			this.remSelFromListToolStripButton.ImageTransparentColor = Color.Magenta;
			this.remSelFromListToolStripButton.Name = "remSelFromListToolStripButton";
			this.remSelFromListToolStripButton.Size = new Size(23, 22);
			this.remSelFromListToolStripButton.Text = "toolStripButton2";
			this.remSelFromListToolStripButton.ToolTipText = "Remove selected channels from the selected cluster";
			this.remSelFromListToolStripButton.Click += new EventHandler(this.remSelFromListToolStripButton_Click);
			this.chsMaskToolStripButton.Alignment = ToolStripItemAlignment.Right;
			this.chsMaskToolStripButton.CheckOnClick = true;
			this.chsMaskToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.chsMaskToolStripButton.Image = global::CybeNix.Properties.Resources.fwk;
			this.chsMaskToolStripButton.ImageTransparentColor = Color.Magenta;
			this.chsMaskToolStripButton.Name = "chsMaskToolStripButton";
			this.chsMaskToolStripButton.Size = new Size(23, 22);
			this.chsMaskToolStripButton.Text = "Chs Mask";
			this.chsMaskToolStripButton.ToolTipText = "Limit selection to the checked cluster(s)";
			this.chsMaskToolStripButton.Click += new EventHandler(this.chsMaskToolStripButton_Click);
			this.listsUnionToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.listsUnionToolStripButton.Image = global::CybeNix.Properties.Resources.fwz;
			this.listsUnionToolStripButton.ImageTransparentColor = Color.Magenta;
			this.listsUnionToolStripButton.Name = "listsUnionToolStripButton";
			this.listsUnionToolStripButton.Size = new Size(23, 22);
			this.listsUnionToolStripButton.Text = "toolStripButton1";
			this.listsUnionToolStripButton.ToolTipText = "Combine channels from selected clusters into one cluster";
			this.listsUnionToolStripButton.Click += new EventHandler(this.listsUnionToolStripItem_Click);
			this.listsIntersectionToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.listsIntersectionToolStripButton.Image = global::CybeNix.Properties.Resources.fwu;
			this.listsIntersectionToolStripButton.ImageTransparentColor = Color.Magenta;
			this.listsIntersectionToolStripButton.Name = "listsIntersectionToolStripButton";
			this.listsIntersectionToolStripButton.Size = new Size(23, 22);
			this.listsIntersectionToolStripButton.Text = "toolStripButton1";
			this.listsIntersectionToolStripButton.ToolTipText = "Intersect channels belonging to selected clusters";
			this.listsIntersectionToolStripButton.Click += new EventHandler(this.listsIntersectionToolStripItem_Click);
			this.listsSubtractionToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.listsSubtractionToolStripButton.Image = global::CybeNix.Properties.Resources.fwy;
			this.listsSubtractionToolStripButton.ImageTransparentColor = Color.Magenta;
			this.listsSubtractionToolStripButton.Name = "listsSubtractionToolStripButton";
			this.listsSubtractionToolStripButton.Size = new Size(23, 22);
			this.listsSubtractionToolStripButton.Text = "toolStripButton1";
			this.listsSubtractionToolStripButton.ToolTipText = "Subtract channels from the top selected cluster";
			this.listsSubtractionToolStripButton.Click += new EventHandler(this.listsSubtractionToolStripItem_Click);
			this.listsExclusionToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.listsExclusionToolStripButton.Image = global::CybeNix.Properties.Resources.fwt;
			this.listsExclusionToolStripButton.ImageTransparentColor = Color.Magenta;
			this.listsExclusionToolStripButton.Name = "listsExclusionToolStripButton";
			this.listsExclusionToolStripButton.Size = new Size(23, 22);
			this.listsExclusionToolStripButton.Text = "toolStripButton1";
			this.listsExclusionToolStripButton.ToolTipText = "Exclude overlapping channels belonging to selected clusters";
			this.listsExclusionToolStripButton.Click += new EventHandler(this.listsExclusionToolStripItem_Click);
			this.contextMenuStrip.Items.AddRange(new ToolStripItem[]
			{
				this.newListToolStripMenuItem,
				this.duplicateListToolStripMenuItem,
				this.clearListToolStripMenuItem,
				this.deleteListToolStripMenuItem,
				this.toolStripSeparator1,
				this.saveListToolStripMenuItem,
				this.saveAllListsToolStripMenuItem,
				this.importListsToolStripMenuItem
			});
			this.contextMenuStrip.Name = "xAxisUnitMeasureContextMenuStrip";
			this.contextMenuStrip.ShowImageMargin = false;
			this.contextMenuStrip.Size = new Size(209, 164);
			this.newListToolStripMenuItem.Name = "newListToolStripMenuItem";
			this.newListToolStripMenuItem.Size = new Size(208, 22);
			this.newListToolStripMenuItem.Text = "New Cluster...";
			this.newListToolStripMenuItem.Click += new EventHandler(this.newListToolStripMenuItem_Click);
			this.duplicateListToolStripMenuItem.Name = "duplicateListToolStripMenuItem";
			this.duplicateListToolStripMenuItem.Size = new Size(208, 22);
			this.duplicateListToolStripMenuItem.Text = "Duplicate Selected Cluster(s)...";
			this.duplicateListToolStripMenuItem.Click += new EventHandler(this.duplicateListToolStripMenuItem_Click);
			this.clearListToolStripMenuItem.Name = "clearListToolStripMenuItem";
			this.clearListToolStripMenuItem.Size = new Size(208, 22);
			this.clearListToolStripMenuItem.Text = "Clear Selected Cluster(s)";
			this.clearListToolStripMenuItem.Click += new EventHandler(this.clearListToolStripMenuItem_Click);
			this.deleteListToolStripMenuItem.Name = "deleteListToolStripMenuItem";
			this.deleteListToolStripMenuItem.Size = new Size(208, 22);
			this.deleteListToolStripMenuItem.Text = "Delete Selected Cluster(s)";
			this.deleteListToolStripMenuItem.Click += new EventHandler(this.deleteListToolStripMenuItem_Click);
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(205, 6);
			this.saveListToolStripMenuItem.Name = "saveListToolStripMenuItem";
			this.saveListToolStripMenuItem.Size = new Size(208, 22);
			this.saveListToolStripMenuItem.Text = "Save Selected Cluster(s)...";
			this.saveListToolStripMenuItem.Click += new EventHandler(this.saveListToolStripMenuItem_Click);
			this.saveAllListsToolStripMenuItem.Name = "saveAllListsToolStripMenuItem";
			this.saveAllListsToolStripMenuItem.Size = new Size(208, 22);
			this.saveAllListsToolStripMenuItem.Text = "Save All Clusters...";
			this.saveAllListsToolStripMenuItem.Click += new EventHandler(this.saveAllListsToolStripMenuItem_Click);
			this.importListsToolStripMenuItem.Name = "importListsToolStripMenuItem";
			this.importListsToolStripMenuItem.Size = new Size(208, 22);
			this.importListsToolStripMenuItem.Text = "Import Cluster(s)...";
			this.importListsToolStripMenuItem.Click += new EventHandler(this.importListsToolStripMenuItem_Click);
			this.dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn1.HeaderText = "Column3";
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn2.HeaderText = "keyColumn";
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			this.dataGridViewTextBoxColumn2.Visible = false;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.clustersPanel);
			this.Name = "ClustersControl";
			this.Size = new Size(335, 230);
			this.clustersPanel.ResumeLayout(false);
			this.clustersPanel.PerformLayout();
			((ISupportInitialize)this.clusterDataGridView).EndInit();
			this.lowerToolStrip.ResumeLayout(false);
			this.lowerToolStrip.PerformLayout();
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
