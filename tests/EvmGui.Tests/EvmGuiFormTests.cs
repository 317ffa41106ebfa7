/*
 * Drives an EvmGuiForm through Board with hand-built frames and checks what the form shows: the
 * finger trace in the ZedGraph curve, the gallery image, the panel's Zoom and Angle, and the
 * gesture log. Slots builds 'f' payloads and Gesture sends 'g' frames. Private controls are
 * reached by field name through reflection, so renaming those fields breaks these tests. Gallery
 * images are told apart only by their top-left pixel colour.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvmGui;
using Xunit;
using ZedGraph;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvmGui.Tests
{
    public class EvmGuiFormTests
    {
        /// <summary>
        /// These are the top-left colours of the four gallery images in stepping order. The form
        /// starts on Tiger, and forward steps go to Bear, Panda and Koala, then wrap to Tiger.
        /// </summary>
        private static readonly Color Tiger = Color.FromArgb(255, 140, 0);
        private static readonly Color Bear = Color.FromArgb(139, 69, 19);
        private static readonly Color Panda = Color.FromArgb(255, 255, 255);
        private static readonly Color Koala = Color.FromArgb(70, 130, 180);

        /// <summary>
        /// The 16 bytes after an 'f' label: little-endian X, Y pairs, unused slots 0xFFFF.
        /// </summary>
        private static byte[] Slots(params int[] values)
        {
            // Example: Slots(2000, 1000) gives D0 07 E8 03 followed by twelve 0xFF bytes. At most
            // eight values fit in the 16 bytes.
            byte[] data = new byte[16];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = 0xFF;
            }
            for (int i = 0; i < values.Length; i++)
            {
                data[i * 2] = (byte)values[i];
                data[i * 2 + 1] = (byte)(values[i] >> 8);
            }
            return data;
        }

        /// <summary>
        /// The tests read the trace from the Finger 1 curve; its point count is the number of
        /// accepted finger positions.
        /// </summary>
        private static IPointList Points(Board board)
        {
            return board.Field<ZedGraphControl>("ZedGraphFingerPos").GraphPane.CurveList["Finger 1"].Points;
        }

        private static void Gesture(Board board, byte code)
        {
            // The gesture code is the first payload byte, followed by a zero byte.
            board.Receive(Board.Frame('g', code, 0));
        }

        private static void AssertShown(Board board, Color expected)
        {
            Bitmap shown = (Bitmap)board.Field<ImagePanel>("ImagePanel").Image;
            Assert.Equal(expected.ToArgb(), shown.GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public void StartShowsDisconnectedAndFirstImage()
        {
            using (Board board = new Board())
            {
                Assert.Equal("Disconnected", board.Field<ToolStripStatusLabel>("StatusStripPortStatus").Text);
                AssertShown(board, Tiger);
            }
        }

        [Fact]
        public void FingerFramePlotsItsPointsAndSkipsEmptySlots()
        {
            using (Board board = new Board())
            {
                // The pairs are (2000, 1000), (0xFFFF, 5), (7, 0xFFFF) and (0xFFFF, 0xFFFF). Only
                // the first is expected, so a pair with 0xFFFF in either coordinate counts as
                // empty.
                board.Receive(Board.Frame('f', Slots(2000, 1000, 0xFFFF, 5, 7, 0xFFFF)));
                IPointList points = Points(board);
                Assert.Equal(1, points.Count);
                Assert.Equal(2000, points[0].X);
                Assert.Equal(1000, points[0].Y);
            }
        }

        [Fact]
        public void FingerFrameOfOtherLengthIsDropped()
        {
            using (Board board = new Board())
            {
                // The payload is sixteen valid bytes plus one extra zero. The form is expected to
                // reject any 'f' payload that is not exactly 16 bytes long rather than read the
                // first 16.
                byte[] longPayload = new byte[17];
                Array.Copy(Slots(100, 200), longPayload, 16);
                board.Receive(Board.Frame('f', longPayload));
                Assert.Equal(0, Points(board).Count);
            }
        }

        [Fact]
        public void EscapedControlBytesArriveWhole()
        {
            using (Board board = new Board())
            {
                // 0xDCDB is sent as DB DC and 0x00DE as DE 00, so three of the first four payload
                // bytes go out with a 0xDC escape before them.
                board.Receive(Board.Frame('f', Slots(0xDCDB, 0x00DE)));
                Assert.Equal(0xDCDB, Points(board)[0].X);
                Assert.Equal(0xDE, Points(board)[0].Y);
            }
        }

        [Fact]
        public void FrameSplitOverTwoReadsArrives()
        {
            using (Board board = new Board())
            {
                byte[] frame = Board.Frame('f', Slots(300, 400));
                // The cut after eight bytes falls inside the payload. The form must keep the
                // partial frame between reads and plot nothing until the tail arrives.
                byte[] first = new byte[8];
                byte[] second = new byte[frame.Length - 8];
                Array.Copy(frame, first, 8);
                Array.Copy(frame, 8, second, 0, second.Length);
                board.Receive(first);
                Assert.Equal(0, Points(board).Count);
                board.Receive(second);
                Assert.Equal(1, Points(board).Count);
            }
        }

        [Fact]
        public void UnescapedHeadDropsPartialFrame()
        {
            using (Board board = new Board())
            {
                // This sends a head, a label and three bytes with no tail. The next frame's
                // unescaped 0xDB must restart parsing, so the stray bytes never mix into the
                // second frame's values.
                board.Receive(0xDB, (byte)'f', 1, 2, 3);
                board.Receive(Board.Frame('f', Slots(300, 400)));
                Assert.Equal(1, Points(board).Count);
                Assert.Equal(300, Points(board)[0].X);
            }
        }

        [Fact]
        public void SwipesStepTheGalleryAndWrapWithoutLogging()
        {
            using (Board board = new Board())
            {
                // ST_DOWN, ST_RIGHT, MT_DOWN, MT_RIGHT forward; ST_UP, ST_LEFT, MT_UP, MT_LEFT back.
                byte[] codes = { 3, 2, 18, 17, 1, 4, 16, 19 };
                // From Tiger, each forward code steps one image on and each back code steps one
                // image back, wrapping at both ends of the four.
                Color[] shown = { Bear, Panda, Koala, Tiger, Koala, Panda, Bear, Tiger };
                for (int i = 0; i < codes.Length; i++)
                {
                    Gesture(board, codes[i]);
                    AssertShown(board, shown[i]);
                }
                Assert.Empty(board.Field<ListBox>("ListBoxGesture").Items);
            }
        }

        [Fact]
        public void SlowFlicksStepTheGalleryAndAreLogged()
        {
            using (Board board = new Board())
            {
                // Codes 5 and 8 step back like up and left swipes, and 6 and 7 step forward like
                // right and down. The image goes from Tiger to Koala, to Panda, then to Koala and
                // Tiger.
                Gesture(board, 5);
                AssertShown(board, Koala);
                Gesture(board, 8);
                AssertShown(board, Panda);
                Gesture(board, 6);
                AssertShown(board, Koala);
                Gesture(board, 7);
                AssertShown(board, Tiger);
                Assert.Equal(new object[] { "ST_FLICK_UP", "ST_FLICK_LEFT", "ST_FLICK_RIGHT", "ST_FLICK_DOWN" },
                    board.Field<ListBox>("ListBoxGesture").Items.Cast<object>().ToArray());
            }
        }

        [Fact]
        public void ZoomAndRotateChangeThePanelAndAreLogged()
        {
            using (Board board = new Board())
            {
                ImagePanel panel = board.Field<ImagePanel>("ImagePanel");
                // Each code 20 multiplies the zoom by 1.2 and each code 21 divides it by 1.2, so
                // it goes 1, 1.2, 1.44, then back to 1.2. The four-digit precision absorbs float
                // rounding.
                Gesture(board, 20);
                Gesture(board, 20);
                Assert.Equal(1.44f, panel.Zoom, 4);
                Gesture(board, 21);
                Assert.Equal(1.2f, panel.Zoom, 4);
                // Each code 22 adds 10 degrees and each code 23 subtracts 10, so the angle goes
                // 10, 0, then -10, with no wrap to 350.
                Gesture(board, 22);
                Assert.Equal(10f, panel.Angle);
                Gesture(board, 23);
                Gesture(board, 23);
                Assert.Equal(-10f, panel.Angle);
                Assert.Equal(new object[] { "ZOOM_IN", "ZOOM_IN", "ZOOM_OUT", "ROTATE_CLOCKWISE", "ROTATE_COUNTERCLOCKWISE", "ROTATE_COUNTERCLOCKWISE" },
                    board.Field<ListBox>("ListBoxGesture").Items.Cast<object>().ToArray());
            }
        }

        [Fact]
        public void GestureCodesWithNoCaseChangeNothing()
        {
            using (Board board = new Board())
            {
                ImagePanel panel = board.Field<ImagePanel>("ImagePanel");
                // Fast flicks and the click.
                for (byte code = 9; code <= 13; code++)
                {
                    Gesture(board, code);
                }
                AssertShown(board, Tiger);
                Assert.Equal(1f, panel.Zoom);
                Assert.Equal(0f, panel.Angle);
                Assert.Empty(board.Field<ListBox>("ListBoxGesture").Items);
            }
        }

        [Fact]
        public void ClearEmptiesTraceAndGesturesAndResetsThePanel()
        {
            using (Board board = new Board())
            {
                ImagePanel panel = board.Field<ImagePanel>("ImagePanel");
                board.Receive(Board.Frame('f', Slots(2000, 1000)));
                Gesture(board, 3);
                Gesture(board, 20);
                Gesture(board, 22);
                // The shown image stays Bear after Clear; only the trace, log, zoom and angle are
                // reset.
                board.Field<Button>("ButtonClear").PerformClick();
                Assert.Equal(0, Points(board).Count);
                Assert.Empty(board.Field<ListBox>("ListBoxGesture").Items);
                Assert.Equal(1f, panel.Zoom);
                Assert.Equal(0f, panel.Angle);
                AssertShown(board, Bear);
            }
        }

        [Fact]
        public void SavedPortIsReadAtTheNextStart()
        {
            // A name that does not exist: nothing is opened.
            ComPortCongfig.Port.PortName = "/dev/ttyEvmGuiTest";
            // Save writes ComPort.txt beside the running program.
            ComPortCongfig.Save();
            // Because the in-memory name is changed afterwards, the later assertion passes only if
            // building the form reads the file back into the shared static Port.
            ComPortCongfig.Port.PortName = "/dev/ttyEvmGuiOther";
            using (Board board = new Board())
            {
                Assert.Equal("/dev/ttyEvmGuiTest", ComPortCongfig.Port.PortName);
            }
        }

        [Fact]
        public void DisconnectShowsConnectAndEmptiesTheTrace()
        {
            using (Board board = new Board())
            {
                board.Receive(Board.Frame('f', Slots(2000, 1000)));
                // As after a successful open.
                board.SetField("m_IsPortOpen", true);
                Button connect = board.Field<Button>("ButtonConnect");
                ToolStripStatusLabel status = board.Field<ToolStripStatusLabel>("StatusStripPortStatus");
                connect.Text = "Disconnect";
                status.Text = "Connected";
                connect.PerformClick();
                Assert.Equal("Connect", connect.Text);
                Assert.Equal("Disconnected", status.Text);
                Assert.Equal(0, Points(board).Count);
            }
        }

        [Fact]
        public void ImagePanelDrawsTheImageTurnedAndZoomedAboutTheCentre()
        {
            using (Bitmap image = new Bitmap(60, 20))
            using (ImagePanel panel = new ImagePanel())
            using (Bitmap drawn = new Bitmap(200, 200))
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.Clear(Color.Red);
                }
                panel.Size = new Size(200, 200);
                panel.BackColor = Color.Black;
                // A 100x100 canvas for a 60x20 image gives a scale of min(1.667, 5) = 1.667, which
                // Zoom 2 raises to 3.333.
                panel.CanvasSize = new Size(100, 100);
                panel.Image = image;
                panel.Zoom = 2;
                panel.Angle = 90;
                panel.DrawToBitmap(drawn, new Rectangle(0, 0, 200, 200));
                // Fitted 100x33, zoomed to 200x67, turned upright about (100, 100).
                Assert.Equal(Color.Red.ToArgb(), drawn.GetPixel(100, 10).ToArgb());
                // Turned 90 degrees, the 200 by 67 image stands as a band from y 0 to 200 and x
                // about 67 to 133. Both points on x 100, near the top and bottom edges, are
                // therefore red.
                Assert.Equal(Color.Red.ToArgb(), drawn.GetPixel(100, 190).ToArgb());
                // Points at x 10 and 190 lie outside the band and show the black background.
                Assert.Equal(Color.Black.ToArgb(), drawn.GetPixel(10, 100).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), drawn.GetPixel(190, 100).ToArgb());
            }
        }
    }
}
