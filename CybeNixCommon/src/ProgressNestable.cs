using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;

namespace CybeNix.Common
{
    /// <summary>
    /// Provides ability to track progress with nested methods.
    /// <para>If a share is set with SetNextShare, the reported progress is scaled by that share and added to the progress reached before.</para>
    /// </summary>
    /// <typeparam name="T">The type of progress provided, colud be a primitive type.</typeparam>
    public class ProgressNestable<T> : IProgressNestable<T>, IProgress<T> where T : struct
    {
        #region Constructors
        /// <summary>
        /// Standard constructor
        /// </summary>
        public ProgressNestable()
        {
            // Without a current context, a plain SynchronizationContext posts callbacks to the
            // thread pool.
            context = SynchronizationContext.Current ?? new SynchronizationContext();
            invokePostCallback = new SendOrPostCallback(invokeProgressChanged);
        }
        /// <summary>
        /// Constructor with handler added as ProgressChanged
        /// </summary>
        public ProgressNestable(Action<T> handler) : this()
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            this.handler = handler;
        }
        /// <summary>
        /// A nested instance shares the parent's context and delegates, so its reports reach the
        /// same handlers.
        /// </summary>
        private ProgressNestable(ProgressNestable<T> parent)
        {
            this.parent = parent;
            context = parent.context;
            invokePostCallback = parent.invokePostCallback;
            handler = parent.handler;
            // Only handlers subscribed before GetNested is first called are copied; later
            // subscriptions on the parent do not reach the child.
            multicast = parent.multicast;
        }
        #endregion
        #region Invoke
        private void invokeProgressChanged(object state)
        {
            // Handlers read local copies so a concurrent unsubscribe cannot null them between
            // check and call.
            T v = (T)state;
            var handler = this.handler;
            var multicast = this.multicast;
            if (handler != null) handler(v);
            if (multicast != null) multicast(this, v);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Protected method that passes progress to ProgressNestable's delegate.
        /// <para>In most of the cases Report method is desired, rather then this one.</para>
        /// </summary>
        /// <param name="value">The progress value. Should be in range 0 - 100.</param>
        protected void OnReport(T value)
        {
            var handler = this.handler;
            var multicast = this.multicast;
            // Skips the post entirely when nobody listens.
            if (handler == null && multicast == null) return;
            // Post is asynchronous, so handlers may run after Report has returned and in a
            // different order than the reports were made.
            context.Post(invokePostCallback, value);
        }
        /// <summary>
        /// Reports progress, scaled by the current share and by the width given by the parent.
        /// </summary>
        /// <param name="value">The progress value. Should be in range 0 - 100.</param>
        public void Report(T value)
        {
            // shareNext is 1 until SetNextShare is called, so by default the value is unchanged.
            value = (T)GenericMathProvider.Multiply(value, shareNext);
            // A non-default shareBase means an earlier share finished; the new share is stacked on
            // top of it.
            if (!EqualityComparer<T>.Default.Equals(shareBase, default(T)))
            {
                if (parent != null)
                    value = GenericMathExtensions.Multiply(value, parent.width);
                value = GenericMathExtensions.Add(value, shareBase);
            }
            else if (parent != null)
            {
                // Without a share, a nested report is mapped into the parent's slot: parent's last
                // value plus value scaled by the parent's width.
                value = GenericMathExtensions.Add(parent.lastValue, GenericMathExtensions.Multiply(value, parent.width));
            }
            // Stored so later shares and children can build on the last reported position.
            lastValue = value;
            OnReport(value);
        }
        /// <summary>
        /// Grants nested ProgressNestable.
        /// <para>Should be used to pass it for nested methods.</para>
        /// </summary>
        /// <param name="factor">Defines how much wide will this be in the current one</param>
        public IProgressNestable<T> GetNested(T factor)
        {
            // Only the first call creates the child and sets the width; later calls return the
            // same child and ignore factor.
            if (nested == null)
            {
                nested = new ProgressNestable<T>(this);
                width = factor;
                // Widths multiply down the chain, so a child of a child gets the product of both
                // factors.
                if (parent != null) width = GenericMathExtensions.Multiply(width, parent.width);
            }
            return nested;
        }
        /// <summary>
        /// Sets share of progress to be reported on next Report method
        /// </summary>
        /// <param name="share">The share in range 0 - 100</param>
        public void SetNextShare(int share)
        {
            // Shares must sum to at most 100; a value of 100, or a previous total that reached
            // 100, starts over instead of throwing.
            if (share < 0 || (share != 100 && shareLimit != 100 && share + shareLimit > 100)) throw new ArgumentException("Invalid share value. Share value should be comprised in the range [0 100] and together with previous set values should not overcome 100.");
            // 100 means "whole range", so earlier shares are cleared.
            if (share == 100 || shareLimit == 100) ResetSharing();
            if (share == 100) return;
            shareLimit += share;
            // Only after a share was already active is the reached progress kept as the new base.
            if (shareNext != 1d)
            {
                shareBase = lastValue;
            }
            // Example: share 25 gives shareNext 0.25, so a later Report(100) becomes 25 plus
            // shareBase.
            shareNext = GenericMathProvider.Divide(share, 100d);
        }
        /// <summary>
        /// Clears the shares set with <see cref="SetNextShare(int)"/>.
        /// </summary>
        public void ResetSharing()
        {
            // 1 means reports pass through unscaled.
            shareNext = 1d;
            shareBase = default(T);
            shareLimit = 0;
        }
        #endregion
        #region IProgressNestable Methods
        IProgressNestable<T> IProgressNestable<T>.GetNested(T factor)
        {
            return GetNested(factor);
        }

        void IProgressNestable<T>.SetNextShare(int share)
        {
            SetNextShare(share);
        }

        void IProgressNestable<T>.ResetSharing()
        {
            ResetSharing();
        }
        #endregion

        #region IProgress Methods
        void IProgress<T>.Report(T value)
        {
            Report(value);
        }
        #endregion

        #region ProgressChanged handler
        /// <inheritdoc/>
        /// <remarks>It doesn't replace or remove the value assigned in constructor, if it was used.</remarks>
        public event EventHandler<T> ProgressChanged
        {
            add
            {
                EventHandler<T> currentHandler = multicast;
                EventHandler<T> priorHandler;
                do
                {
                    priorHandler = currentHandler;
                    EventHandler<T> newHandler = (EventHandler<T>)Delegate.Combine(priorHandler, value);
                    // Lock-free add: retries until no other thread changed multicast between read
                    // and swap.
                    currentHandler = Interlocked.CompareExchange(ref multicast, newHandler, priorHandler);
                }
                while (currentHandler != priorHandler);
            }
            remove
            {
                EventHandler<T> currentHandler = multicast;
                EventHandler<T> priorHandler;
                do
                {
                    priorHandler = currentHandler;
                    EventHandler<T> newHandler = (EventHandler<T>)Delegate.Remove(priorHandler, value);
                    // Lock-free remove using the same compare-and-swap retry as add.
                    currentHandler = Interlocked.CompareExchange(ref multicast, newHandler, priorHandler);
                }
                while (currentHandler != priorHandler);
            }
        }
        #endregion
        #region Fields
        #region Share Fields
        /// <summary>
        /// dynamic so that double shares can be multiplied with any numeric T at run time.
        /// </summary>
        private dynamic shareNext = 1d;
        private T shareBase = default(T);
        /// <summary>
        /// Running total of shares set since the last reset, kept within 0 to 100.
        /// </summary>
        private int shareLimit;
        #endregion
        #region Width Field
        private T width;
        #endregion
        #region LastValue Field
        private T lastValue = default(T);
        #endregion
        #region Parent Field
        private ProgressNestable<T> parent;
        #endregion
        #region Nested Field
        private ProgressNestable<T> nested;
        #endregion
        #region Delegates
        private readonly Action<T> handler;
        private readonly SendOrPostCallback invokePostCallback;
        private readonly SynchronizationContext context;
        private EventHandler<T> multicast;
        #endregion
        #endregion
    }
}
