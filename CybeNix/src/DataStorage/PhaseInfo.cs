/*
 * Describes one recording phase: its number and name, its devices, its source data files with
 * their hashes, and its results file with a hash of that file's header. A phase is built either
 * from an existing results file, read through BxrFile, or from Device objects. In the second case
 * the source info is copied from the first device, and the results path and hash start as empty
 * strings. LoadPhaseData and LoadSourceFiles rebuild Device objects from the stored paths. They
 * look for moved source files beside the results file or through dialogs, and accept a file only
 * if its hash matches the stored one. Every Update method sets updatedInfos, which stays true
 * until InfoSaved is called, so callers can tell when the stored info must be written again.
 */
using System;
using System.Windows.Forms;
using CybeNix.Common;
using CybeNix.DataProcessing;
using System.IO;

namespace CybeNix.DataStorage
{
    public class PhaseInfo
    {
        #region fields

        private short phaseNumber;
        private string phaseName;
        private short nbDevices;
        /// <summary>
        /// Device numbers, in the same order as deviceNames; both constructors size these two
        /// arrays from nbDevices.
        /// </summary>
        private int[] deviceList;
        private string[] deviceNames;
        private DataFileFormat filesFormat;
        /// <summary>
        /// Indexed in step with sourceFileHashes, so LoadSourceFiles checks the file chosen for
        /// path i against sourceFileHashes[i].
        /// </summary>
        private string[] sourceFilePaths;
        private string[] sourceFileHashes;
        private string resultFilePath;
        private string resultFileName;
        /// <summary>
        /// Hash of the results file's header bytes, checked by IsResultsFileLocated; an empty
        /// string for a phase built from devices.
        /// </summary>
        private string resultFileHash;
        /// <summary>
        /// Set only by the device-array constructor and by LoadSourceFiles; it stays null after the
        /// results-file constructor until LoadSourceFiles runs.
        /// </summary>
        private Device[] devices;
        /// <summary>
        /// Set by UpdateSourceFilePaths, UpdateDevicesNames, UpdatePhaseName and
        /// UpdateResultsFilePath; cleared only by InfoSaved.
        /// </summary>
        private bool updatedInfos;

        #endregion

        #region properties

        /// <summary>
        /// A null array gives false. Otherwise the result is true only if every path exists on
        /// disk, so an empty array gives true.
        /// </summary>
        public bool AreSourceFilesLocated
        {
            get
            {
                if (sourceFilePaths != null)
                {
                    for (int i = 0; i < sourceFilePaths.Length; i++)
                    {
                        if (!File.Exists(sourceFilePaths[i]))
                            return false;
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Existence alone is not enough: the file is opened and its header hashed, so a different
        /// file at the same path reports false. A null or empty path gives false without touching
        /// the disk.
        /// </summary>
        public bool IsResultsFileLocated
        {
            get
            {
                if (resultFilePath != null && resultFilePath != "" && File.Exists(resultFilePath))
                {
                    BxrFile file = new BxrFile(resultFilePath);
                    byte[] headerBytes = file.GetHeaderBytes();
                    string hash = IOUtilities.ComputeHash(headerBytes);
                    file.CloseFile();
                    if (hash == this.ResultsFileHash)
                        return true;
                    else
                        return false;
                }
                return false;
            }
        }

        /// <summary>
        /// True for any non-empty path, without checking that the file exists.
        /// </summary>
        public bool ContainsResultsFilePath
        {
            get
            {
                if (resultFilePath != null)
                {
                    if (resultFilePath != "")
                        return true;
                    else
                        return false;
                }
                return false;
            }
        }

        public Device[] Devices
        {
            get
            {
                return devices;
            }
        }

        public short PhaseNumber
        {
            get
            {
                return phaseNumber;
            }
            set
            {
                phaseNumber = value;
            }
        }

        public string PhaseName
        {
            get
            {
                return phaseName;
            }
            set
            {
                phaseName = value;
            }
        }

        public short NumberOfDevices
        {
            get
            {
                return nbDevices;
            }
            set
            {
                nbDevices = value;
            }
        }

        public int[] DeviceList
        {
            get
            {
                return deviceList;
            }
            set
            {
                deviceList = value;
            }
        }

        public string[] DevicesNames
        {
            get
            {
                return deviceNames;
            }
            set
            {
                deviceNames = value;
            }
        }

        public DataFileFormat FilesFormat
        {
            get
            {
                return filesFormat;
            }
            set
            {
                filesFormat = value;
            }
        }

        public string[] SourceFilesPaths
        {
            get
            {
                return sourceFilePaths;
            }
            set
            {
                sourceFilePaths = value;
            }
        }

        public string[] SourceFilesHashes
        {
            get
            {
                return sourceFileHashes;
            }
            set
            {
                sourceFileHashes = value;
            }
        }

        public string ResultsFilePath
        {
            get
            {
                return resultFilePath;
            }
            set
            {
                resultFilePath = value;
            }
        }

        /// <summary>
        /// When a results path is set, the name is always taken from the path. The stored
        /// resultFileName is returned, and the setter writes it, only while the path is the empty
        /// string, as it is for a phase built from devices.
        /// </summary>
        public string ResultsFileName
        {
            get
            {
                if (resultFilePath != "")
                    return IOUtilities.GetFileNameFromPath(resultFilePath,true);
                else
                    return resultFileName;
            }
            set
            {
                if (resultFilePath == "")
                    resultFileName = value;
            }
        }

        public string ResultsFileHash
        {
            get
            {
                return resultFileHash;
            }
            set
            {
                resultFileHash = value;
            }
        }

        public bool UpdatedInfos
        {
            get
            {
                return updatedInfos;
            }
        }

        #endregion

        /// <summary>
        /// Leaves every field at its default, so paths are null and AreSourceFilesLocated returns
        /// false.
        /// </summary>
        public PhaseInfo()
        {
        }

        /// <summary>
        /// Reads the phase from an existing results file and throws a plain Exception if the file
        /// cannot be read. The header hash is stored so that IsResultsFileLocated can later
        /// recognise the same file.
        /// </summary>
        public PhaseInfo(short phaseNumber, string resultFilePath)
        {
            this.phaseNumber = phaseNumber;
            // Default name built from the number, e.g. phaseNumber 3 gives "Phase 3".
            phaseName = "Phase " + phaseNumber.ToString();
            this.resultFilePath = resultFilePath;

            BxrFile file = new BxrFile(resultFilePath);
            if (!file.CanRead)
                throw new Exception();

            resultFileHash = IOUtilities.ComputeHash(file.GetHeaderBytes());

            nbDevices = file.NumberOfDevices;
            deviceList = new int[nbDevices];
            deviceNames = new string[nbDevices];

            MeaRecInfo[] infos = file.GetDeviceInfos();
            file.CloseFile();
            // Format, source paths and hashes come from the first device's info only; the loop
            // below takes just the number and name of each device.
            filesFormat = infos[0].SourceFileFormat;
            sourceFilePaths = infos[0].SourceFilePaths;
            sourceFileHashes = infos[0].SourceFileHashes;
            for (int i = 0; i < nbDevices; i++)
            {
                this.deviceList[i] = infos[i].DeviceNumber;
                this.deviceNames[i] = infos[i].DeviceName;
            }
        }

        /// <summary>
        /// Builds a phase from live devices. Source info is taken from devices[0] when it is not
        /// null, and the hashes are computed fresh from the files through GetBrwFileHash.
        /// </summary>
        public PhaseInfo(short phaseNumber, Device[] devices)
        {
            this.phaseNumber = phaseNumber;
            phaseName = "Phase " + phaseNumber.ToString();
            this.devices = devices;
            // The device count is cast to short to fit nbDevices.
            nbDevices = (short)devices.Length;

            if (devices[0] != null)
            {
                filesFormat = devices[0].MeaRecInfo.SourceFileFormat;
                sourceFilePaths = devices[0].MeaRecInfo.SourceFilePaths;
                sourceFileHashes = IOUtilities.GetBrwFileHash(sourceFilePaths);
            }

            deviceList = new int[nbDevices];
            deviceNames = new string[nbDevices];

            for (int i = 0; i < nbDevices; i++)
            {
                deviceList[i] = devices[i].DeviceNumber;
                deviceNames[i] = devices[i].MeaRecInfo.DeviceName;
            }

            // Empty, not null, so ContainsResultsFilePath is false and ResultsFileName returns the
            // stored resultFileName.
            resultFilePath = "";
            resultFileHash = "";
        }

        #region public methods

        /// <summary>
        /// Call after the phase info has been persisted, so that updatedInfos reflects only later
        /// changes.
        /// </summary>
        public void InfoSaved()
        {
            updatedInfos = false;
        }

        /// <summary>
        /// Load the phase results and sets up the concerning devices.
        /// </summary>
        /// <param name="deviceOut">The devices for the phase.</param>
        /// <param name="meaRecInfoOut">The recording info for the phase.</param>
        /// <param name="meaResultsOut">The results info for the phase.</param>
        public ProcessResult LoadPhaseData(out Device[] deviceOut, out MeaRecInfo[] meaRecInfoOut, out MeaResults[] meaResultsOut)
        {
            // Set first so that any early return leaves all three outputs null.
            deviceOut = null;
            meaRecInfoOut = null;
            meaResultsOut = null;

            BxrFile file = new BxrFile(resultFilePath);
            ProcessResult result = file.ReadExperimentResults();
            if (result != ProcessResult.Successful)
            {
                // The file is closed before a failed read result is passed back to the caller
                // unchanged.
                file.CloseFile();
                return result;
            }

            meaRecInfoOut = file.DevInfo;
            meaResultsOut = file.DevResults;

            file.CloseFile();

            // Check If PhaseInfo is the same based on devices names.
            string[] newDevicesNames = new string[meaRecInfoOut.Length];
            for (short i = 0; i < meaRecInfoOut.Length; i++)
            {
                newDevicesNames[i] = meaRecInfoOut[i].DeviceName;
            }
            // UpdateDevicesNames is called only when the names differ, so reading unchanged names
            // does not set updatedInfos.
            if (!Common.Utilities.AreObjectEqual(deviceNames, newDevicesNames, "String", false, true))
                UpdateDevicesNames(newDevicesNames);

            deviceOut = new Device[meaRecInfoOut.Length];

            for (short i = 0; i < meaRecInfoOut.Length; i++)
            {
                // Starts true. Any source path that is missing and cannot be recovered sets it to
                // false and stops checking that device's remaining paths.
                bool bSourceFilesPathsChecked = true;
                for (int j = 0; j < meaRecInfoOut[i].SourceFilePaths.Length; j++)
                {
                    if (!File.Exists(meaRecInfoOut[i].SourceFilePaths[j]))
                    {
                        if (meaRecInfoOut[i].SourceFileFormat == DataFileFormat.Brw)
                        {
                            try
                            {
                                string sourceFileName = IOUtilities.GetFileNameFromPath(meaRecInfoOut[i].SourceFilePaths[j], true);
                                // Looks for a file with the same name in the results file's
                                // folder. For example, results in \exp\run.bxr and a source
                                // recorded as \old\rec.brw give the test path \exp\rec.brw.
                                string testPath = IOUtilities.GetParentDirectory(resultFilePath) + @"\" + sourceFileName;
                                if (File.Exists(testPath))
                                {
                                    // Accepted only when the found file's hash equals the first
                                    // stored hash. The device info is then pointed at that single
                                    // path, and the loop moves on to the next j with the flag
                                    // holding the update's result.
                                    if (meaRecInfoOut[i].SourceFileHashes[0] == IOUtilities.GetBrwFileHash(testPath))
                                    {
                                        bSourceFilesPathsChecked = meaRecInfoOut[i].UpdateSourceFilePaths(new string[] { testPath });
                                        // if source file is in the same directory as the results file path, update phase info to reflect this
                                        continue;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // Reached when the file is missing and not recovered, including non-Brw
                        // formats and any exception during the lookup, which the empty catch
                        // swallows.
                        bSourceFilesPathsChecked = false;
                        break;
                    }
                }

                DataFileFormat format = meaRecInfoOut[i].SourceFileFormat;
                switch (format)
                {
                    case DataFileFormat.Brw:
                        {
                            if (!bSourceFilesPathsChecked)
                            {
                                // A device whose files were not found is left as a null slot, so
                                // callers must check each element of deviceOut.
                                deviceOut[i] = null;
                            }
                            else
                            {
                                try
                                {
                                    // An exception while creating the device is swallowed and
                                    // leaves this slot null.
                                    deviceOut[i] = Utilities.GetDeviceForBrwFile(meaRecInfoOut[i].SourceFilePaths[0], meaRecInfoOut[i].DeviceNumber);
                                }
                                catch
                                {

                                }
                            }
                            break;
                        }
                    default:
                        {
                            // Any format other than Brw aborts the whole load with an exception,
                            // even though the results were already read into the out arrays.
                            throw new Exception("File format for current device is not recognized.");
                        }
                }
            }

            // Check If PhaseInfo is the same based on source file names.
            string[] newSourceFilePaths = meaRecInfoOut[0].SourceFilePaths;
            // The first device's source paths, which the lookup above may have redirected, replace
            // the phase's paths when they differ; this sets updatedInfos.
            if (!Common.Utilities.AreObjectEqual(sourceFilePaths, newSourceFilePaths, "String", false, true))
                UpdateSourceFilePaths(newSourceFilePaths);

            return result;
        }

        /// <summary>
        /// Try to locate non found brw source files
        /// </summary>
        public ProcessResult LoadSourceFiles()
        {
            // Reset before anything else, so an early UserAborted return leaves devices as a fresh
            // array of nulls.
            devices = new Device[nbDevices];

            // Check If every source file is found
            string[] newSourceFilePaths = (string[])sourceFilePaths.Clone();
            bool sourceFilePathChanged = false;
            for (int i = 0; i < sourceFilePaths.Length; i++)
            {
                if (!File.Exists(sourceFilePaths[i]))
                {
                    // Declining this prompt, cancelling the dialog, or refusing to retry after a
                    // hash mismatch all return UserAborted without saving any path.
                    if (MessageBox.Show("Unable to locate the source file named: " +
                        IOUtilities.GetFileNameFromPath(sourceFilePaths[i], true) + "\nWould you like to try manually locating it?",
                        "Error", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                      
                        OpenFileDialog openFileDialog = new OpenFileDialog();

                        DataFileFormat format = this.filesFormat;
                        switch (format)
                        {
                            case DataFileFormat.Brw :
                                {
                                    openFileDialog.Filter = "BRW files (*.brw)|*.brw";
                                    openFileDialog.Title = "Locate the raw data file named: \n\"" + IOUtilities.GetFileNameFromPath(sourceFilePaths[i], true) + "\"";
                                    openFileDialog.Multiselect = false;
                                    break;
                                }
                            default :
                                {
                                    // Only Brw files can be located manually; any other format
                                    // throws.
                                    throw new Exception("This method is not implemented.");
                                }
                        }

                        // The dialog opens in the user's Recent folder.
                        openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Recent);
                        DialogResult result = openFileDialog.ShowDialog();

                        if (result == DialogResult.OK)
                        {
                            // The chosen file is accepted only if its hash matches the stored hash
                            // for the same index.
                            if (sourceFileHashes[i] == IOUtilities.GetBrwFileHash(openFileDialog.FileName))
                            {
                                newSourceFilePaths[i] = openFileDialog.FileName;
                                sourceFilePathChanged = true;
                            }
                            else
                            {
                                if (MessageBox.Show("This file seems to be not the proper one.\nWould you like to try again?",
                                   "Error", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                    i--;
                                else
                                    return ProcessResult.UserAborted;
                            }
                        }
                        else
                            return ProcessResult.UserAborted;
                    }
                    else
                        return ProcessResult.UserAborted;
                }

            }

            //Update source files path if needed
            if (sourceFilePathChanged)
                UpdateSourceFilePaths(newSourceFilePaths);

            // One Device is created per entry in deviceList, each from the first source path with
            // its own device number. After an update, sourceFilePaths already refers to the new
            // array.
            for (int i = 0; i < deviceList.Length; i++)
            {
                DataFileFormat format = this.filesFormat;
                switch (format)
                {
                    case DataFileFormat.Brw :
                        {
                            devices[i] = Utilities.GetDeviceForBrwFile(sourceFilePaths[0], deviceList[i]);
                            break;
                        }

                    default :
                        {
                            throw new Exception("File format for current device is not recognized.");
                        }
                }
            }

            return ProcessResult.Successful;
        }

        /// <summary>
        /// Keeps the given array reference rather than a copy, and marks the info as changed.
        /// </summary>
        public void UpdateSourceFilePaths(string[] newSourceFilePaths)
        {
            sourceFilePaths = newSourceFilePaths;
            updatedInfos = true;
        }

        /// <summary>
        /// Replaces the names array by reference; LoadPhaseData calls this when the names read from
        /// the results file differ.
        /// </summary>
        public void UpdateDevicesNames(string[] newDevicesNames)
        {
            deviceNames = newDevicesNames;
            updatedInfos = true;
        }

        public void UpdatePhaseName(string phaseName)
        {
            // A name longer than BsrFile.PhaseNameLength is refused with a message box, leaving
            // the old name and updatedInfos unchanged; a name of exactly that length is accepted.
            if (phaseName.Length > BsrFile.PhaseNameLength)
            {
                MessageBox.Show("phase Name length should be smaller than " + BsrFile.PhaseNameLength + " characters");
                return;
            }
            this.phaseName = phaseName;
            updatedInfos = true;
        }

        /// <summary>
        /// Only the path changes. resultFileHash keeps its old value, so IsResultsFileLocated
        /// compares the new file's header against the previous hash.
        /// </summary>
        public void UpdateResultsFilePath(string newResultsFilePaths)
        {
            resultFilePath = newResultsFilePaths;
            updatedInfos = true;
        }

        #endregion
    }
}
