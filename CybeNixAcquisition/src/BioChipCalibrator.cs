/*
 * Tracks the saturation of a chip's reference pixels from incoming frames and, on request, sweeps
 * the camera's reference offset to find the offset with the lowest saturation. SendData hands each
 * frame to the Run task through _dataReceivedEvent. Run skips frames after any offset change,
 * feeds each remaining frame's saturation into two bounded queues and signals _readEndEvent. The
 * sweep task started by StartCalibration waits on that signal, averages windows of values, steps
 * the offset down from about 0, and at the end fits a parabola to the recorded points. Initialize
 * must come before Enable, Disable stops both tasks, and results arrive through events raised on
 * the worker tasks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using CybeNix.Common;
using CybeNix.DataProcessing;

namespace CybeNix.Acquisition
{
    public partial class BioChipCalibrator : IDisposable
    {
        public static class NativeCalls
        {
            [DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
            public static extern bool AllocConsole();

            [DllImport("kernel32.dll", EntryPoint = "AttachConsole")]
            public static extern bool AttachConsole(Int32 pid);

            [DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
            public static extern bool FreeConsole();
        }

        const bool AIM_PROFESSIONAL = true;
        const int FREQ_DIVIDER = 0;
        const int WAIT_NB_SAMPLES = 5;     // wait till read reference signal before calibrate
        const int MEDIAN_NB_SAMPLES = 50;  // number of sample to consider to compute a sample value

        const int SATURATED_COUNTER = 5;   // number of sample to consider for counting a saturation signal
        const double MAX_SATURATED = 0.5;

        const double MID_SATURATED = 700;  // value between 0% and 100% counting saturation
        const int MID_SATURATED_REACH_COUNTER = 5; // number of sample to consider chip is between 0% and 100% 

        const double START_VALUE = -100;
        /// <summary>
        /// The sweep moves the offset in OFFSET_STEP units within [OFFSET_MIN, OFFSET_MAX], and
        /// SetOffset sleeps OFFSET_STEP_WAIT milliseconds between steps.
        /// </summary>
        public const double OFFSET_MAX = 0.0;
        public const double OFFSET_MIN = -600.0;
        const double OFFSET_STEP = 3.0;
        const int OFFSET_STEP_WAIT = 3;

        /// <summary>
        /// Pairs an offset with the windowed average saturation measured at it; GetMinSatPoint fits
        /// these points.
        /// </summary>
        public class SPoint
        {
            public double offset { get; set; }
            public double sat { get; set; }

            public SPoint()
            {
            }

            public SPoint(double offset, double sat)
            {
                this.offset = offset;
                this.sat = sat;
            }
        }

        #region PRIVATE FIELDS

        double _currentOffset;
        readonly object _lock = new object();

        IBioCam _bioCam;
        /// <summary>
        /// _queue holds up to MEDIAN_NB_SAMPLES saturations for the reported average, and _queueSat
        /// holds up to SATURATED_COUNTER of them for the sweep windows.
        /// </summary>
        LimitedQueue<double> _queue;
        /// <summary>
        /// Last reported average, updated only when it changes at one-decimal resolution.
        /// </summary>
        double _avgSat;

        LimitedQueue<double> _queueSat;
        Task _calibratorTask;
        AutoResetEvent _dataReceivedEvent;
        Task _pressUpDownArrowTask;
        AutoResetEvent _readEndEvent;
        bool _calibrate;
        bool _aim2;
        /// <summary>
        /// Latest frame from SendData; each call overwrites it, so Run sees only the newest frame
        /// when it wakes.
        /// </summary>
        byte[] _data;
        /// <summary>
        /// Number of frames Run still has to skip. Every offset change sets it so the reference
        /// signal can settle, and Run decrements it.
        /// </summary>
        int _waitNbSamples;

        #endregion

        #region PUBLIC ACCESSORS

        public bool Enabled { get { return _calibrate; } }

        public double CurrentAvgSat { get { return _avgSat; } }

        public double CurrentOffset { get { return _currentOffset; } internal set { _currentOffset = value; } }
        #endregion

        #region PUBLIC EVENTS + CONSTRUCTOR
        public BioChipCalibrator()
        {
            // double.MinValue means no offset has been applied yet, so Enable starts from
            // START_VALUE.
            _currentOffset = double.MinValue;
        }

        /// <summary>
        /// CalibrationCompleted carries the final offset as Result, Cancelled when the sweep was
        /// stopped, or a WarningException as Error. Both events are raised from worker tasks, not
        /// from the caller's thread.
        /// </summary>
        public event EventHandler<RunWorkerCompletedEventArgs> CalibrationCompleted;
        public event EventHandler<EventArgs<double>> AvgSaturationChanged;

        #endregion
        #region PUBLIC METHODS
        /// <summary>
        /// Must run before Enable. It stops any running worker first, then replaces the camera and
        /// starts from empty queues.
        /// </summary>
        public void Initialize(IBioCam bioCam)
        {
            Disable();
            _bioCam = bioCam;
            _queue = new LimitedQueue<double>(MEDIAN_NB_SAMPLES);
            _queueSat = new LimitedQueue<double>(SATURATED_COUNTER);
        }

        /// <summary>
        /// Does nothing when already enabled. The events are created before _calibrate is set and
        /// the task is started, so Run never waits on a null event.
        /// </summary>
        public void Enable()
        {
            if (_calibrate)
                return;

            if (_bioCam.DoesSupportFunc(Common.BioCamFunc.ProgrammableReferenceOffset))
                ApplyOffset(_currentOffset == double.MinValue ? START_VALUE : _currentOffset);

            _calibratorTask = new Task(Run);
            _dataReceivedEvent = new AutoResetEvent(false);
            _readEndEvent = new AutoResetEvent(false);
            _calibrate = true;
            _calibratorTask.Start();
        }

        /// <summary>
        /// The order matters. Clearing _calibrate and then setting _dataReceivedEvent lets Run
        /// leave its loop, so Wait returns. Setting _readEndEvent afterwards wakes a sweep blocked
        /// in PrepareCalibShortPoint, so it also sees _calibrate false and reports.
        /// </summary>
        public void Disable()
        {
            if (!_calibrate)
                return;

            _calibrate = false;
            if (_dataReceivedEvent != null)
            {
                _dataReceivedEvent.Set();
                _calibratorTask.Wait();
                _readEndEvent.Set();
                _calibratorTask = null;
                _dataReceivedEvent.Dispose();
                _dataReceivedEvent = null;
            }
            _queue.Clear();
            _queueSat.Clear();
        }
        #region Calibration Management
        /// <summary>
        /// Returns false when disabled or when the camera lacks a programmable reference offset.
        /// Otherwise it starts a new sweep and returns true without waiting for it.
        /// </summary>
        public bool StartCalibration()
        {
            if (!_calibrate)
                return false;
            if (!_bioCam.DoesSupportFunc(BioCamFunc.ProgrammableReferenceOffset))
                return false;

            lock (_lock)
            {
                // A running sweep is stopped and awaited first. The Id check skips that wait when
                // the call comes from the sweep task itself, for example from a
                // CalibrationCompleted handler, because waiting on itself would never return.
                if (_pressUpDownArrowTask != null && !_pressUpDownArrowTask.IsCompleted && Task.CurrentId != _pressUpDownArrowTask.Id)
                    CalibrationWaitEnd();
                StartCalibShortPoint();
            }
            return true;
        }

        /// <summary>
        /// Stops a running sweep without blocking: CalibrationWaitEnd runs on a pool task, so this
        /// method returns before the sweep ends, and the sweep then reports Cancelled.
        /// </summary>
        public void StopCalibration()
        {
            if (!_calibrate)
                return;

            if (_pressUpDownArrowTask != null)
            {
                lock (_lock)
                {
                    if (_pressUpDownArrowTask != null && _pressUpDownArrowTask.Status == TaskStatus.Running)
                        Task.Run(new Action(CalibrationWaitEnd));
                }
            }
        }

        /// <summary>
        /// A new _readEndEvent is created for each sweep, so no signal left from an earlier sweep
        /// reaches this one.
        /// </summary>
        void StartCalibShortPoint()
        {
            _aim2 = true;
            _pressUpDownArrowTask = new Task(PrepareCalibShortPoint);
            _readEndEvent = new AutoResetEvent(false);
            _pressUpDownArrowTask.Start();
        }

        /// <summary>
        /// Sweeps the offset downward and evaluates a window after every _queueSat.Limit signals.
        /// Five consecutive windows below MAX_SATURATED end the sweep at the current offset. Five
        /// consecutive windows below MID_SATURATED mark the chip as reached, and after that five
        /// consecutive windows at or above MID_SATURATED end it with the fitted minimum. Every
        /// other window records a point and steps down, and reaching OFFSET_MIN also ends the sweep
        /// with the fitted minimum.
        /// </summary>
        void PrepareCalibShortPoint()
        {
            // Starting from START_VALUE -100, this climbs in 3-unit steps to -1 and stops, because
            // one more step would exceed OFFSET_MAX.
            SetOffset(0);

            List<SPoint> listPoints = new List<SPoint>();
            int nReads = 0;
            int nSatFound = 0;
            bool reached = false;
            int nReachReads = 0;
            while (_calibrate && _aim2)
            {
                _readEndEvent.WaitOne();

                if (++nReads != _queueSat.Limit)
                    continue;
                nReads = 0;

                var avgSat = _queueSat.ToArray().Average();
                if (avgSat < MAX_SATURATED)
                {
                    //not enough chip light
                    if (++nSatFound == SATURATED_COUNTER)
                    {
                        OnCalibrationCompleted(new RunWorkerCompletedEventArgs(_currentOffset, null, false));
                        return;
                    }
                    // Run skips the next SATURATED_COUNTER frames without signaling, so the next
                    // window uses fresh frames.
                    _waitNbSamples = SATURATED_COUNTER;
                    continue;
                }

                nSatFound = 0;
                if (avgSat < MID_SATURATED)
                {
                    if (!reached)
                    {
                        //found value between min and max saturation
                        if (++nReachReads == MID_SATURATED_REACH_COUNTER)
                        {
                            reached = true;
                            nReachReads = 0;
                        }
                    }
                    else
                        nReachReads = 0;
                }
                else if (!reached)
                {
                    // Before the chip is reached, a high window breaks the run of mid-range
                    // windows.
                    nReachReads = 0;
                }
                else if (++nReachReads == MID_SATURATED_REACH_COUNTER)
                {
                    var offset = GetMinSatPoint(listPoints);
                    SetOffset(offset);
                    OnCalibrationCompleted(new RunWorkerCompletedEventArgs(offset, null, false));
                    return;
                }

                // The point is recorded before the move, so the window's average is paired with
                // the offset it was measured at.
                listPoints.Add(new SPoint(_currentOffset, avgSat));
                //move to next offset
                if (!ChipMoveDown())
                {
                    var min = GetMinSatPoint(listPoints);
                    SetOffset(min);
                    OnCalibrationCompleted(new RunWorkerCompletedEventArgs(min, null, false));
                    return;
                }
            }
            // The loop exits only through Disable or StopCalibration. A stopped sweep reports
            // Cancelled. A disabled sweep reports a WarningException only if the mid range was
            // never reached; otherwise it raises no event.
            if (!_aim2)
                OnCalibrationCompleted(new RunWorkerCompletedEventArgs(_currentOffset, null, true));
            else if (!reached)
                OnCalibrationCompleted(new RunWorkerCompletedEventArgs(_currentOffset, new WarningException("Impossible to calibrate the chip"), false));
            _aim2 = false;
        }

        /// <summary>
        /// Fits a quadratic to saturation against offset and returns its vertex -b/(2a), which is a
        /// minimum only when poly[2] is positive. For example, poly[1] = 60 and poly[2] = 0.1 give
        /// -60 / 0.2 = -300. Any other result falls back to the recorded point with the lowest
        /// saturation. A vertex outside the range leaves SetOffset stopped at the limit.
        /// </summary>
        double GetMinSatPoint(List<SPoint> listPoints)
        {
            var xA = listPoints.Select(e => e.offset).ToArray();
            var yA = listPoints.Select(e => e.sat).ToArray();

            var poly = Functions.Polyfit(xA, yA, 2);

            double calibratedOffset;
            if (poly.Length == 3 && poly[2] > 0)
            {
                calibratedOffset = -poly[1] / (2 * poly[2]);
            }
            else
            {
                calibratedOffset = GetMinSatPointItr(listPoints).offset;
            }
            return calibratedOffset;
        }

        /// <summary>
        /// Linear scan in which the first point wins on ties; an empty list returns the sentinel
        /// with offset 0.
        /// </summary>
        SPoint GetMinSatPointItr(List<SPoint> listPoints)
        {
            var min = new SPoint(0, double.MaxValue);
            for (int i = 0; i < listPoints.Count; i++)
            {
                if (listPoints[i].sat < min.sat)
                    min = listPoints[i];
            }
            return min;
        }

        /// <summary>
        /// Walks toward the target one OFFSET_STEP at a time and stops within one step of it or at
        /// a limit. For example, from -100 to 0 it passes -97, …, -4 and stops at -1. Each step
        /// sets _waitNbSamples, so Run skips frames while this method sleeps.
        /// </summary>
        void SetOffset(double offset)
        {
            if (offset > _currentOffset)
            {
                while (offset > _currentOffset + OFFSET_STEP)
                {
                    if (!ChipMoveUp())
                        return;
                    Thread.Sleep(OFFSET_STEP_WAIT);
                }
            }
            else
            {
                while (offset < _currentOffset - OFFSET_STEP)
                {
                    if (!ChipMoveDown())
                        return;
                    Thread.Sleep(OFFSET_STEP_WAIT);
                }
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the step would pass OFFSET_MIN: -597 can move to
        /// -600, but -600 cannot move. Otherwise both the field and the camera get the new value,
        /// and settling frames are requested.
        /// </summary>
        bool ChipMoveDown()
        {
            if (_currentOffset - OFFSET_STEP < OFFSET_MIN)
                return false;

            _bioCam.SetReferenceOffset(_currentOffset -= OFFSET_STEP);
            _waitNbSamples = WAIT_NB_SAMPLES;
            return true;
        }

        bool ChipMoveUp()
        {
            if (_currentOffset + OFFSET_STEP > OFFSET_MAX)
                return false;

            _bioCam.SetReferenceOffset(_currentOffset += OFFSET_STEP);
            _waitNbSamples = WAIT_NB_SAMPLES;
            return true;
        }

        /// <summary>
        /// Sets the offset in one jump, with no stepping or range check.
        /// </summary>
        void ApplyOffset(double offsetValue)
        {
            _currentOffset = offsetValue;
            _bioCam.SetReferenceOffset(offsetValue);
            _waitNbSamples = WAIT_NB_SAMPLES;
        }
        #endregion

        /// <summary>
        /// Worker loop fed by SendData. While _waitNbSamples is nonzero, it consumes wakes without
        /// processing or signaling. Otherwise it queues the frame's reference-pixel saturation and
        /// signals the sweep, even when no frame is present. Every MEDIAN_NB_SAMPLES processed
        /// frames, it checks the averaged value for a reportable change.
        /// </summary>
        void Run()
        {
            int waitFreqTicks = 0;
            while (_calibrate)
            {
                _dataReceivedEvent.WaitOne();

                if (_waitNbSamples != 0)
                {
                    _waitNbSamples--;
                    continue;
                }

                if (_data != null)
                {
                    var avgSat = GetRefPixelsSaturation(_data);
                    _queue.Enqueue(avgSat);
                    _queueSat.Enqueue(avgSat);

                    if (++waitFreqTicks == MEDIAN_NB_SAMPLES)
                    {
                        waitFreqTicks = 0;
                        if (CheckAvgSaturationChange(_queue.ToArray().Average()))
                            OnAvgSaturationChanged(new EventArgs<double>(_avgSat));
                    }
                }

                _readEndEvent.Set();
            }
        }


        /// <summary>
        /// Compares at one-decimal resolution. With _avgSat 12.34 (123), a new value of 12.36
        /// rounds to 124 and is reported, while 12.31 rounds to 123 and is not. Because _avgSat
        /// moves only when reported, slow drift is measured against the last reported value.
        /// </summary>
        bool CheckAvgSaturationChange(double val)
        {
            var ValI = (int)Math.Round(_avgSat * 10);
            var nextValI = (int)Math.Round(val * 10);
            if (ValI != nextValI)
            {
                _avgSat = val;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ignored while disabled. _dataReceivedEvent is an AutoResetEvent, so several calls before
        /// Run wakes cause a single wake, and only the last frame is processed.
        /// </summary>
        public void SendData(byte[] data)
        {
            if (!_calibrate)
                return;
            _data = data;
            _dataReceivedEvent.Set();
        }
        #endregion

        protected virtual void OnCalibrationCompleted(RunWorkerCompletedEventArgs e)
        {
            var handler = CalibrationCompleted;
            if (handler != null)
                handler(this, e);
        }
        protected virtual void OnAvgSaturationChanged(EventArgs<double> e)
        {
            var handler = AvgSaturationChanged;
            if (handler != null)
                handler(this, e);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #region dispose

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Disable();
            }
        }
        #endregion

        /// <summary>
        /// Clearing _aim2 ends the sweep loop after its next _readEndEvent signal. Wait then blocks
        /// until the sweep task has reported and exited.
        /// </summary>
        void CalibrationWaitEnd()
        {
            _aim2 = false;
            _pressUpDownArrowTask.Wait();
        }
    }
}
