using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelleVel.Tests
{
    /// <summary>One UI thread for every test, as Excel has one; modal windows are answered from a timer.</summary>
    public static class Ui
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Exception unhandled; // what the message loop caught, as Excel would have crashed on it

        static Ui()
        {
            var t = new Thread(() =>
            {
                Application.ThreadException += (s, e) => unhandled = e.Exception;
                foreach (var a in queue.GetConsumingEnumerable()) a();
            });
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        public static void Run(Action body)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    unhandled = null;
                    try { body(); if (unhandled != null) throw unhandled; } catch (Exception e) { error = e; } finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) throw new Exception(error.Message, error);
        }

        /// <summary>Lets the message loop run (timers tick, BeginInvoke lands) for the given time.</summary>
        public static void Pump(int ms)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            do { Application.DoEvents(); Thread.Sleep(10); } while (DateTime.Now < end);
        }

        /// <summary>
        /// While body runs, answers each window whose caption contains the text, once, in order. A modal window
        /// that no answer takes is cancelled after 3 s, so that a fault fails the test instead of hanging it.
        /// </summary>
        public static void Answer(Action body, params Tuple<string, Action<Form>>[] answers)
        {
            int next = 0, unexpected = 0;
            Form waiting = null;
            DateTime since = DateTime.Now;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal);
                if (form == null) return;
                if (next < answers.Length && form.Text.Contains(answers[next].Item1)) { answers[next++].Item2(form); waiting = null; }
                else if (form != waiting) { waiting = form; since = DateTime.Now; }
                else if (DateTime.Now - since > TimeSpan.FromSeconds(3)) { form.DialogResult = DialogResult.Cancel; unexpected++; waiting = null; }
            };
            timer.Start();
            try { body(); } finally { timer.Stop(); timer.Dispose(); }
            Assert.Equal(answers.Length, next);
            Assert.Equal(0, unexpected);
        }

        public static Tuple<string, Action<Form>> On(string caption, Action<Form> act) { return Tuple.Create(caption, act); }

        public static Tuple<string, Action<Form>> On(string caption, DialogResult result)
        {
            return Tuple.Create<string, Action<Form>>(caption, f => f.DialogResult = result);
        }

        /// <summary>Clicks a link, as the user does.</summary>
        public static void Click(LinkLabel link)
        {
            typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
        }

        /// <summary>A private field of a form or control, as the user sees it.</summary>
        public static T Field<T>(object owner, string name)
        {
            var f = owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            return (T)f.GetValue(owner);
        }
    }
}
