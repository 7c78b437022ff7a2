using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The game's state is static: tests that run Main must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConsoleApp3.Tests
{
    /// <summary>Runs Program.Main on a thread of its own, as the program starts, and drives its form.</summary>
    sealed class Game : IDisposable
    {
        const BindingFlags Hidden = BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic;
        static readonly Type Program = Assembly.Load("ConsoleApp3").GetType("ConsoleApp3.Program");
        readonly Thread main;
        public Form Form;

        public Game(string folder)
        {
            Environment.CurrentDirectory = folder;
            main = new Thread(() => Program.GetMethod("Main", Hidden).Invoke(null, new object[] { new string[0] }));
            main.Start();
        }

        /// <summary>Main started from the folder that holds the exe, the shader and the texture, once its window is open.</summary>
        public static Game Start()
        {
            var game = new Game(AppDomain.CurrentDomain.BaseDirectory);
            WaitFor(() => (game.Form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible)) != null);
            return game;
        }

        public static void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "timed out");
                Thread.Sleep(1);
            }
        }

        public bool Ended(TimeSpan wait) => main.Join(wait);

        public T Do<T>(Func<T> action)
        {
            var call = Form.BeginInvoke(action);
            Assert.True(call.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20)), "the game's thread did not answer");
            return (T)Form.EndInvoke(call);
        }

        public static T Get<T>(string field) => (T)Program.GetField(field, Hidden).GetValue(null);

        public static void Set(string field, object value) => Program.GetField(field, Hidden).SetValue(null, value);

        public bool[,] Map => Do(() => (bool[,])Get<bool[,]>("Map").Clone());

        public float Y => Do(() => Get<float>("Y"));

        public (int x, int y)[] Piece(int index) => Do(() => ((IEnumerable)Get<Array>("Figures").GetValue(index)).Cast<object>()
            .Select(c => ((int)c.GetType().GetField("x").GetValue(c), (int)c.GetType().GetField("y").GetValue(c))).ToArray());

        /// <summary>Gives the keys through the form's KeyPress in one turn of its thread, then waits for the frame after them.</summary>
        public void Press(string keys, Action before = null)
        {
            Do(() =>
            {
                before?.Invoke();
                foreach (var key in keys)
                    typeof(Control).GetMethod("OnKeyPress", Hidden).Invoke(Form, new object[] { new KeyPressEventArgs(key) });
                Set("Y", float.NaN);
                return 0;
            });
            // Every frame sets Y anew.
            WaitFor(() => !float.IsNaN(Y));
        }

        /// <summary>Waits until the falling piece is far enough inside the well for moves and turns to be checked.</summary>
        public void WaitUntilInside() => WaitFor(() => Y >= 2);

        public static (int x, int y)[] Cells(bool[,] map) =>
            Enumerable.Range(0, 10).SelectMany(x => Enumerable.Range(0, 18).Where(y => map[x, y]).Select(y => (x, y))).ToArray();

        public void Dispose()
        {
            Do(() => { Form.Close(); return 0; });
            Assert.True(Ended(TimeSpan.FromSeconds(20)), "Main did not return after the window was closed");
        }
    }
}
