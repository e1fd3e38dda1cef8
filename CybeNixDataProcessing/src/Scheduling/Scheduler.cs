/*
 * Orders the runs of worker threads along a leader-follower tree. Each follower owns a gate (a
 * ChainStep) that it waits on in RequestToStart and that its leader opens in SignalCompletion, and
 * each run of a worker is one RequestToStart followed by one SignalCompletion. Followers placed
 * with a positive period are minor workers that run once per period completions of their leader
 * and lead no one. Workers on separate branches can be paired to meet at a two-party barrier
 * before they complete. One lock guards all shared dictionaries and is let go only around blocking
 * waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CybeNix.DataProcessing.Scheduling
{
    /// <summary>
    /// Carries only a name and does not override equality, so the scheduler's dictionaries tell
    /// workers apart by reference.
    /// </summary>
    public class SWorker
    {
        string name;

        public SWorker(string name)
        {
            this.name = name;
        }
    }
}

/// <summary>
/// Gate a follower waits on before each run: Signal is called on each completion of its leader,
/// Removal opens it when the worker is removed or the scheduler stops, and Reset rearms it after
/// the worker's own run.
/// </summary>
abstract class ChainStep
{ 
    public abstract void Await();
    public abstract void Removal();
    public abstract void Signal();
    public abstract void Reset();
}

/// <summary>
/// Gate for minor workers. Example with period 3: three Signal calls take the count 3, 2, 1, 0,
/// Await returns, and the worker's own SignalCompletion calls Reset to bring it back to 3.
/// </summary>
class CountdownChainStep : ChainStep
{
    CountdownEvent countdown;

    public CountdownChainStep(int period)
    {
        countdown = new CountdownEvent(period);
    }

    public override void Await()
    {
        countdown.Wait();
    }

    public override void Signal()
    {
        // CountdownEvent.Signal throws on a count already at zero, so leader completions that
        // arrive while the gate is open are dropped and do not count toward the next period.
        if (!countdown.IsSet)
            countdown.Signal();
    }

    public override void Reset()
    {
        countdown.Reset();
    }

    public override void Removal()
    {
        // Signals the whole remaining count at once so any waiter is released; the gate stays open
        // until the next Reset.
        if (!countdown.IsSet)
            countdown.Signal(countdown.CurrentCount);
    }
}

/// <summary>
/// Gate for regular followers: one Set lets one Await through, and several Sets before a wait merge
/// into a single run, since the event holds only one signal.
/// </summary>
class SignalChainStep : ChainStep
{
    AutoResetEvent signal;

    public SignalChainStep()
    {
        signal = new AutoResetEvent(false);
    }

    public override void Await()
    {
        signal.WaitOne();
    }

    public override void Signal()
    {
        signal.Set();
    }

    public override void Removal()
    {
        signal.Set();
    }

    /// <summary>
    /// Nothing to rearm: the auto-reset event closes itself when Await consumes the signal.
    /// </summary>
    public override void Reset()
    {

    }
}

namespace CybeNix.DataProcessing.Scheduling
{
    public class Scheduler
    {
        /// <summary>
        /// Root of the chain; it has a gate only if it was later placed after another worker, which
        /// closes a loop.
        /// </summary>
        SWorker firstLeader;
        /// <summary>
        /// True until the first leader's first RequestToStart, so that very first run starts
        /// without waiting on a gate.
        /// </summary>
        bool headOfChain;
        /// <summary>
        /// Leader to followers. Only the first leader and workers placed with a period of zero or
        /// less are keys, so only they can lead.
        /// </summary>
        Dictionary<SWorker, List<SWorker>> chain;
        /// <summary>
        /// Each follower's gate; apart from the first leader, a worker is in the chain exactly when
        /// it has an entry here.
        /// </summary>
        Dictionary<SWorker, ChainStep> timeConstraints;
        /// <summary>
        /// True between a worker's RequestToStart and its SignalCompletion; rejects out-of-order
        /// calls and tells StopScheduler which workers may be blocked.
        /// </summary>
        Dictionary<SWorker, bool> startRequests;

        Dictionary<Tuple<SWorker, SWorker>,
            Tuple<Barrier, CancellationTokenSource> > rendezvous;

        /// <summary>
        /// For each paired worker, whether it has already met its partner in the current run;
        /// RequestToStart clears it.
        /// </summary>
        Dictionary<SWorker, bool> rendezvousSignals;

        /// <summary>
        /// off makes request, completion and rendezvous calls return at once; disposed marks that
        /// the dictionaries have been nulled.
        /// </summary>
        bool off, disposed;

        public Scheduler(SWorker firstLeader)
        {
            Initialize(firstLeader);
        }

        /// <summary>
        /// Resets to an empty chain holding only firstLeader and clears off and disposed, so a
        /// disposed instance can be used again. Locking works even from the constructor, because
        /// the resourceLock field initializer runs before any constructor body.
        /// </summary>
        public void Initialize(SWorker firstLeader)
        {
            lock (resourceLock)
            {
                this.firstLeader = firstLeader;
                this.headOfChain = true;
                this.chain = new Dictionary<SWorker, List<SWorker>>();
                this.chain[firstLeader] = new List<SWorker>();
                this.timeConstraints = new Dictionary<SWorker, ChainStep>();
                this.startRequests = new Dictionary<SWorker, bool>();
                this.rendezvous = new Dictionary<Tuple<SWorker, SWorker>, Tuple<Barrier, CancellationTokenSource>>();
                this.rendezvousSignals = new Dictionary<SWorker, bool>();

                this.disposed = false;
                this.off = false;
            }
        }

        object resourceLock = new object();

        public void PlaceAfter(SWorker leader, SWorker follower, int period = 0)
        {
            lock (resourceLock)
            {
                if (!chain.ContainsKey(leader))
                    throw new KeyNotFoundException("The given leader does not exist in the chain.");
                // A worker can own only one gate, so it can sit under only one leader.
                if (timeConstraints.ContainsKey(follower))
                    throw new InvalidOperationException("The given follower already exists in the chain.");
                if (follower == firstLeader && period > 0)
                    throw new InvalidOperationException("The first leader cannot be a minor work.");

                // A period of zero or less gives a one-shot signal gate; a positive period gives a
                // countdown of that many leader completions.
                if (period <= 0)
                    timeConstraints[follower] = new SignalChainStep();
                else
                    timeConstraints[follower] = new CountdownChainStep(period);

                chain[leader].Add(follower);

                // The first leader already has a followers list, so only new regular workers get
                // one here; placing the first leader itself with period zero closes a loop.
                if ( period <= 0 && follower != firstLeader)
                    chain[follower] = new List<SWorker>();

            }
        }

        /// <summary>
        /// Detaches follower from its current leader and appends it to newLeader's list; the gate,
        /// with any count left on it, is kept.
        /// </summary>
        public void MoveAfter(SWorker newLeader, SWorker follower)
        {
            lock (resourceLock)
            {
                if (!chain.ContainsKey(newLeader))
                    throw new KeyNotFoundException("The given leader does not exist in the chain.");
                if (!timeConstraints.ContainsKey(follower))
                    throw new KeyNotFoundException("The given follower does not exist in the chain.");

                var leader = FindLeader(follower);
                chain[leader].Remove(follower);
                chain[newLeader].Add(follower);
            }
        }

        /// <summary>
        /// Example: with A to [B, C], InsertAfter(A, X) gives A to [X] and X to [B, C]. The nested
        /// lock taken by PlaceAfter is fine because Monitor locks are re-entrant.
        /// </summary>
        public void InsertAfter(SWorker leader, SWorker newLeaderToInsert)
        {
            lock (resourceLock)
            {
                if (!chain.ContainsKey(leader))
                    throw new KeyNotFoundException("The given leader does not exist in the chain.");

                // Runs first so the inserted worker has its own followers list to receive the old
                // ones.
                PlaceAfter(leader, newLeaderToInsert, 0);
                var oldFollowers = chain[leader].ToArray();
                for (int i = 0; i < oldFollowers.Length; i++)
                {
                    // The inserted worker is now in leader's list as well and has to stay there.
                    if (oldFollowers[i] != newLeaderToInsert) {
                        chain[leader].Remove(oldFollowers[i]);
                        chain[newLeaderToInsert].Add(oldFollowers[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Example: A to [B] becomes A to [X] and X to [B]. PlaceAfter runs first so X is a leader
        /// when MoveAfter looks it up.
        /// </summary>
        public void InsertBetween(SWorker leader, SWorker workerToInsert, SWorker follower)
        {
            lock (resourceLock)
            {
                PlaceAfter(leader, workerToInsert, 0);
                MoveAfter(workerToInsert, follower);
            }
        }

        /// <summary>
        /// Removing the first leader disposes the whole scheduler and returns true. Returns false
        /// after disposal or for a worker that is not in the chain.
        /// </summary>
        public bool Remove(SWorker worker)
        {
            lock (resourceLock)
            {
                if (disposed)
                    return false;

                if (worker == firstLeader)
                {
                    Dispose();
                    return true;
                }
                if (chain.ContainsKey(worker))
                {
                    var leader = FindLeader(worker);

                    // Add followers of removed leader to its leader
                    chain[leader].AddRange(chain[worker]);

                    // Remove related synchronization variables if exist
                    if (ExistRendezvousFor(worker))
                        RemoveRendezvousFor(worker);

                    // Unlock time constraint and remove
                    timeConstraints[worker].Removal();
                    chain[leader].Remove(worker);
                    chain.Remove(worker);
                    timeConstraints.Remove(worker);
                    return true;
                }
                if (timeConstraints.ContainsKey(worker))
                {
                    // Remove related synchronization variables if exist
                    if (ExistRendezvousFor(worker))
                        RemoveRendezvousFor(worker);

                    // Unlock time constraint and remove
                    timeConstraints[worker].Removal();
                    // A minor worker has no followers list, so there is nothing to hand on to its
                    // leader.
                    var leader = FindLeader(worker);
                    chain[leader].Remove(worker);
                    timeConstraints.Remove(worker);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Pairs two workers so each waits for the other inside SignalCompletion. Example: with
        /// first to [A, B] and A to [C], C and B can be paired, but C and A cannot, because A leads
        /// C.
        /// </summary>
        public void SetRendezvousFor(SWorker follower1, SWorker follower2)
        {
            lock (resourceLock)
            {
                if (!timeConstraints.ContainsKey(follower1) || !timeConstraints.ContainsKey(follower2))
                    throw new KeyNotFoundException("The given follower does not exist in the chain.");
                if (follower1 == firstLeader || follower2 == firstLeader)
                    throw new InvalidOperationException("The followers cannot be the first leader.");
                if (ExistFollowersOrder(follower1, follower2) || ExistFollowersOrder(follower2, follower1))
                    throw new InvalidOperationException("The followers must belong to two different branches of the cahin.");

                // SignalAndWait on a two-party barrier returns only once both workers have
                // arrived; both flags start false, so each attends on its next completion.
                rendezvous[Tuple.Create(follower1, follower2)]
                    = Tuple.Create(new Barrier(2), new CancellationTokenSource());

                rendezvousSignals[follower1] = false;
                rendezvousSignals[follower2] = false;
            }
        }

        /// <summary>
        /// Cancels every pairing that includes follower, which makes either member blocked at the
        /// barrier throw OperationCanceledException, and drops both members' flags. Returns whether
        /// any pairing was found.
        /// </summary>
        public bool RemoveRendezvousFor(SWorker follower)
        {
            lock (resourceLock)
            {
                if (disposed)
                    return false;

                bool exist = false;
                // Matches are collected first because the dictionary cannot be changed while its
                // keys are enumerated.
                var pairToRemove = new List<Tuple<SWorker, SWorker>>(2);
                foreach(var pair in rendezvous.Keys) 
                    if (pair.Item1 == follower || pair.Item2 == follower) {
                        pairToRemove.Add(pair);
                        exist = true;
                    }

                for (int i = 0; i < pairToRemove.Count; i++)
                {
                    rendezvous[pairToRemove[i]].Item2.Cancel();
                    rendezvous.Remove(pairToRemove[i]);
                    rendezvousSignals.Remove(pairToRemove[i].Item1);
                    rendezvousSignals.Remove(pairToRemove[i].Item2);
                }

                return exist;

            }
        }

        /// <summary>
        /// Same cancellation as RemoveRendezvousFor, applied to every pair; the key snapshot allows
        /// removal inside the loop.
        /// </summary>
        public void RemoveAllRendezvous()
        {
            lock (resourceLock)
            {
                if (disposed)
                    return;

                var pairs = rendezvous.Keys.ToArray();
                for (int i = 0; i < pairs.Length; i++)
                {
                    rendezvous[pairs[i]].Item2.Cancel();
                    rendezvous.Remove(pairs[i]);
                    rendezvousSignals.Remove(pairs[i].Item1);
                    rendezvousSignals.Remove(pairs[i].Item2);
                }
            }
        }

        /// <summary>
        /// Meets the partner of each pairing that includes follower, once per run: the flag is set
        /// after a meeting, so a later call in the same run skips. A worker with no flag entry
        /// returns at once.
        /// </summary>
        public void AttendTheRendezvous(SWorker follower)
        {
            lock (resourceLock)
            {
                if (off)
                    return;
                if (disposed)
                    throw new ObjectDisposedException("scheduler");
                if (rendezvousSignals.ContainsKey(follower))
                {
                    if (!rendezvousSignals[follower])
                    {
                        // Leaves resourceLock around SignalAndWait so the partner can enter and
                        // reach the barrier. A snapshot of the keys is enumerated, and the lock
                        // is taken again before the enumeration continues.
                        foreach (var pair in rendezvous.Keys.ToArray())
                            if (pair.Item1 == follower || pair.Item2 == follower)
                            {
                                // Checked before touching the dictionaries, because Dispose may
                                // have nulled them while the lock was let go.
                                if (disposed)
                                    return;
                                // The pair may have been removed, by the partner's removal or by
                                // RemoveRendezvousFor, during an earlier wait.
                                if (!rendezvous.ContainsKey(pair))
                                    continue;
                                var meeting = rendezvous[pair];
                                Monitor.Exit(resourceLock);
                                try
                                {
                                    // Blocks until the partner reaches the same barrier or the
                                    // pair's token is cancelled.
                                    meeting.Item1.SignalAndWait(meeting.Item2.Token);
                                }
                                catch (OperationCanceledException)
                                {
                                    // Taken again before returning so the enclosing lock
                                    // statement's release stays balanced; releasing a monitor that
                                    // is not held would throw SynchronizationLockException.
                                    Monitor.Enter(resourceLock);
                                    return;
                                }
                                Monitor.Enter(resourceLock);
                                if (disposed || !rendezvousSignals.ContainsKey(follower))
                                    return;
                                rendezvousSignals[follower] = true;
                            }
                    }
                }
            }
        }

        public bool ExistRendezvousFor(SWorker follower)
        {
            lock (resourceLock)
            {
                if (disposed)
                    return false;

                foreach (var pair in rendezvous.Keys)
                    if (pair.Item1 == follower || pair.Item2 == follower)
                        return true;

                return false;
            }
        }

        /// <summary>
        /// Stops the scheduler first so blocked workers wake, then nulls every collection. Since
        /// off stays true, later RequestToStart, SignalCompletion and AttendTheRendezvous calls
        /// return silently instead of throwing, until Initialize runs again.
        /// </summary>
        public void Dispose()
        {
            StopScheduler();
            lock (resourceLock)
            {
                firstLeader = null;
                chain = null;
                timeConstraints = null;
                startRequests = null;
                rendezvous = null;
                rendezvousSignals = null;
                disposed = true;
            }
        }

        public bool IsScheduled(SWorker worker)
        {
            lock (resourceLock)
                return !disposed && (timeConstraints.ContainsKey(worker) || firstLeader == worker);
        }

        /// <summary>
        /// Marks the worker as running, then waits on its gate outside the lock so leaders can
        /// still signal it. Example: with A to [B], B blocks here until A calls SignalCompletion.
        /// </summary>
        public void RequestToStart(SWorker worker)
        {
            ChainStep timeConstraint;
            lock (resourceLock)
            {
                if (off)
                    return;
                if (disposed)
                    throw new ObjectDisposedException("scheduler");
                if (startRequests.ContainsKey(worker) && startRequests[worker])
                    throw new InvalidOperationException("The worker must signal completion before requesting again to start.");

                // Set before the first-leader shortcut so that its later SignalCompletion is
                // accepted.
                startRequests[worker] = true;
                if (worker == firstLeader)
                {
                    // The first call always passes; later calls wait only if a loop gave the first
                    // leader a gate.
                    if (headOfChain || !timeConstraints.ContainsKey(worker))
                    {
                        headOfChain = false;
                        return;
                    }
                }
                if (!timeConstraints.ContainsKey(worker) && worker != firstLeader)
                    throw new KeyNotFoundException("The given worker does not exist in the chain.");

                // Cleared so this run meets its rendezvous partner again.
                if (rendezvousSignals.ContainsKey(worker))
                    rendezvousSignals[worker] = false;

                timeConstraint = timeConstraints[worker];
            }
            timeConstraint.Await();
        }

        /// <summary>
        /// Meets any rendezvous partner first, outside this method's lock, since
        /// AttendTheRendezvous takes the lock itself and may block.
        /// </summary>
        public void SignalCompletion(SWorker worker)
        {
            AttendTheRendezvous(worker);
            lock (resourceLock)
            {
                if (off)
                    return;
                if (disposed)
                    throw new ObjectDisposedException("scheduler");
                if (!startRequests.ContainsKey(worker) || !startRequests[worker])
                    throw new InvalidOperationException("The worker must request to start before signalling completion.");

                startRequests[worker] = false;
                // Each follower's gate is signalled: a regular follower may start once more, and a
                // minor worker's count drops by one.
                if (chain.ContainsKey(worker))
                {
                    var followers = chain[worker];
                    for (int i = 0; i < followers.Count; i++)
                        timeConstraints[followers[i]].Signal();
                }
                else
                    if (timeConstraints.ContainsKey(worker))
                {
                    // A minor worker rearms its own countdown, so it waits a full period of leader
                    // completions before its next run.
                    timeConstraints[worker].Reset();
                }
            }
        }

        /// <summary>
        /// True when b is below a in the chain, searched depth-first through a's followers. The
        /// first leader counts as above everyone and is skipped in the recursion, so an edge
        /// closing a loop back to it cannot recurse forever.
        /// </summary>
        bool ExistFollowersOrder(SWorker a, SWorker b)
        {
            lock (resourceLock)
            {
                if (!timeConstraints.ContainsKey(b))
                    throw new KeyNotFoundException("The given follower does not exist in the chain.");

                if (a == firstLeader)
                    return true;
                if (!chain.ContainsKey(a))
                    return false;
                if (chain[a].Contains(b))
                    return true;

                for (int i = 0; i < chain[a].Count; i++)
                    if (chain[a][i] != firstLeader)
                        if (ExistFollowersOrder(chain[a][i], b))
                            return true;

                return false;
            }
        }

        /// <summary>
        /// Does nothing once disposed. Only workers with a pending start request get their gate
        /// opened, which wakes threads blocked in RequestToStart; gates of idle workers are left as
        /// they are.
        /// </summary>
        private void StopScheduler()
        {
            lock (resourceLock)
            {
                if (disposed)
                    return;
                // Cancel rendezvous
                RemoveAllRendezvous();
                // Raise a flag to avoid awaiting signals
                off = true;
                // Unlock time constraints suspending requests
                foreach (var worker in timeConstraints.Keys)
                    if (startRequests.ContainsKey(worker) && startRequests[worker])
                        timeConstraints[worker].Removal();
            }
        }

        /// <summary>
        /// Linear search over all leaders for the list that holds worker. Throws ArgumentException
        /// for a worker without a gate, which includes the first leader unless it closes a loop.
        /// </summary>
        SWorker FindLeader(SWorker worker)
        {
            lock (resourceLock)
            {
                if (!timeConstraints.ContainsKey(worker))
                    throw new ArgumentException("The given worker does not exist in the chain.");

                foreach (var leader in chain.Keys)
                    if (chain[leader].Contains(worker))
                        return leader;

                return null;
            }
        }
    }
}
