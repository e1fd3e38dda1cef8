/*
 * Declares the progress reporting types: an IProgress that can hand out nested reporters and track
 * shares, plus delegates for a task finishing and for its progress as a count or a percentage.
 */
using System;

namespace CybeNix.Common
{
    public interface IProgressNestable<T> : IProgress<T>
    {
        IProgressNestable<T> GetNested(T factor);
        void ResetSharing();
        void SetNextShare(int share);
    }

    public delegate void TaskFinishedEventHandler(object sender);

    public delegate void TaskProgressChangedEventHandler(object sender, long progress);

    public delegate void TaskProgressPercentageChangedEventHandler(object sender, int progressPercentage);
}
