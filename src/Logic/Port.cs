/*
 * Tracks requests by id, each with its own 500 ms timer, and raises ResponseTimeout with that id
 * when the timer fires before the entry is removed. Subclasses call AddTimer after sending,
 * RemoveTimer when a reply for that id arrives and ClearTimers on shutdown. These three methods
 * and the timer callback all change the shared list under a lock on it, so whichever of reply or
 * expiry takes the entry first decides the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;

namespace MediaConverterPCApp.Logic
{
    public abstract class Port : ModelBase
    {
        public event EventHandler<int> ResponseTimeout;
        /// <summary>
        /// Id and timer pairs; duplicate ids may coexist, and every lookup acts on the first match
        /// only.
        /// </summary>
        protected List<KeyValuePair<int, Timer>> resTimeout;

        protected Port()
        {
            resTimeout = new List<KeyValuePair<int, Timer>>();
        }

        protected void AddTimer(int id)
        {
            // The timer auto-resets, but its first Elapsed disposes and removes the entry, so at
            // most one timeout is reported per entry.
            Timer t = new Timer(500);
            t.Elapsed += T_Elapsed;
            t.Start();
            lock (resTimeout)
            {
                resTimeout.Add(new KeyValuePair<int, Timer>(id, t));
            }
        }

        protected void RemoveTimer(int id)
        {
            lock (resTimeout)
            {
                KeyValuePair<int, Timer> timer = resTimeout.FirstOrDefault(x => x.Key == id);
                // The default pair has id 0 and a null timer, so this test fails only when nothing
                // matched; a real entry with id 0 still passes because its timer is not null.
                if (!timer.Equals(default(KeyValuePair<int, Timer>)))
                {
                    timer.Value?.Dispose();
                    resTimeout.Remove(timer);
                }
            }
        }

        protected void ClearTimers()
        {
            lock (resTimeout)
            {
                foreach (var timer in resTimeout)
                {
                    timer.Value?.Dispose();
                }

                resTimeout.Clear();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread while the receive thread also removes entries, so the list
        /// is changed under its lock; exceptions are swallowed.
        /// </summary>
        private void T_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (resTimeout)
                {
                    var item = resTimeout.FirstOrDefault((x) => x.Value == sender as Timer);

                    // A timer no longer in the list (already removed or cleared) is not reported.
                    if (item.Value == null)
                    {
                        return;
                    }

                    if (!item.Equals(default(KeyValuePair<int, Timer>)) && resTimeout.Count > 0)
                    {
                        item.Value?.Dispose();
                        resTimeout.Remove(item);
                        // Raised while the lock is held, so no other thread can add or remove
                        // timers until the handlers return.
                        ResponseTimeout?.Invoke(this, item.Key);
                    }
                }
            }
            catch
            {
            }
        }

    }
}
