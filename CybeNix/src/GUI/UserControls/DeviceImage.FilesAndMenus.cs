/*
 * Turns mouse input on the device grid into changes to channels and clusters, opens a context menu
 * for each user mode, moves clusters to and from BWCL files, and parses 0/1 channel tables from
 * text streams. A left press stores selectionStart and selectionEnd in device coordinates through
 * ToDevicePoint. Each move updates selectionEnd, the cursor and isOverlappingCluster. The release
 * then reads these fields, with userMode, channelSelectionMode, clusterDefinitionMode, Shift and
 * altPressed, to pick one action. Cluster submenus are rebuilt each time a menu opens, and the
 * text of each item leads back to its cluster through GetClusterIndex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;

namespace CybeNix.GUI.UserControls
{
	public partial class DeviceImage
			: UserControl
	{
	    /// <summary>
	    /// Reads and drops two lines first. Each of the numberOfRows lines that follow loses its
	    /// first two words, and the next numberOfColumns words become flags. For example, with
	    /// numberOfColumns = 3, the words "a b 1 0 1" give [true, false, true]. A 0 gives false and
	    /// a 1 gives true. Any other number throws FormatException. A word that is not a number
	    /// fails inside Convert.ToInt16.
	    /// </summary>
	    public static bool[][] ReadRecordingChannelTable(StreamReader streamReader, int numberOfRows, int numberOfColumns)
		{
			bool[][] result = new bool[numberOfRows][];

			var line = CodeTextFileUtil.ReadNextLine(streamReader);
			line = CodeTextFileUtil.ReadNextLine(streamReader);

			for (var i = 0; i < numberOfRows; i++)
			{
				result[i] = new bool[numberOfColumns];
				line = CodeTextFileUtil.ReadNextLine(streamReader);

				var word = CodeTextFileUtil.GetFirstWord(line);
				line = CodeTextFileUtil.RemoveFirstWord(line);

				word = CodeTextFileUtil.GetFirstWord(line);
				line = CodeTextFileUtil.RemoveFirstWord(line);

				for (var j = 0; j < numberOfColumns; j++)
				{
					word = CodeTextFileUtil.GetFirstWord(line);
					switch (Convert.ToInt16(word))
					{
						case 0:
							result[i][j] = false;
							break;
						case 1:
							result[i][j] = true;
							break;
						default:
							throw new FormatException("Invalid value in stimulation channel table");
					}
					line = CodeTextFileUtil.RemoveFirstWord(line);
				}
			}

			return result;
		}

		/// <summary>
		/// Parses the same layout as ReadRecordingChannelTable: two dropped lines, then one line
		/// per row with two leading words skipped and numberOfColumns 0/1 values. Any value other
		/// than 0 or 1 throws FormatException.
		/// </summary>
		private bool[][] ReadStimulationChannelTable(StreamReader streamReader, int numberOfRows, int numberOfColumns)
		{
			var result = new bool[numberOfRows][];

			var line = CodeTextFileUtil.ReadNextLine(streamReader);
			line = CodeTextFileUtil.ReadNextLine(streamReader);

			for (var i = 0; i < numberOfRows; i++)
			{
				result[i] = new bool[numberOfColumns];
				line = CodeTextFileUtil.ReadNextLine(streamReader);

				var word = CodeTextFileUtil.GetFirstWord(line);
				line = CodeTextFileUtil.RemoveFirstWord(line);

				word = CodeTextFileUtil.GetFirstWord(line);
				line = CodeTextFileUtil.RemoveFirstWord(line);

				for (var j = 0; j < numberOfColumns; j++)
				{
					word = CodeTextFileUtil.GetFirstWord(line);
					switch (Convert.ToInt16(word))
					{
						case 0:
							result[i][j] = false;
							break;
						case 1:
							result[i][j] = true;
							break;
						default:
							throw new FormatException("Invalid value in stimulation channel table");
					}
					line = CodeTextFileUtil.RemoveFirstWord(line);
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the file and checks it before touching the existing clusters. A read error, a
		/// failed check or a cancel by a subscriber leaves the current clusters as they are.
		/// </summary>
		private void ImportClustersFromFile(object sender, EventArgs e)
		{
			using (var openFileDialog = new OpenFileDialog())
			{
				openFileDialog.Filter = "BWCL files (*.bwcl)|*.bwcl";
				openFileDialog.Title = "Open channels lists file";
				openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Recent);
				if (openFileDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				// BwclFile.ReadData fills this through the ref parameter, using the current grid
				// size.
				var cluster = (ICluster[])null;
				try
				{
					BwclFile.ReadData(openFileDialog.FileName, this.rowCount, this.columnCount, ref cluster);
				}
				catch (Exception exception)
				{
					MessageBox.Show(exception.Message, "Import error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
				// Shape rules apply only while clusters are being defined in a mode other than
				// Free. Overlap is checked first. Squareness is checked only in
				// AvoidOverlappingAndUnsquaredArea.
				if (this.userMode == DeviceImage.UserModes.ClustersDefinition && this.clusterDefinitionMode != DeviceImage.ClusterDefinitionModes.Free)
				{
					if (cluster.IsAnyOverlapping())
					{
						MessageBox.Show(this.ParentForm, "The loaded clusters are not valid since they overlap each other.");
						return;
					}
					else if (this.clusterDefinitionMode == DeviceImage.ClusterDefinitionModes.AvoidOverlappingAndUnsquaredArea && !cluster.AreAllSolidRect())
					{
						MessageBox.Show(this.ParentForm, "The loaded clusters are not valid since not all of them are square-shaped.");
						return;
					}
				}
				// Subscribers see the loaded clusters and can cancel the import or put a different
				// array in Clusters. The array they leave behind is the one applied.
				if (this.loadingNewClustersHandler != null)
				{
					var loadingNewCluster = new DeviceImage.LoadingNewClustersEventArgs(cluster);
					this.loadingNewClustersHandler(this, loadingNewCluster);
					if (loadingNewCluster.Cancel)
					{
						return;
					}
					cluster = loadingNewCluster.Clusters;
				}
				// Clearing first makes the imported set replace the old clusters instead of adding
				// to them.
				this.ClearClusters();
				this.AddClusters(cluster);
			}
		}

		/// <summary>
		/// Writes every current cluster together with the grid size. Any exception is reported as a
		/// save failure for the chosen path, and the exception's own message is not shown.
		/// </summary>
		private void ExportClustersToFile(object sender, EventArgs e)
		{
			using (var saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Filter = "BWCL files (*.bwcl)|*.bwcl";
				saveFileDialog.Title = "Save channels list(s)";
				saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Recent);
				if (saveFileDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				try
				{
					BwclFile.WriteData(saveFileDialog.FileName, this.rowCount, this.columnCount, this.clusters.ToArray());
				}
				catch (Exception)
				{
					MessageBox.Show("Unable to save data to the " + saveFileDialog.FileName + " path.\nCheck whether the file is already in use.", "Error", MessageBoxButtons.OK);
				}
			}
		}

		private void OnLoadItemClick(object sender, EventArgs e)
		{
		}

		private void OnSaveItemClick(object sender, EventArgs e)
		{
		}

		private void OnLoadStimulationChannelsClick(object sender, EventArgs e)
		{
		}

		private void OnSaveStimulationChannelsClick(object sender, EventArgs e)
		{
		}

		private void OnCreateAllChannelsClick(object sender, EventArgs e)
		{
			this.CreateAllChannels();
		}

		private void OnDestroyAllChannelsClick(object sender, EventArgs e)
		{
			this.DestroyAllChannels();
		}

		private void OnRecordAllChannelsClick(object sender, EventArgs e)
		{
			this.RecordAllChannels();
		}

		private void OnUnrecordAllChannelsClick(object sender, EventArgs e)
		{
			this.UnrecordAllChannels();
		}

		private void OnSelectAllChannelsClick(object sender, EventArgs e)
		{
			this.SelectAllChannels();
		}

		private void OnDeselectAllChannelsClick(object sender, EventArgs e)
		{
			this.DeselectAllChannels();
		}

		/// <summary>
		/// ChCoord rows and columns are 1-based, so 1 is subtracted before asking
		/// IsChannelSelected. nums collects positions in chCoords, not channel numbers.
		/// </summary>
		private void OnInvertChannelSelectionClick(object sender, EventArgs e)
		{
			var chCoords = this.CreateAllChannelCoords();
			var nums = new List<ushort>();
			var num = (ushort)0;

			while (num < chCoords.Length)
			{
				if (!this.IsChannelSelected(chCoords[(int)num].Row - 1, chCoords[(int)num].Col - 1))
				{
					nums.Add(num);
				}
				num++;
			}

			// The channels to select are worked out before DeselectAllChannels runs, so they
			// reflect the selection as it was before the click.
			var chs = ManageChCoords.GetChannels(chCoords, nums.ToArray());
			this.DeselectAllChannels();
			this.SelectChannels(chs);
		}

		private void OnStimulateAllChannelsClick(object sender, EventArgs e)
		{
			this.StimulateAllChannels();
		}

		private void OnUnstimulateAllChannelsClick(object sender, EventArgs e)
		{
			this.UnstimulateAllChannels();
		}

		/// <summary>
		/// Only a right-button release shows a menu, and the menu depends on userMode.
		/// RecordedChannelsSelection and ChannelValuesDisplay share selectionMenu. Any other mode
		/// shows nothing.
		/// </summary>
		private void OnMouseUpShowContextMenu(object sender, MouseEventArgs e)
		{
			switch (e.Button)
			{
				case MouseButtons.Right:
					{
						switch (this.userMode)
						{
							case DeviceImage.UserModes.DeviceLayoutDefinition:
								{
									this.deviceLayoutMenu.Show(this, e.X, e.Y);
									break;
								}
							case DeviceImage.UserModes.RecordingChannelsDefinition:
								{
									this.activeChannelMenu.Show(this, e.X, e.Y);
									break;
								}
							case DeviceImage.UserModes.StimulationChannelsDefinition:
								{
									this.stimulationMenu.Show(this, e.X, e.Y);
									break;
								}
							case DeviceImage.UserModes.RecordedChannelsSelection:
								{
									this.selectionMenu.Show(this, e.X, e.Y);
									break;
								}
							case DeviceImage.UserModes.ChannelValuesDisplay:
								{
									this.selectionMenu.Show(this, e.X, e.Y);
									break;
								}
							case DeviceImage.UserModes.ClustersDefinition:
								{
									this.clustersMenu.Show(this, e.X, e.Y);
									break;
								}
						}

						break;
					}
			}
		}

		/// <summary>
		/// Turns a left-button release into an action. If the press and release map to the same
		/// channel, it is a click on that channel. Otherwise it is a rectangle drag, which is
		/// ignored in Single selection mode.
		/// </summary>
		private void OnMouseUpApplySelection(object sender, MouseEventArgs e)
		{
			switch (e.Button)
			{
				case MouseButtons.Left:
					{
						// A start of (-1, -1) is set by OnMouseDownStartSelection when the press
						// was not a left click, so no action is applied.
						if (this.selectionStart.X == -1 || this.selectionStart.Y == -1)
						{
							break;
						}
						this.Cursor = Cursors.Hand;
						var chCoord = this.GetChannelCoord(this.selectionStart);
						var chCoord1 = this.GetChannelCoord(this.selectionEnd);
						var rectangle = this.GetClampedRectangle(this.selectionStart, this.selectionEnd);
						if (chCoord.Equals(chCoord1))
						{
							// ChCoord is 1-based. The bounds check drops clicks that land outside
							// the rowCount × columnCount grid after the shift to 0-based indices.
							var row = chCoord.Row - 1;
							var col = chCoord.Col - 1;
							if (row >= 0 && row < this.rowCount && col >= 0 && col < this.columnCount)
							{
								// Keys.Shift alone, with no other modifier, makes the click toggle
								// the channel's state. In DeviceLayoutDefinition it removes the
								// channel instead.
								if (Control.ModifierKeys == Keys.Shift)
								{
									switch (this.userMode)
									{
										case DeviceImage.UserModes.DeviceLayoutDefinition:
											{
												this.DestroySingleChannel(row, col);
												break;
											}
										case DeviceImage.UserModes.RecordingChannelsDefinition:
											{
												if (!this.IsChannelRecorded(row, col))
												{
													this.RecordSingleChannel(row, col);
												}
												else
												{
													this.UnrecordSingleChannel(row, col);
												}
												break;
											}
										case DeviceImage.UserModes.StimulationChannelsDefinition:
											{
												if (!this.IsChannelStimulated(row, col))
												{
													this.StimulateSingleChannel(row, col);
												}
												else
												{
													this.UnstimulateSingleChannel(row, col);
												}
												break;
											}
										case DeviceImage.UserModes.RecordedChannelsSelection:
										case DeviceImage.UserModes.ChannelValuesDisplay:
											{
												if (!this.IsChannelSelected(row, col))
												{
													this.SelectSingleChannel(row, col);
												}
												else
												{
													this.DeselectSingleChannel(row, col);
												}
												break;
											}
										case DeviceImage.UserModes.ClustersDefinition:
											{
												// Shift-click assigns the channel to the last
												// cluster, the one being edited. In
												// AvoidOverlappingAndUnsquaredArea it does nothing.
												if (this.clusterDefinitionMode != DeviceImage.ClusterDefinitionModes.AvoidOverlappingAndUnsquaredArea)
												{
													this.AssignChannelAt(this.clusters.Count - 1, row, col);
												}
												break;
											}
									}
								}
								else
								{
									// A plain click replaces the whole state with the clicked
									// channel. For example, in RecordingChannelsDefinition it
									// leaves exactly one channel recorded.
									switch (this.userMode)
									{
										case DeviceImage.UserModes.DeviceLayoutDefinition:
											{
												if (Control.ModifierKeys != Keys.Shift)
												{
													this.DestroyAllChannels();
												}
												this.CreateSingleChannel(row, col);
												break;
											}
										case DeviceImage.UserModes.RecordingChannelsDefinition:
											{
												if (Control.ModifierKeys != Keys.Shift)
												{
													this.UnrecordAllChannels();
												}
												this.RecordSingleChannel(row, col);
												break;
											}
										case DeviceImage.UserModes.StimulationChannelsDefinition:
											{
												if (Control.ModifierKeys != Keys.Shift)
												{
													this.UnstimulateAllChannels();
												}
												this.StimulateSingleChannel(row, col);
												break;
											}
										case DeviceImage.UserModes.RecordedChannelsSelection:
										case DeviceImage.UserModes.ChannelValuesDisplay:
											{
												if (Control.ModifierKeys != Keys.Shift)
												{
													this.DeselectAllChannels();
												}
												this.SelectSingleChannel(row, col);
												break;
											}
										case DeviceImage.UserModes.ClustersDefinition:
											{
												// In Free mode the edited cluster becomes just the
												// clicked channel. In AvoidOverlapping it is
												// emptied, and the channel is added only if no
												// cluster already holds it. In
												// AvoidOverlappingAndUnsquaredArea a single click
												// changes nothing.
												if (this.clusterDefinitionMode == DeviceImage.ClusterDefinitionModes.Free)
												{
													if (Control.ModifierKeys != Keys.Shift)
													{
														this.RemoveAllChannelsFromCluster(this.clusters.Count - 1);
													}
													this.AddChannelToClusterAt(this.clusters.Count - 1, row, col);
												}
												else if (this.clusterDefinitionMode == DeviceImage.ClusterDefinitionModes.AvoidOverlapping)
												{
													if (Control.ModifierKeys != Keys.Shift)
													{
														this.RemoveAllChannelsFromCluster(this.clusters.Count - 1);
													}
													if (!this.HasCluster(row, col))
													{
														this.AddChannelToClusterAt(this.clusters.Count - 1, row, col);
													}
												}
												break;
											}
									}
								}
							}
						}
						else if (this.channelSelectionMode != DeviceImage.ChannelSelectionMode.Single)
						{
							// The clamped rectangle's corners are mapped back to channel
							// coordinates, so dragging in either direction gives the same range.
							var chCoord2 = this.GetChannelCoord(rectangle.Location);
							var chCoord3 = this.GetChannelCoord(rectangle.Right, rectangle.Bottom);
							var chCoords = new List<ChCoord>();
							// Full and SingleSquaredArea take every channel in the inclusive
							// range. For example, corners (2,3) and (3,4) give (2,3), (2,4), (3,3)
							// and (3,4).
							if (this.channelSelectionMode == DeviceImage.ChannelSelectionMode.Full || this.channelSelectionMode == DeviceImage.ChannelSelectionMode.SingleSquaredArea)
							{
								for (var i = chCoord2.Row; i <= chCoord3.Row; i++)
								{
									for (var j = chCoord2.Col; j <= chCoord3.Col; j++)
									{
										chCoords.Add(new ChCoord(i, j));
									}
								}
							}
							else
							{
								// Sparse modes step num rows and columns from the top-left
								// channel. With Sparse2 over rows 1 to 5 this gives rows 1, 3 and
								// 5.
								var num = 0;
								switch (this.channelSelectionMode)
								{
									case DeviceImage.ChannelSelectionMode.Sparse2:
										{
											num = 2;
											break;
										}
									case DeviceImage.ChannelSelectionMode.Sparse4:
										{
											num = 4;
											break;
										}
									case DeviceImage.ChannelSelectionMode.Sparse8:
										{
											num = 8;
											break;
										}
									case DeviceImage.ChannelSelectionMode.SparseCustom:
										{
											num = this.customRank;
											break;
										}
								}
								for (var k = chCoord2.Row; k <= chCoord3.Row; k = k + num)
								{
									for (var l = chCoord2.Col; l <= chCoord3.Col; l = l + num)
									{
										chCoords.Add(new ChCoord(k, l));
									}
								}
							}
							var chCoords1 = chCoords.ToArray();
							// Holding Alt turns the drag into a removal. SingleSquaredArea ignores
							// Alt and always adds.
							if (!this.altPressed || this.channelSelectionMode == DeviceImage.ChannelSelectionMode.SingleSquaredArea)
							{
								switch (this.userMode)
								{
									case DeviceImage.UserModes.DeviceLayoutDefinition:
										{
											this.CreateChannels(chCoords1);
											break;
										}
									case DeviceImage.UserModes.RecordingChannelsDefinition:
										{
											this.RecordChannels(chCoords1);
											break;
										}
									case DeviceImage.UserModes.StimulationChannelsDefinition:
										{
											this.StimulateChannels(chCoords1);
											break;
										}
									case DeviceImage.UserModes.RecordedChannelsSelection:
									case DeviceImage.UserModes.ChannelValuesDisplay:
										{
											// The selection is replaced unless Shift is held.
											// SingleSquaredArea always replaces.
											if (Control.ModifierKeys != Keys.Shift || this.channelSelectionMode == DeviceImage.ChannelSelectionMode.SingleSquaredArea)
											{
												this.DeselectAllChannels();
											}
											this.SelectChannels(chCoords1);
											break;
										}
									case DeviceImage.UserModes.ClustersDefinition:
										{
											// Without Shift, or in SingleSquaredArea, a drag
											// flagged as overlapping by OnMouseMoveUpdateSelection
											// changes nothing. Otherwise the edited cluster is
											// emptied before the new channels are added.
											if (Control.ModifierKeys != Keys.Shift || this.channelSelectionMode == DeviceImage.ChannelSelectionMode.SingleSquaredArea)
											{
												if (this.isOverlappingCluster)
												{
													break;
												}
												this.RemoveAllChannelsFromCluster(this.clusters.Count - 1);
											}
											if (this.clusterDefinitionMode == DeviceImage.ClusterDefinitionModes.AvoidOverlapping)
											{
												// Drops channels that already belong to another
												// cluster. Except compares ChCoord values through
												// their equality.
												chCoords1 = chCoords1.Except(this.GetChannelsExcludingIds(new int[] { this.clusters.Count - 1 })).ToArray();
											}
											// With Shift held, an overlapping drag in this mode is
											// still refused before anything is added.
											if (this.clusterDefinitionMode == DeviceImage.ClusterDefinitionModes.AvoidOverlappingAndUnsquaredArea && this.isOverlappingCluster)
											{
												break;
											}
											this.AddChannelsToCluster(this.clusters.Count - 1, chCoords1);
											break;
										}
								}
							}
							else
							{
								switch (this.userMode)
								{
									case DeviceImage.UserModes.DeviceLayoutDefinition:
										{
											this.DestroyChannels(chCoords1);
											break;
										}
									case DeviceImage.UserModes.RecordingChannelsDefinition:
										{
											this.UnrecordChannels(chCoords1);
											break;
										}
									case DeviceImage.UserModes.StimulationChannelsDefinition:
										{
											this.UnstimulateChannels(chCoords1);
											break;
										}
									case DeviceImage.UserModes.RecordedChannelsSelection:
									case DeviceImage.UserModes.ChannelValuesDisplay:
										{
											this.DeselectChannels(chCoords1);
											break;
										}
									case DeviceImage.UserModes.ClustersDefinition:
										{
											// Alt-drag in cluster mode removes the rectangle's
											// channels from the last cluster only.
											this.RemoveChannelsFromCluster(this.clusters.Count - 1, chCoords1);
											break;
										}
								}
							}
						}
						// The rubber-band overlay is hidden on release. A repaint is needed only
						// if the pointer moved between press and release.
						this.drawOverlay = false;
						if (this.selectionStart != this.selectionEnd)
						{
							this.InvalidateImage();
						}

						break;
					}
			}
		}

		/// <summary>
		/// The start and end are stored in device coordinates, so later comparisons with channel
		/// positions do not depend on zoom or scroll. The overlay is enabled only for modes that
		/// select rectangles.
		/// </summary>
		private void OnMouseDownStartSelection(object sender, MouseEventArgs e)
		{
			switch (e.Button)
			{
				case MouseButtons.Left:
					{
						if (this.channelSelectionMode != DeviceImage.ChannelSelectionMode.Single)
						{
							this.drawOverlay = true;
						}
						this.selectionStart = this.ToDevicePoint(e.Location);
						this.selectionEnd = this.ToDevicePoint(e.Location);
						break;
					}
				default:
					{
						// Sentinel that tells OnMouseUpApplySelection to ignore the release.
						this.selectionStart = new Point(-1, -1);
						this.selectionEnd = this.selectionStart;
						break;
					}
			}
		}

		/// <summary>
		/// Runs on every move, with or without a button held, so selectionEnd always tracks the
		/// pointer.
		/// </summary>
		private void OnMouseMoveUpdateSelection(object sender, MouseEventArgs e)
		{
			var point = this.ToDevicePoint(e.Location);
			this.selectionEnd = point;
			// The overlap flag is reset on each move. It is set again only while dragging in
			// AvoidOverlappingAndUnsquaredArea, so the release acts on the state seen at the last
			// move.
			this.isOverlappingCluster = false;
			if (this.drawOverlay && this.userMode == DeviceImage.UserModes.ClustersDefinition && this.clusterDefinitionMode == DeviceImage.ClusterDefinitionModes.AvoidOverlappingAndUnsquaredArea)
			{
				var rectangle = this.GetClampedRectangle(this.selectionStart, this.selectionEnd);
				// The rectangle is tested against every cluster except the last, because the last
				// is the one being redrawn. The No cursor shows the refusal that the release will
				// apply.
				if (this.IntersectsAnyRectangle(rectangle, this.GetClusterRectanglesExcluding(new int[] { this.clusters.Count - 1 })))
				{
					this.Cursor = Cursors.No;
					this.isOverlappingCluster = true;
				}
				else
				{
					this.Cursor = (this.IsPointOnChannel(this.selectionEnd) ? Cursors.Hand : Cursors.Default);
				}
			}
			else
			{
				this.Cursor = (this.IsPointOnChannel(this.selectionEnd) ? Cursors.Hand : Cursors.Default);
			}
			// The tooltip is refreshed only when the client position actually changes, which
			// avoids repeated updates for duplicate move events.
			if (this.lastMouseLocation.X != e.X || this.lastMouseLocation.Y != e.Y)
			{
				this.UpdateToolTip();
				this.lastMouseLocation = e.Location;
			}
			if (this.channelSelectionMode != DeviceImage.ChannelSelectionMode.Single && this.drawOverlay)
			{
				// Negative coordinates are clamped to 0 only while dragging, keeping the overlay
				// rectangle anchored inside the device area.
				if (this.selectionEnd.X < 0)
				{
					this.selectionEnd.X = 0;
				}
				if (this.selectionEnd.Y < 0)
				{
					this.selectionEnd.Y = 0;
				}
				if (this.selectionStart != this.selectionEnd)
				{
					this.InvalidateImage();
				}
			}
		}

		/// <summary>
		/// Returns true at the first rectangle that intersects, and false for an empty array.
		/// </summary>
		private bool IntersectsAnyRectangle(Rectangle rectangle, Rectangle[] rectangles)
		{
			for (var i = 0; i < (int)rectangles.Length; i++)
			{
				if (!rectangle.IntersectsWith(rectangles[i]))
				{
					continue;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The array length is the cluster count minus the number of excluded indices. With the
		/// single excluded index clusters.Count - 1 used by the callers here, it holds, in order,
		/// the rectangles of every cluster but the last.
		/// </summary>
		private Rectangle[] GetClusterRectanglesExcluding(params int[] excludedIndexes)
		{
			var rectangles = new Rectangle[this.clusters.Count - (int)excludedIndexes.Length];
			for (var i = 0; i < (int)rectangles.Length; i++)
			{
				if (excludedIndexes.Contains(i))
				{
					continue;
				}
				rectangles[i] = this.GetClusterRectangle(i);
			}
			return rectangles;
		}

		/// <summary>
		/// An empty cluster gives Rectangle.Empty. Otherwise the bounds span from the top-left of
		/// the first channel to the bottom-right of the last. The result matches the cluster's
		/// extent only when Chs is ordered from top-left to bottom-right.
		/// </summary>
		private Rectangle GetClusterRectangle(int clusterIndex)
		{
			if (this.clusters[clusterIndex].Chs.Length == 0)
			{
				return Rectangle.Empty;
			}
			var channelPositionTopLeft = this.GetChannelPositionTopLeft(this.clusters[clusterIndex].Chs[0]);
			var channelPositionBottomRight = this.GetChannelPositionBottomRight(this.clusters[clusterIndex].Chs[this.clusters[clusterIndex].Chs.Length - 1]);
			return this.GetClampedRectangle(channelPositionTopLeft, channelPositionBottomRight);
		}

		private void OnToolTipHide(object sender, EventArgs e)
		{
			this.toolTip.Hide(this);
		}

		/// <summary>
		/// Alt state comes from the key event itself. Both key down and key up assign it, so
		/// releasing Alt clears it. The status color and a repaint show whether drags add or
		/// remove.
		/// </summary>
		private void OnKeyDownUpdateAlt(object sender, KeyEventArgs e)
		{
			this.altPressed = e.Alt;
			this.UpdateStatusColor();
			this.Invalidate();
		}

		private void OnKeyUpUpdateAlt(object sender, KeyEventArgs e)
		{
			this.altPressed = e.Alt;
			this.UpdateStatusColor();
			this.Invalidate();
		}

		private void OnResizeToFit(object sender, EventArgs e)
		{
			this.ResizeToFit();
		}

		private void OnMatrixLabelingClick(object sender, EventArgs e)
		{
			this.SetLabelingConvention(ChLabelingConventions.Matrix);
		}

		private void OnMultiChannelSystemsLabelingClick(object sender, EventArgs e)
		{
			this.SetLabelingConvention(ChLabelingConventions.MultiChannelSystems);
		}

		private void OnNoLabelingClick(object sender, EventArgs e)
		{
			this.SetLabelingConvention(ChLabelingConventions.None);
		}

		/// <summary>
		/// Each cluster submenu item is labelled with a cluster name, and GetClusterIndex turns
		/// that label back into the cluster whose channels are used. The five handlers below follow
		/// the same pattern with a different action.
		/// </summary>
		private void OnSelectClusterChannelsClick(object sender, EventArgs e)
		{
			var toolStripMenuItem = (ToolStripMenuItem)sender;
			var text = toolStripMenuItem.Text;
			var chs = this.clusters[this.GetClusterIndex(text)].Chs;
			this.SelectChannels(chs);
		}

		private void OnDeselectClusterChannelsClick(object sender, EventArgs e)
		{
			var toolStripMenuItem = (ToolStripMenuItem)sender;
			var text = toolStripMenuItem.Text;
			var chs = this.clusters[this.GetClusterIndex(text)].Chs;
			this.DeselectChannels(chs);
		}

		private void OnRecordClusterChannelsClick(object sender, EventArgs e)
		{
			var toolStripMenuItem = (ToolStripMenuItem)sender;
			var text = toolStripMenuItem.Text;
			var chs = this.clusters[this.GetClusterIndex(text)].Chs;
			this.RecordChannels(chs);
		}

		private void OnUnrecordClusterChannelsClick(object sender, EventArgs e)
		{
			var toolStripMenuItem = (ToolStripMenuItem)sender;
			var text = toolStripMenuItem.Text;
			var chs = this.clusters[this.GetClusterIndex(text)].Chs;
			this.UnrecordChannels(chs);
		}

		private void OnStimulateClusterChannelsClick(object sender, EventArgs e)
		{
			var toolStripMenuItem = (ToolStripMenuItem)sender;
			var text = toolStripMenuItem.Text;
			var chs = this.clusters[this.GetClusterIndex(text)].Chs;
			this.StimulateChannels(chs);
		}

		private void OnUnstimulateClusterChannelsClick(object sender, EventArgs e)
		{
			var toolStripMenuItem = (ToolStripMenuItem)sender;
			var text = toolStripMenuItem.Text;
			var chs = this.clusters[this.GetClusterIndex(text)].Chs;
			this.UnstimulateChannels(chs);
		}

		/// <summary>
		/// Builds one fresh item per cluster name, each wired to clickHandler, and replaces the old
		/// dropdown items. With no clusters the parent item is only disabled and the method returns
		/// early.
		/// </summary>
		private void PopulateClusterMenu(ToolStripMenuItem menuItem, EventHandler clickHandler)
		{
			var strs = this.GetClusterNames();
			if ((int)strs.Length <= 0)
			{
				menuItem.Enabled = false;
				return;
			}
			var toolStripMenuItems = new ToolStripMenuItem[(int)strs.Length];
			for (var i = 0; i < (int)strs.Length; i++)
			{
				toolStripMenuItems[i] = new ToolStripMenuItem(strs[i]);
				toolStripMenuItems[i].Click += clickHandler;
				menuItem.Enabled = true;
			}
			menuItem.DropDownItems.Clear();
			menuItem.DropDownItems.AddRange(toolStripMenuItems);
		}

		private void OnClustersMenuOpening(object sender, CancelEventArgs e)
		{
		}

		/// <summary>
		/// Rebuilt on every opening so the submenus list the clusters as they are at that moment.
		/// </summary>
		private void OnSelectionMenuOpening(object sender, CancelEventArgs e)
		{
			this.PopulateClusterMenu(this.selectClusterItem, new EventHandler(this.OnSelectClusterChannelsClick));
			this.PopulateClusterMenu(this.deselectClusterItem, new EventHandler(this.OnDeselectClusterChannelsClick));
		}

		private void OnRecordMenuOpening(object sender, CancelEventArgs e)
		{
			this.PopulateClusterMenu(this.recordClusterItem, new EventHandler(this.OnRecordClusterChannelsClick));
			this.PopulateClusterMenu(this.unrecordClusterItem, new EventHandler(this.OnUnrecordClusterChannelsClick));
		}

		private void OnStimulateMenuOpening(object sender, CancelEventArgs e)
		{
			this.PopulateClusterMenu(this.stimulateClusterItem, new EventHandler(this.OnStimulateClusterChannelsClick));
			this.PopulateClusterMenu(this.unstimulateClusterItem, new EventHandler(this.OnUnstimulateClusterChannelsClick));
		}

		private void OnDeviceLayoutMenuOpening(object sender, CancelEventArgs e)
		{
		}

		/// <summary>
		/// Maps a client point to device coordinates by applying the inverse of viewTransform. The
		/// clone leaves the view transform itself unchanged. Matrix.Elements is ordered m11, m12,
		/// m21, m22, dx, dy, so x' = x·m11 + y·m21 + dx. For example, with scale 2 and offset 10
		/// the inverse is scale 0.5 and offset -5, and client (30, 50) becomes (10, 20).
		/// </summary>
		private Point ToDevicePoint(Point point)
		{
			var matrix = this.viewTransform.Clone();
			matrix.Invert();
			var elements = matrix.Elements[0];
			var elements1 = matrix.Elements[1];
			var elements2 = matrix.Elements[2];
			var elements3 = matrix.Elements[3];
			var elements4 = matrix.Elements[4];
			var elements5 = matrix.Elements[5];
			var num = point.X * elements + point.Y * elements2 + elements4;
			var num1 = point.X * elements1 + point.Y * elements3 + elements5;
			// Rounding to the nearest integer keeps a point that falls between pixels in the
			// nearest device pixel.
			return new Point((int)Math.Round((double)num), (int)Math.Round((double)num1));
		}
	}
}
