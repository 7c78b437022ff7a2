/*
 * Tests the running game from outside: each test starts Main on its own thread, waits for its
 * window, then drives it with key presses and reads the static fields Map, Y, pos, Score, Figures
 * and next. A Press's before action runs on the form's thread in the same turn as its keys, so any
 * cells or Score it sets are in place when the keys are handled. Map is read as 10 columns by 18
 * rows. Pieces settle at row 0, so row 0 is the floor, and pos 0 puts a piece's centre cell in
 * column 4.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ConsoleApp3.Tests
{
    public class GameTests
    {
        // The first falling piece, Figures[5] at start, at pos 0: columns 3 to 5 over column 3.
        static readonly (int x, int y)[] FirstPiece = { (-1, 1), (0, 1), (1, 1), (-1, 0) };

        /// <summary>
        /// Both sides are sorted before comparing, so cell order does not matter, but a duplicated
        /// cell still makes them differ.
        /// </summary>
        static void AssertCells((int x, int y)[] expected, (int x, int y)[] actual) =>
            Assert.Equal(expected.OrderBy(c => c).ToArray(), actual.OrderBy(c => c).ToArray());

        [Fact]
        public void StartOpensTheWindowRunsFramesAndEndsWhenClosed()
        {
            using (var game = Game.Start())
            {
                Assert.Equal("own form", game.Form.Text);
                Assert.Equal(800, game.Form.Width);
                Assert.Equal(800, game.Form.Height);
                // Y rising past the value read here shows that frames keep running and the piece
                // keeps falling.
                var y = game.Y;
                Game.WaitFor(() => game.Y > y);
            }
        }

        [Fact]
        public void ShaderThatDoesNotCompileStopsBeforeTheWindowAndWaitsForEnter()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The folder holds only a shader that defines VMain, so the pixel shader entry point
            // PMain is the one that fails.
            File.WriteAllText(Path.Combine(folder, "multishader.hlsl"), "float4 VMain(float4 p : SV_Position) : SV_Position { return p; }");
            var output = new StringWriter();
            // One empty line stands for the Enter key that the program waits for before it
            // returns.
            var input = new StringReader(Environment.NewLine);
            var (oldOut, oldIn) = (Console.Out, Console.In);
            Console.SetOut(output);
            Console.SetIn(input);
            try
            {
                // The Game is built directly rather than through Start, since no window is
                // expected to open.
                Assert.True(new Game(folder).Ended(TimeSpan.FromSeconds(20)));
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
                // The Game constructor changed the current directory, so it is set back for the
                // tests that follow.
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            }
            Assert.Contains("Shader was failed to compile", output.ToString());
            Assert.Contains("Pixel shader  ./multishader.hlsl: entry point 'PMain'", output.ToString());
            // Null means the single line was read, so the program did wait for Enter.
            Assert.Null(input.ReadLine());
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Visible);
        }

        [Fact]
        public void PieceFallsAndIsFixedOnTheFloorAndThePreviewFallsNext()
        {
            using (var game = Game.Start())
            {
                // The preview is read from Figures before the first piece lands, since landing
                // moves it into slot 5.
                var preview = game.Piece(game.Do(() => Game.Get<int>("next")));
                AssertCells(FirstPiece, game.Piece(5));
                Game.WaitFor(() => game.Map[3, 0]);
                // FirstPiece at pos 0 and row 0 gives x + 4: (-1,0) becomes (3,0), and (-1,1),
                // (0,1) and (1,1) become (3,1), (4,1) and (5,1).
                AssertCells(new[] { (3, 0), (3, 1), (4, 1), (5, 1) }, Game.Cells(game.Map));
                AssertCells(preview, game.Piece(5));
            }
        }

        [Fact]
        public void ADMoveThePieceUntilAWallOrACubeStopsIt()
        {
            using (var game = Game.Start())
            {
                game.WaitUntilInside();
                game.Press("a");
                Assert.Equal(-1, Game.Get<int>("pos"));
                game.Press("aaaaaaaaaa");
                // Ten presses stop at pos -3, where the piece's leftmost offset of -1 lands on
                // column 4 - 3 - 1 = 0.
                Assert.Equal(-3, Game.Get<int>("pos"));
                game.Press("dddddddddddd");
                // Going right stops at pos 4, where the offset of +1 reaches column 4 + 4 + 1 = 9.
                Assert.Equal(4, Game.Get<int>("pos"));
                game.Press("aaaaaaaaaa", () => { for (int y = 0; y < 18; y++) Game.Get<bool[,]>("Map")[2, y] = true; });
                // With column 2 filled, the leftmost cell stops at column 3, which is pos 0.
                Assert.Equal(0, Game.Get<int>("pos"));
            }
        }

        [Fact]
        public void WTurnsAQuarterAndATurnOutOfTheWellIsDropped()
        {
            using (var game = Game.Start())
            {
                game.WaitUntilInside();
                game.Press("w");
                // A quarter turn maps each (x, y) to (y, -x); for example (-1,0) becomes (0,1).
                var turned = new[] { (1, 1), (1, 0), (1, -1), (0, 1) };
                AssertCells(turned, game.Piece(5));
                game.Press("aaaaaaaaaa");
                // The turned piece's offsets run from 0 to 1, so pos -4 puts it against column 0.
                Assert.Equal(-4, Game.Get<int>("pos"));
                game.Press("w");
                // A second turn would place (1,-1) at offset x = -1, which is column -1, outside
                // the well, so the turn is dropped and the cells stay as they were.
                AssertCells(turned, game.Piece(5));
            }
        }

        [Fact]
        public void TwoTurnsInOneFrameTurnThePieceHalfATurn()
        {
            using (var game = Game.Start())
            {
                game.WaitUntilInside();
                game.Press("ww");
                // Two quarter turns map (x, y) to (-x, -y), which is FirstPiece mirrored through
                // its centre.
                AssertCells(new[] { (1, -1), (0, -1), (-1, -1), (1, 0) }, game.Piece(5));
            }
        }

        [Fact]
        public void SDropsThePieceOntoTheCubesUnderItAndFixesIt()
        {
            using (var game = Game.Start())
            {
                game.Press("s", () => Game.Get<bool[,]>("Map")[4, 5] = true);
                // The piece stops with its (4,6) cell resting on the cube at (4,5), so its cells
                // end up at rows 5 and 6.
                AssertCells(new[] { (4, 5), (3, 5), (3, 6), (4, 6), (5, 6) }, Game.Cells(game.Map));
            }
        }

        [Fact]
        public void EPausesAndResumesTheFallAndQRestartsIt()
        {
            using (var game = Game.Start())
            {
                Game.WaitFor(() => game.Y >= 1);
                game.Press("e");
                var paused = game.Y;
                // Three rows' time, frame after frame.
                for (var clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 300;)
                    Assert.Equal(paused, game.Y);
                game.Press("e");
                Game.WaitFor(() => game.Y > paused);
                game.Press("q");
                // After q the piece starts again from the top, so Y drops below where it was
                // paused.
                Assert.True(game.Y < paused);
            }
        }

        [Fact]
        public void REmptiesTheWell()
        {
            using (var game = Game.Start())
            {
                // Opposite corners are filled so that an emptied well shows every part of Map was
                // cleared.
                game.Press("r", () => { var map = Game.Get<bool[,]>("Map"); map[0, 0] = map[9, 17] = true; });
                Assert.Empty(Game.Cells(game.Map));
            }
        }

        [Fact]
        public void FullRowsAreClearedAndCountedUpTo99()
        {
            using (var game = Game.Start())
            {
                // The first piece completes rows 0 and 1; the cubes above them move down two rows.
                game.Press("s", () =>
                {
                    var map = Game.Get<bool[,]>("Map");
                    for (int x = 0; x < 10; x++)
                    {
                        // Row 0 lacks only column 3, and row 1 lacks only columns 3 to 5, which
                        // are exactly the first piece's cells (3,0), (3,1), (4,1) and (5,1).
                        map[x, 0] = x != 3;
                        map[x, 1] = x < 3 || x > 5;
                    }
                    // These two cells lie above the completed rows, so they are expected to move
                    // to (0,0) and (9,15).
                    map[0, 2] = map[9, 17] = true;
                });
                AssertCells(new[] { (0, 0), (9, 15) }, Game.Cells(game.Map));
                Assert.Equal(2, Game.Get<int>("Score"));
                // At 99 a cleared row counts no more.
                game.Press("s", () =>
                {
                    Game.Set("Score", 99);
                    for (int x = 0; x < 10; x++) Game.Get<bool[,]>("Map")[x, 0] = true;
                });
                // Score stays at 99 even though row 0 is full.
                Assert.Equal(99, Game.Get<int>("Score"));
                // (9,15) has moved down a row, which shows row 0 was still cleared even though
                // Score did not change.
                Assert.False(game.Map[9, 15]);
            }
        }
    }
}
