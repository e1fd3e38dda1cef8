using CybeNix.GUI.Forms;
using CybeNix.DataProcessing;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace CybeNix.GUI
{
    /// <summary>
    /// A static class with utility functions that might be helpfull to the functioning of the program as a whole.
    /// </summary>
    public static class FormUtilities
    {
        /// <summary>
        /// Calculates the progress-bar sharing for the input analysesToPerform. 
        /// The result maps the analysis types with the proportion of the progress bar that should be assigned to them.
        /// </summary>
        /// <param name="analysisToPerform">The list of analysis types that take part in the calculation</param>
        /// <returns>Mapping between analysis type and progress bar sharing. Between 0 and 1.</returns>
        public static Dictionary<AnalysesType, double> CalculateProgressBarSharing(List<AnalysesType> analysisToPerform)
        {
            Dictionary<AnalysesType, double> progressBarSharing = new Dictionary<AnalysesType, double>();
            double extractionLoad = Convert.ToDouble(0.05);
            double processCalculationsLoad = Convert.ToDouble(0.15);
            double synthesisLoad = Convert.ToDouble(0.8);
            // The case with both analyses must be tested first, because each single-analysis
            // branch would also match it. If neither analysis is listed, including an empty list,
            // the dictionary comes back empty.
            if (analysisToPerform.Contains(AnalysesType.ArtifactDetection) && analysisToPerform.Contains(AnalysesType.SpikeDetection))
            {
                progressBarSharing[AnalysesType.StdAndMean] = extractionLoad;
                progressBarSharing[AnalysesType.ArtifactDetection] = processCalculationsLoad;
                // Spike detection takes the remainder, 1 - 0.05 - 0.15 = 0.8, so the shares always sum
                // to 1.
                progressBarSharing[AnalysesType.SpikeDetection] = 1 - progressBarSharing[AnalysesType.StdAndMean] - progressBarSharing[AnalysesType.ArtifactDetection];
            }
            else if (analysisToPerform.Contains(AnalysesType.ArtifactDetection))
            {
                // With only artifact detection, extraction takes its own 0.05 plus a share of
                // the unused 0.8 synthesis load in proportion 0.05 : 0.15: 0.05 + 0.25 * 0.8 =
                // 0.25. That leaves 0.75 for artifact detection.
                progressBarSharing[AnalysesType.StdAndMean] = extractionLoad + (extractionLoad / (extractionLoad + processCalculationsLoad)) * synthesisLoad;
                progressBarSharing[AnalysesType.ArtifactDetection] = 1 - progressBarSharing[AnalysesType.StdAndMean];
            }
            else if (analysisToPerform.Contains(AnalysesType.SpikeDetection))
            {
                // With only spike detection, the unused 0.15 is split in proportion 0.05 : 0.8: 0.05 +
                // (0.05 / 0.85) * 0.15 ≈ 0.0588. That leaves about 0.941 for spike detection.
                progressBarSharing[AnalysesType.StdAndMean] = extractionLoad + (extractionLoad / (extractionLoad + synthesisLoad)) * processCalculationsLoad;
                progressBarSharing[AnalysesType.SpikeDetection] = 1 - progressBarSharing[AnalysesType.StdAndMean];
            }
            return progressBarSharing;
        }

        /// <summary>
        /// Locates a form in a correct possition depending on the formLocation parameter. 
        /// The user may also switch between two screens if there is a non-overlapping cordination system for the screens such as two monitor set up. 
        /// </summary>
        /// <param name="form">Form to be located</param>
        /// <param name="formLocation">OS (relative to the cursor), MainForm or the parent/owner form</param>
        /// <param name="oppositeScreen">If a user is using dual monitors, two monitors can't overla and setting this
        /// as true will  display the form on the non-overlaping monitor than the monitor that is beeing used</param>
        /// <param name="screenCentered">If the form should be located in the center of the displaying screen</param>
        public static void LocateForm(Form form, FormLocation formLocation, bool oppositeScreen, bool screenCentered)
        {
            Screen defaultScreen = Screen.PrimaryScreen;
            Screen WorkingScreen = defaultScreen;

            switch (formLocation)
            {
                default:

                    // This form is used as the reference only when formLocation is neither
                    // MainForm nor ParentForm.
                    Form referenceForm = new Form();
                    if (formLocation == FormLocation.MainFormBased)
                        referenceForm = MainForm.Instance;
                    else if (formLocation == FormLocation.ParentOwnerBased)
                    {
                        if (form.Parent is System.Windows.Forms.Form)
                            referenceForm = (Form)form.Parent;
                        else
                            referenceForm = form.Owner;
                    }

                    if (oppositeScreen && Screen.AllScreens.Length > 1)
                    {
                        foreach (Screen s in Screen.AllScreens)
                        {
                            // The first screen in Screen.AllScreens order whose working area does
                            // not contain the reference form's top-left corner is used. With three
                            // or more screens, which one that is depends on that order.
                            if (!s.WorkingArea.Contains(referenceForm.Location))
                            {
                                WorkingScreen = s;
                                break;
                            }
                        }

                        // This centres the form in the working area. For example, Left 1920, Width
                        // 1920 and a form 800 wide give X = 1920 + 560 = 2480. If the form is
                        // larger than the area, the offset is negative.
                        form.Location = new System.Drawing.Point(WorkingScreen.WorkingArea.Left + (WorkingScreen.WorkingArea.Width - form.Width) / 2,
                        WorkingScreen.WorkingArea.Top + (WorkingScreen.WorkingArea.Height - form.Height) / 2);
                        return;
                    }

                    // If no working area holds the reference corner, for example when it sits over
                    // the taskbar, the primary screen is kept.
                    foreach (Screen s in Screen.AllScreens)
                    {
                        if (s.WorkingArea.Contains(referenceForm.Location))
                        {
                            WorkingScreen = s;
                            break;
                        }
                    }

                    if (screenCentered)
                    {
                        form.Location = new System.Drawing.Point(WorkingScreen.WorkingArea.Left + (WorkingScreen.WorkingArea.Width - form.Width) / 2,
                        WorkingScreen.WorkingArea.Top + (WorkingScreen.WorkingArea.Height - form.Height) / 2);
                        return;
                    }

                    // Centres the form over the reference form, whatever screen that form is on.
                    // WorkingScreen plays no part here.
                    form.Location = new System.Drawing.Point(referenceForm.Left + (referenceForm.Width - form.Width) / 2,
                    referenceForm.Top + (referenceForm.Height - form.Height) / 2);
                    return;

                case FormLocation.CursorBased:

                    if (oppositeScreen && Screen.AllScreens.Length > 1)
                    {

                        foreach (Screen s in Screen.AllScreens)
                        {
                            if (!s.WorkingArea.Contains(System.Windows.Forms.Cursor.Position))
                            {
                                WorkingScreen = s;
                                break;
                            }
                        }
                        form.Location = new System.Drawing.Point(WorkingScreen.WorkingArea.Left + (WorkingScreen.WorkingArea.Width - form.Width) / 2,
                        WorkingScreen.WorkingArea.Top + (WorkingScreen.WorkingArea.Height - form.Height) / 2);
                        return;
                    }

                    if (screenCentered)
                    {
                        foreach (Screen s in Screen.AllScreens)
                        {
                            if (s.WorkingArea.Contains(System.Windows.Forms.Cursor.Position))
                            {
                                WorkingScreen = s;
                                break;
                            }
                        }
                        form.Location = new System.Drawing.Point(WorkingScreen.WorkingArea.Left + (WorkingScreen.WorkingArea.Width - form.Width) / 2,
                                        WorkingScreen.WorkingArea.Top + (WorkingScreen.WorkingArea.Height - form.Height) / 2);
                        return;
                    }

                    // The form's top-left corner is placed at the cursor, with no clamping to the
                    // screen.
                    form.Location = System.Windows.Forms.Cursor.Position;
                    return;
            }     
        }
    }     
}
