/*
 * Keeps a list of BioCAM objects for CyUSB devices that carry the configured vendor ID, and raises
 * events as they appear and disappear. The constructor starts a WMI watcher that inspects each new
 * USB controller device and raises UnrecognizedBioCAMAttached when a matching device has no
 * installed driver. Initialize must then be called to build the CyUSB device list. Every CyUSB
 * attach or remove notification triggers a full rescan in SetBiocamDevices, which wraps unseen
 * handles, matches known ones by device handle and drops a vanished entry. Lookups by index or by
 * model return null instead of throwing when nothing matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.Linq;

namespace BioCAMUSB {
    public class BioCAMDeviceList : IDisposable, IEnumerable {

        /// <summary>3BrainのVendor ID</summary>
        private const int VID_MELREVAN = 0x265A;

        /// <summary>認識しているBioCAMのデバイスのコレクション</summary>
        List<BioCAM> bioCAMs;

        /// <summary>USBデバイスのコレクション</summary>
        CyUSB.USBDeviceList usbDevices;

        /// <summary>USBが接続された時に発生するwmi</summary>
        ManagementEventWatcher mewAttach;

        /// <summary>USBが取り外された時に発生するwmi</summary>
        ManagementEventWatcher mewRemove;

        /// <summary>初期化時にVendor IDを強制的に利用する場合のVendor ID</summary>
        int VID = VID_MELREVAN;

        #region override methods/properties
        public int Count {
            get { return this.bioCAMs.Count; }
        }


        public BioCAM this[int index] {
            get {
                // Returns null before any successful scan and for an index at or past Count.
                if (this.bioCAMs == null || this.bioCAMs.Count <= index) {
                    return null;
                }

                return this.bioCAMs[index];
            }
        }


        public BioCAM this[BioCAMmodel model] {
            get {
                if (this.bioCAMs != null) {
                    foreach (BioCAM bioCAM in this.bioCAMs) {
                        // A model's enum value is its product ID, so the first entry whose PID
                        // matches is returned.
                        if (bioCAM.PID == (int)model)
                            return bioCAM;
                    }
                }

                return null;


            }

        }


        #endregion

        public event EventHandler<BioCAMEventArgs> BioCAMAttached;


        public event EventHandler<BioCAMEventArgs> BioCAMRemoved;

        public event EventHandler<UnrecognizedBioCAMEventArgs> UnrecognizedBioCAMAttached;

        #region constructors
        /// <summary>
        /// Only the attach watcher is started here, and the list stays null until Initialize
        /// succeeds.
        /// </summary>
        public BioCAMDeviceList() {
            this.AddAttachUSBWatcher();
        }
        #endregion

        public enum BioCAMmodel {
            BioCAM4k = BioCAM4K._PID,
        }

        #region methods
        public void Initialize() {
            Initialize(VID_MELREVAN, "{9E3BE785-1B26-4D47-87AD-06DE87698520}");
        }

        public void Initialize(int VID, string driverGuid) {


            // Re-initializing disposes the previous device list and every wrapped BioCAM, then
            // clears the list. The next scan therefore counts as new and raises BioCAMAttached for
            // each device again.
            if (this.usbDevices != null) {
                this.usbDevices.Dispose();
            }
            if (this.bioCAMs != null) {
                foreach (BioCAM bioCAM in this.bioCAMs) {
                    bioCAM.Dispose();
                }
                this.bioCAMs = null;
            }
            this.VID = VID;
            CyUSB.CyConst.SetCustomerGUID("{36FC9E60-C465-11CF-8056-444553540000}", driverGuid);

            try {
                this.usbDevices = new CyUSB.USBDeviceList(CyUSB.CyConst.DEVICES_CYUSB);
            }
            catch (Exception) {
                return;
            }

            // Attach and remove both go to the same rescan, which works out for itself what
            // changed.
            this.usbDevices.DeviceAttached += usbDevices_DeviceChanged;
            this.usbDevices.DeviceRemoved += usbDevices_DeviceChanged;

            this.SetBiocamDevices();
        }


        private void AddAttachUSBWatcher() {
            ManagementScope currentScope = new ManagementScope("root\\CIMV2");
            currentScope.Options.EnablePrivileges = true;

            try {
                WqlEventQuery q = new WqlEventQuery();
                q.EventClassName = "__InstanceCreationEvent";
                // WMI polls for new Win32_USBControllerDevice instances once per second, so events
                // arrive on that polling cycle rather than at once.
                q.WithinInterval = new TimeSpan(0, 0, 0, 1);
                q.Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'";
                this.mewAttach = new ManagementEventWatcher(currentScope, q);
                this.mewAttach.EventArrived += new EventArrivedEventHandler(USBAdded);
                this.mewAttach.Start();
            }
            catch (Exception ex) {
                // A failure to subscribe is written to the console and the watcher is stopped; the
                // list still follows CyUSB notifications once it is initialized.
                Console.WriteLine(ex.Message);

                if (this.mewAttach != null) {
                    this.mewAttach.Stop();
                }

            }
        }

        private void USBAdded(object sender, EventArrivedEventArgs e) {
            ManagementBaseObject mbo = e.NewEvent["TargetInstance"] as ManagementBaseObject;

            if (mbo != null) {
                // Dependent holds the WMI path of the device on the controller, and that path is
                // opened to read the device's IDs.
                using (ManagementObject o = new ManagementObject(mbo["Dependent"].ToString())) {

                    if (o != null) {


                        try {
                            // The vendor filter is built in lowercase hex, e.g. VID_265a&PID_ for
                            // the default vendor, and both sides are uppercased so the match
                            // ignores case.
                            string vidpid = string.Format("VID_{0:x4}&PID_", this.VID);
                            string DeviceID = o.GetPropertyValue("DeviceID").ToString();

                            if (DeviceID.ToUpperInvariant().Contains(vidpid.ToUpperInvariant())) {


                                // The first hardware ID is passed on with the event; the PID
                                // parsed below turns PID_8801 into 0x8801, which is 34817.
                                string[] HardwareID = (string[])o.GetPropertyValue("HardWareID");
                                // Reads the four characters after "PID_" and parses them as
                                // hex.
                                int PID = Convert.ToInt32(DeviceID.Substring(DeviceID.IndexOf("PID_") + 4, 4), 16);
                                Version driverVersion;

                                // The event fires only when hardware IDs exist and
                                // DriverManager.IsDriverInstalled reports false; the driver
                                // version it returns is not used.
                                if (HardwareID != null && HardwareID.Length != 0
                                 && !DriverManager.IsDriverInstalled(DeviceID, "melreVan BioCAM", out driverVersion)) {
                                    OnUnrecognizedBioCAMAttached(new UnrecognizedBioCAMEventArgs(PID, HardwareID[0], DeviceID));
                                }
                            }

                        }
                        catch (ManagementException) { }
                    }
                }
            }
        }

        private void AddRemoveUSBWatcher() {
            ManagementScope currentScope = new ManagementScope("root\\CIMV2");
            currentScope.Options.EnablePrivileges = true;

            try {
                WqlEventQuery q = new WqlEventQuery();
                q.EventClassName = "__InstanceDeletionEvent";
                q.WithinInterval = new TimeSpan(0, 0, 0, 1);
                q.Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'";
                this.mewRemove = new ManagementEventWatcher(currentScope, q);
                this.mewRemove.EventArrived += new EventArrivedEventHandler(USBRemoved);
                this.mewRemove.Start();
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);

                if (this.mewRemove != null) {
                    this.mewRemove.Stop();
                }

            }
        }

        private void USBRemoved(object sender, EventArgs e) {

        }


        /// <summary>
        /// Rescans every CyUSB device. A vendor-matching device whose handle is not in the list is
        /// wrapped by product ID and announced, while each handle already in the list has its index
        /// recorded.
        /// </summary>
        private void SetBiocamDevices() {
            bool isNew = false;

            // A first scan only adds entries; removal detection needs a previous list to compare
            // against.
            if (this.bioCAMs == null) {
                this.bioCAMs = new List<BioCAM>();
                isNew = true;
            }

            int oldCount = this.bioCAMs.Count;
            List<int> ExistIndex = new List<int>();


            foreach (CyUSB.USBDevice d in this.usbDevices) {
                if (d is CyUSB.CyUSBDevice && d.VendorID == this.VID) {
                    CyUSB.CyUSBDevice cyusbDevice = d as CyUSB.CyUSBDevice;
                    int exist = Exist(cyusbDevice.DeviceHandle);
                    if (exist == -1) {
                        BioCAM bioCAM = null;


                        // ProductID is cast straight to the enum, so any PID other than BioCAM4k
                        // leaves bioCAM null and that device is neither listed nor announced.
                        BioCAMmodel model = (BioCAMmodel)d.ProductID;

                        if (model == BioCAMmodel.BioCAM4k) {
                            bioCAM = new BioCAM4K(cyusbDevice);
                        }


                        if (bioCAM != null) {
                            this.bioCAMs.Add(bioCAM);
                            this.OnBioCAMAttached(new BioCAMEventArgs(bioCAM));
                        }
                    }
                    else {
                        ExistIndex.Add(exist);
                    }
                }
            }

            // Fewer surviving entries than before means a device was unplugged, and at most one
            // entry is removed per rescan.
            if (!isNew && oldCount > ExistIndex.Count) {
                int removedIndex = ExistIndex.Count;
                // The first gap in the sorted surviving indexes marks the removed entry. With
                // three entries and survivors [0, 2] it is index 1; with survivors [0, 1] there is
                // no gap, so the default of Count picks index 2; with no survivors index 0 is
                // removed.
                if (ExistIndex.Count != 0) {
                    ExistIndex.Sort();
                    for (int i = 0; i < ExistIndex.Count; i++) {
                        if (ExistIndex[i] != i) { removedIndex = i; break; }
                    }
                }

                BioCAM r = this.bioCAMs[removedIndex];
                this.bioCAMs.RemoveAt(removedIndex);
                this.OnBioCAMRemoved(new BioCAMEventArgs(r));
            }

        }


        /// <summary>
        /// Matches on the device handle taken when each BioCAM was built, returning its list
        /// position or -1.
        /// </summary>
        private int Exist(IntPtr handle) {
            for (int i = 0; i < this.bioCAMs.Count; i++) {
                if (this.bioCAMs[i].SafeHandle.Equals(handle)) {
                    return i;
                }
            }

            return -1;
        }
        #endregion

        #region events handler
        private void usbDevices_DeviceChanged(object sender, EventArgs e) {
            this.SetBiocamDevices();
        }


        /// <summary>
        /// Handlers run synchronously on the calling thread, inside the rescan.
        /// </summary>
        protected void OnBioCAMAttached(BioCAMEventArgs e) {
            if (this.BioCAMAttached != null) {
                this.BioCAMAttached(this, e);
            }
        }

        protected void OnUnrecognizedBioCAMAttached(UnrecognizedBioCAMEventArgs e) {
            if (this.UnrecognizedBioCAMAttached != null) {
                this.UnrecognizedBioCAMAttached(this, e);
            }
        }

        protected void OnBioCAMRemoved(BioCAMEventArgs e) {
            if (this.BioCAMRemoved != null) {
                this.BioCAMRemoved(this, e);
            }
        }


        #endregion

        #region internal class
        public class BioCAMEventArgs : EventArgs {
            public BioCAM BioCAM { get; set; }

            public BioCAMEventArgs(BioCAM bioCAM) {
                this.BioCAM = bioCAM;
            }

        }

        public class UnrecognizedBioCAMEventArgs : EventArgs {
            public int PID { get; set; }
            public string HardwareID { get; set; }
            public string DeviceID { get; set; }

            public UnrecognizedBioCAMEventArgs(int PID, string hardwareID, string deviceID) {
                this.PID = PID;
                this.HardwareID = hardwareID;
                this.DeviceID = deviceID;
            }
        }
        #endregion


        #region Disopose
        /// <summary>
        /// Disposes the CyUSB list, every wrapped BioCAM and both watchers, each only if it was
        /// created.
        /// </summary>
        public void Dispose() {



            if (this.usbDevices != null) {
                this.usbDevices.Dispose();
            }


            if (this.bioCAMs != null) {
                foreach (BioCAM bioCAM in this.bioCAMs) {
                    bioCAM.Dispose();
                }
            }

            if (this.mewAttach != null) {
                this.mewAttach.Dispose();
            }

            if (this.mewRemove != null) {
                this.mewRemove.Dispose();
            }
        }
        #endregion

        #region IEnumerable


        /// <summary>
        /// Returns the list's own enumerator rather than a snapshot.
        /// </summary>
        public IEnumerator GetEnumerator() {
            return this.bioCAMs.GetEnumerator();
        }

        #endregion
    }
}
