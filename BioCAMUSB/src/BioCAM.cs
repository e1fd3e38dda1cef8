/*
 * Wraps one CyUSB device and sends byte arrays to it over one of two bulk OUT endpoints, splitting
 * the data into chunks of that endpoint's transfer size. The constructor binds endpoints 0x01 and
 * 0x02 of the device. The synchronous and asynchronous send methods share one chunking loop, which
 * reports percentage progress and checks for cancellation between chunks. Subclasses only supply
 * the product ID that tells models apart.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Threading;

namespace BioCAMUSB {
    public abstract class BioCAM : IDisposable {
        /// <summary>
        /// USBトランスファサイズ[バイト]
        /// EndPoint1 : 64バイト
        /// EndPoint2 : 512バイト
        /// </summary>
        private const int
            XFERSIZE_1 = 64,
            XFERSIZE_2 = 512;

        public enum EndPoint {
            EndPoint1,
            EndPoint2
        }

        public const int VID = 0x265A;

        public abstract int PID { get; }



        CyUSB.CyUSBDevice cyUSBDev;

        CyUSB.CyBulkEndPoint outEndpoint2;

        CyUSB.CyBulkEndPoint outEndpoint1;

        

        public BioCAM(CyUSB.CyUSBDevice cyUSBDev) {
            // A null device is rejected with NullReferenceException before any endpoint lookup
            // would dereference it.
            if (cyUSBDev == null) {
                throw new NullReferenceException();
            }

            this.cyUSBDev = cyUSBDev;

            // Addresses 0x01 and 0x02 have the USB direction bit clear, so both are host-to-device
            // endpoints; each gets a TimeOut of 1000 before any transfer is made.
            this.outEndpoint1 = this.cyUSBDev.EndPointOf(0x1) as CyUSB.CyBulkEndPoint;
            this.outEndpoint1.TimeOut = 1000;
            this.outEndpoint2 = this.cyUSBDev.EndPointOf(0x2) as CyUSB.CyBulkEndPoint;
            this.outEndpoint2.TimeOut = 1000;
        }



        /// <summary>
        /// USBデバイスの接続状態
        /// </summary>
        public bool IsAttached {
            get {
                // Reading DeviceHandle is the only probe, and any exception it throws counts as
                // detached.
                try {
                    var tmp = this.cyUSBDev.DeviceHandle;
                    return true;
                }
                catch (Exception) { return false; }
            }
        }


        /// <summary>
        /// USB DeviceのハンドルのSafeHandle
        /// </summary>
        internal IntPtr SafeHandle {
            get { return this.cyUSBDev.DeviceHandle; }
        }


        /// <summary>
        /// USBデバイスにbyteデータバイナリを送信する
        /// </summary>
        /// <param name="data">送信データ</param>
        /// <param name="endPoint">エンドポイント</param>
        /// <returns>正常に送信できたか否か</returns>
        public bool TransferData(byte[] data, EndPoint endPoint) {
            return this.TransferDataInternal(data, endPoint, CancellationToken.None, null);
        }

        /// <summary>
        /// USBデバイスにbyteデータバイナリを送信する(非同期)
        /// </summary>
        /// <param name="data">送信データ</param>
        /// <param name="endPoint">エンドポイント</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <param name="progress">プログレス</param>
        /// <returns>正常に送信できたか否か</returns>
        public async Task<bool> TransferDataAsync(byte[] data, EndPoint endPoint, CancellationToken cancellationToken, IProgress<int> progress) {
            // The token goes both to Task.Run and to the loop, so a cancel before the task starts
            // gives a canceled task, and a later cancel is seen at the next chunk boundary.
            return await Task.Run(() => this.TransferDataInternal(data, endPoint, cancellationToken, progress), cancellationToken);
        }


        private bool TransferDataInternal(byte[] data, EndPoint endPoint, CancellationToken cancellationToken, IProgress<int> progress) {
            int cursor = 0;
            // Chunks are 64 bytes on EndPoint1 and 512 bytes on EndPoint2. An empty array skips
            // the loop, reports no progress and returns true.
            byte[] buffer = endPoint == EndPoint.EndPoint1 ? new byte[XFERSIZE_1]
                : new byte[XFERSIZE_2];
            int transferSize = buffer.Length;
            bool result = true;


            while (result && cursor < data.Length) {
                cancellationToken.ThrowIfCancellationRequested();

                // Only the last chunk can be shorter, so it gets a right-sized buffer; for
                // example, 1200 bytes on EndPoint2 go out as 512, 512 and 176.
                if (cursor + buffer.Length > data.Length) {
                    buffer = new byte[data.Length - cursor];
                    transferSize = buffer.Length;
                }

                Array.Copy(data, cursor, buffer, 0, buffer.Length);
                cursor += buffer.Length;

                result = endPoint == EndPoint.EndPoint1
                    ? this.outEndpoint1.XferData(ref buffer, ref transferSize)
                    : this.outEndpoint2.XferData(ref buffer, ref transferSize);

                // XferData sets transferSize to the count actually sent, and a failed call or a
                // short send throws instead of returning false.
                if (result == false || transferSize != buffer.Length) { throw new Exception(); }


                // Progress is the cumulative percent, truncated: for the 1200-byte case it reports
                // 42, 85, then 100.
                if (progress != null) { progress.Report((int)((cursor / (double)data.Length) * 100)); }

            }

            if (result == false) { new TimeoutException(); }
            return true;

        }



        /// <summary>
        /// Only the CyUSB device is disposed; the endpoint fields are left as they are.
        /// </summary>
        public void Dispose() {
            this.cyUSBDev.Dispose();
        }
    }
}
