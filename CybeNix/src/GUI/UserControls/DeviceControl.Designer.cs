using System;
using System.Windows.Forms;
using CybeNix.GUI.UserControls;
using CybeNix.Common;
using static CybeNix.Common.Utilities;
using CybeNix.DataStorage;
using CybeNix.GUI.Forms;
using CybeNix.GUI;
using System.Drawing;
using CybeNix.Configurations;
using CybeNix.Diagnostic;

namespace CybeNix.GUI.UserControls
{
    partial class DeviceControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dockableWindow1 = new TD.SandDock.DockableWindow();
            this.dockableWindow2 = new TD.SandDock.DockableWindow();
            this.dockableWindow3 = new TD.SandDock.DockableWindow();
            this.dockableWindow4 = new TD.SandDock.DockableWindow();
            this.isiTabPage = new System.Windows.Forms.TabPage();
            this.isiPlotControl = new IsiPlotControl();
            this.fraTabPage = new System.Windows.Forms.TabPage();
            this.afrPlotControl = new AfrPlotControl();
            this.rasterTabPage = new System.Windows.Forms.TabPage();
            this.rasterPlotControl = new RasterPlotControl();
            this.spikeStatisticsTabPage = new System.Windows.Forms.TabPage();
            this.spikeStatisticsControl = new SpikeStatisticsControl();
            this.replayerRawViewTabPage = new System.Windows.Forms.TabPage();
            this.recRepControl = new RecRepControl();
            this.analysisTabControl = new System.Windows.Forms.TabControl();
            this.isiTabPage.SuspendLayout();
            this.fraTabPage.SuspendLayout();
            this.rasterTabPage.SuspendLayout();
            this.spikeStatisticsTabPage.SuspendLayout();
            this.replayerRawViewTabPage.SuspendLayout();
            this.analysisTabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // dockableWindow1
            // 
            this.dockableWindow1.Guid = new System.Guid("22a1828f-8598-4fa2-a538-2aeca965e860");
            this.dockableWindow1.Location = new System.Drawing.Point(0, 0);
            this.dockableWindow1.Name = "dockableWindow1";
            this.dockableWindow1.Size = new System.Drawing.Size(250, 400);
            this.dockableWindow1.TabIndex = 0;
            this.dockableWindow1.Text = "dockableWindow1";
            // 
            // dockableWindow2
            // 
            this.dockableWindow2.Guid = new System.Guid("98afb4d5-f4d2-4edd-8e42-8db7e5ef6efa");
            this.dockableWindow2.Location = new System.Drawing.Point(0, 0);
            this.dockableWindow2.Name = "dockableWindow2";
            this.dockableWindow2.Size = new System.Drawing.Size(250, 400);
            this.dockableWindow2.TabIndex = 0;
            this.dockableWindow2.Text = "dockableWindow2";
            // 
            // dockableWindow3
            // 
            this.dockableWindow3.Guid = new System.Guid("a6e5b4dd-391a-4686-a795-021c711e5beb");
            this.dockableWindow3.Location = new System.Drawing.Point(0, 0);
            this.dockableWindow3.Name = "dockableWindow3";
            this.dockableWindow3.Size = new System.Drawing.Size(250, 400);
            this.dockableWindow3.TabIndex = 0;
            this.dockableWindow3.Text = "dockableWindow3";
            // 
            // dockableWindow4
            // 
            this.dockableWindow4.Guid = new System.Guid("880d1cf0-e61f-4f7b-94aa-25087e978c6e");
            this.dockableWindow4.Location = new System.Drawing.Point(0, 0);
            this.dockableWindow4.Name = "dockableWindow4";
            this.dockableWindow4.Size = new System.Drawing.Size(250, 400);
            this.dockableWindow4.TabIndex = 0;
            this.dockableWindow4.Text = "dockableWindow4";
            // 
            // isiTabPage
            // 
            this.isiTabPage.Controls.Add(this.isiPlotControl);
            this.isiTabPage.Location = new System.Drawing.Point(4, 22);
            this.isiTabPage.Name = "isiTabPage";
            this.isiTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.isiTabPage.Size = new System.Drawing.Size(881, 572);
            this.isiTabPage.TabIndex = 5;
            this.isiTabPage.Text = "ISI";
            this.isiTabPage.UseVisualStyleBackColor = true;
            // 
            // isiPlotControl
            // 
            this.isiPlotControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.isiPlotControl.Location = new System.Drawing.Point(3, 3);
            this.isiPlotControl.Name = "isiPlotControl";
            this.isiPlotControl.Size = new System.Drawing.Size(875, 566);
            this.isiPlotControl.TabIndex = 0;
            // 
            // fraTabPage
            // 
            this.fraTabPage.Controls.Add(this.afrPlotControl);
            this.fraTabPage.Location = new System.Drawing.Point(4, 22);
            this.fraTabPage.Name = "fraTabPage";
            this.fraTabPage.Size = new System.Drawing.Size(881, 572);
            this.fraTabPage.TabIndex = 7;
            this.fraTabPage.Text = "Firing Rate Analysis";
            this.fraTabPage.UseVisualStyleBackColor = true;
            // 
            // afrPlotControl
            // 
            this.afrPlotControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.afrPlotControl.Location = new System.Drawing.Point(0, 0);
            this.afrPlotControl.Name = "afrPlotControl";
            this.afrPlotControl.Size = new System.Drawing.Size(881, 572);
            this.afrPlotControl.TabIndex = 0;
            // 
            // rasterTabPage
            // 
            this.rasterTabPage.Controls.Add(this.rasterPlotControl);
            this.rasterTabPage.Location = new System.Drawing.Point(4, 22);
            this.rasterTabPage.Name = "rasterTabPage";
            this.rasterTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.rasterTabPage.Size = new System.Drawing.Size(881, 572);
            this.rasterTabPage.TabIndex = 1;
            this.rasterTabPage.Text = "Raster";
            this.rasterTabPage.UseVisualStyleBackColor = true;
            // 
            // rasterPlotControl
            // 
            this.rasterPlotControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rasterPlotControl.Location = new System.Drawing.Point(3, 3);
            this.rasterPlotControl.Name = "rasterPlotControl";
            this.rasterPlotControl.Size = new System.Drawing.Size(875, 566);
            this.rasterPlotControl.TabIndex = 0;
            // 
            // spikeStatisticsTabPage
            // 
            this.spikeStatisticsTabPage.Controls.Add(this.spikeStatisticsControl);
            this.spikeStatisticsTabPage.Location = new System.Drawing.Point(4, 22);
            this.spikeStatisticsTabPage.Margin = new System.Windows.Forms.Padding(0);
            this.spikeStatisticsTabPage.Name = "spikeStatisticsTabPage";
            this.spikeStatisticsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.spikeStatisticsTabPage.Size = new System.Drawing.Size(881, 572);
            this.spikeStatisticsTabPage.TabIndex = 8;
            this.spikeStatisticsTabPage.Text = "Spike Statistics";
            this.spikeStatisticsTabPage.UseVisualStyleBackColor = true;
            // 
            // spikeStatisticsControl
            // 
            this.spikeStatisticsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spikeStatisticsControl.Location = new System.Drawing.Point(3, 3);
            this.spikeStatisticsControl.Name = "spikeStatisticsControl";
            this.spikeStatisticsControl.Size = new System.Drawing.Size(875, 566);
            this.spikeStatisticsControl.TabIndex = 0;
            // 
            // replayerRawViewTabPage
            // 
            this.replayerRawViewTabPage.Controls.Add(this.recRepControl);
            this.replayerRawViewTabPage.Location = new System.Drawing.Point(4, 22);
            this.replayerRawViewTabPage.Name = "replayerRawViewTabPage";
            this.replayerRawViewTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.replayerRawViewTabPage.Size = new System.Drawing.Size(881, 572);
            this.replayerRawViewTabPage.TabIndex = 0;
            this.replayerRawViewTabPage.Tag = "";
            this.replayerRawViewTabPage.Text = "Replayer";
            this.replayerRawViewTabPage.UseVisualStyleBackColor = true;
            // 
            // recRepControl
            // 
            this.recRepControl.AxisConfiguration = null;
            this.recRepControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.recRepControl.Location = new System.Drawing.Point(3, 3);
            this.recRepControl.Name = "recRepControl";
            this.recRepControl.SelectedChCoords = new ChCoord[0];
            this.recRepControl.Size = new System.Drawing.Size(875, 566);
            this.recRepControl.TabIndex = 0;
            // 
            // analysisTabControl
            // 
            this.analysisTabControl.Controls.Add(this.replayerRawViewTabPage);
            this.analysisTabControl.Controls.Add(this.spikeStatisticsTabPage);
            this.analysisTabControl.Controls.Add(this.rasterTabPage);
            this.analysisTabControl.Controls.Add(this.fraTabPage);
            this.analysisTabControl.Controls.Add(this.isiTabPage);
            this.analysisTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.analysisTabControl.Location = new System.Drawing.Point(0, 0);
            this.analysisTabControl.Name = "analysisTabControl";
            this.analysisTabControl.SelectedIndex = 0;
            this.analysisTabControl.Size = new System.Drawing.Size(889, 598);
            this.analysisTabControl.TabIndex = 1;
            this.analysisTabControl.SelectedIndexChanged += new System.EventHandler(this.analysisTabControl_SelectedIndexChanged);
            this.analysisTabControl.Leave += new System.EventHandler(this.analysisTabControl_Leave);
            // 
            // DeviceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.analysisTabControl);
            this.Name = "DeviceControl";
            this.Size = new System.Drawing.Size(889, 598);
            this.isiTabPage.ResumeLayout(false);
            this.fraTabPage.ResumeLayout(false);
            this.rasterTabPage.ResumeLayout(false);
            this.spikeStatisticsTabPage.ResumeLayout(false);
            this.replayerRawViewTabPage.ResumeLayout(false);
            this.analysisTabControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private TD.SandDock.DockableWindow dockableWindow1;
        private TD.SandDock.DockableWindow dockableWindow2;
        private TD.SandDock.DockableWindow dockableWindow3;
        private TD.SandDock.DockableWindow dockableWindow4;
        private System.Windows.Forms.TabPage isiTabPage;
        private IsiPlotControl isiPlotControl;
        private System.Windows.Forms.TabPage fraTabPage;
        private AfrPlotControl afrPlotControl;
        private System.Windows.Forms.TabPage rasterTabPage;
        private RasterPlotControl rasterPlotControl;
        private System.Windows.Forms.TabPage spikeStatisticsTabPage;
        private SpikeStatisticsControl spikeStatisticsControl;
        private System.Windows.Forms.TabPage replayerRawViewTabPage;
        private RecRepControl recRepControl;
        private TabControl analysisTabControl; 
    }
}
