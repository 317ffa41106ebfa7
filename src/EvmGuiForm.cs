/*
 * Reads framed bytes from a serial port and shows the decoded data in a window: finger positions
 * as dots on a ZedGraph chart, and gestures as image switching, zooming and rotating.
 * SerialPort_DataReceived copies the available bytes into SerialPortIncomingData,
 * HandlePacketAvailable strips the frame and escape bytes into m_BufferDataIn, and ParseData sends
 * each complete frame by its first character to UpdateFingerPosChart or UpdateGestureID. These run
 * on the serial port's event thread, so every change to a control goes through Invoke. The buffer
 * and the two detection flags survive between reads, so one frame may arrive over several
 * DataReceived events. ZedGraphInit runs on Load and creates TouchCurve, which the chart methods
 * need.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using System.Management;
using System.Resources;
using System.IO;
using ZedGraph;
using System.Drawing.Drawing2D;



namespace EvmGui
{
    public class EvmGuiForm : Form
    {
        #region Definitions
        /// <summary>
        /// The head byte starts a frame and empties the buffer, and the tail byte ends it. The
        /// control byte is an escape: the byte after it is stored as data even if it equals one of
        /// these three values.
        /// </summary>
        private const byte FRAME_HEAD_BYTE = 0xDB;
        private const byte FRAME_CTRL_BYTE = 0xDC;
        private const byte FRAME_TAIL_BYTE = 0xDE;

        /// <summary>
        /// Each size counts the label character plus its payload after escapes are removed, and is
        /// compared with the whole buffer length.
        /// </summary>
        private const char FRAME_LABEL_CALIBRATION = 'c';
        private const int SIZE_OF_CALIBRATION_FRAME = 3;

        private const char FRAME_LABEL_SIGNAL = 's';
        private const int SIZE_OF_SIGNAL_FRAME = 61;

        private const char FRAME_LABEL_BASELINE = 'b';
        private const int SIZE_OF_BASELINE_FRAME = 121;

        private const char FRAME_LABEL_RAW_DATA = 'r';
        private const int SIZE_OF_RAW_DATA_FRAME = 17;

        private const char FRAME_LABEL_FINGER_POS = 'f';
        /// <summary>
        /// ParseData accepts a finger frame only at exactly 17 characters. UpdateFingerPosChart
        /// reads only indices 1 to 12.
        /// </summary>
        private const int SIZE_OF_FINGER_POS_FRAME = 17;

        private const char FRAME_LABEL_MSG = 'm';

        private const char FRAME_LABEL_GESTURE_ID = 'g';

        private const char FRAME_LABEL_PARAMS_DATA = 'p';
        private const int SIZE_OF_PARAMS_DATA_FRAME = 27;

        /// <summary>
        /// These codes are compared with data[1] of a gesture frame. Fast flicks and click have no
        /// case in UpdateGestureID, so they fall to default and change nothing.
        /// </summary>
        private const byte ST_UP = 1;
        private const byte ST_RIGHT = 2;
        private const byte ST_DOWN = 3;
        private const byte ST_LEFT = 4;
        private const byte ST_FLICK_SLOW_UP = 5;
        private const byte ST_FLICK_SLOW_RIGHT = 6;
        private const byte ST_FLICK_SLOW_DOWN = 7;
        private const byte ST_FLICK_SLOW_LEFT = 8;
        private const byte ST_FLICK_FAST_UP = 9;
        private const byte ST_FLICK_FAST_RIGHT = 10;
        private const byte ST_FLICK_FAST_DOWN = 11;
        private const byte ST_FLICK_FAST_LEFT = 12;
        private const byte ST_CLICK = 13;
        private const byte MT_UP = 16;
        private const byte MT_RIGHT = 17;
        private const byte MT_DOWN = 18;
        private const byte MT_LEFT = 19;
        private const byte ZOOM_IN = 20;
        private const byte ZOOM_OUT = 21;
        private const byte ROTATE_CLOCKWISE = 22;
        private const byte ROTATE_COUNTERCLOCKWISE = 23;
        #endregion

        #region Variables
        /* Serial port data handling variables */
        private StringBuilder m_BufferDataIn = new StringBuilder();
        /// <summary>
        /// Overwritten from offset 0 on every DataReceived event. Only the first count bytes
        /// returned by Read are valid.
        /// </summary>
        private byte[] SerialPortIncomingData = new byte[16384];
        /// <summary>
        /// True when the previous byte was the escape byte. It persists across reads, so an escape
        /// at the end of one read still applies to the first byte of the next.
        /// </summary>
        private bool m_ControlDetected = false;
        /// <summary>
        /// True from a head byte until the matching tail byte. Bytes outside a frame are not
        /// stored.
        /// </summary>
        private bool m_FrameHeadDetected = false;

        /* Touch curve */
        private GraphPane TouchGraphPane;
        /// <summary>
        /// Both are created in ZedGraphInit. pointList backs TouchCurve, so points added to the
        /// curve land in this list.
        /// </summary>
        private PointPairList pointList;
        private LineItem TouchCurve;

        // variables for images display
        private const int IMAGE_NUM = 4;
        /// <summary>
        /// Kept in the range 0 to IMAGE_NUM-1 by the wrapping Inc/Dec methods. LoadImage maps it to
        /// one of the four images.
        /// </summary>
        private int m_ImageIndex = 0;

        /* Flag to indicate  port status */
        private bool m_IsPortOpen = false;

        /* Form controls */
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button ButtonConnect;
        private System.Windows.Forms.StatusStrip StatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel StatusStripPortStatus;
        private System.Windows.Forms.Panel PanelTop;
        private System.Windows.Forms.Button ButtonSerialSettings;
        private System.Windows.Forms.Button ButtonClear;
        private System.Windows.Forms.TabControl TabControl;
        private System.Windows.Forms.TabPage TabPageFingerTrace;
        private ZedGraph.ZedGraphControl ZedGraphFingerPos;
        private System.Windows.Forms.TabPage TabPageGesture;
        private ImagePanel ImagePanel;
        private System.Windows.Forms.ListBox ListBoxGesture;
        private System.IO.Ports.SerialPort SerialPort;
        #endregion

        public EvmGuiForm()
        {
            InitializeComponent();
            Application.EnableVisualStyles();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Besides layout, this wires Connect, Serial Settings and Clear to their click handlers,
        /// the port's DataReceived to SerialPort_DataReceived, and Load and FormClosed to the form
        /// handlers. It also sets the baud rate to 230400.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ButtonConnect = new System.Windows.Forms.Button();
            this.StatusStrip = new System.Windows.Forms.StatusStrip();
            this.StatusStripPortStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.PanelTop = new System.Windows.Forms.Panel();
            this.ButtonClear = new System.Windows.Forms.Button();
            this.ButtonSerialSettings = new System.Windows.Forms.Button();
            this.TabPageGesture = new System.Windows.Forms.TabPage();
            this.ImagePanel = new EvmGui.ImagePanel();
            this.ListBoxGesture = new System.Windows.Forms.ListBox();
            this.TabPageFingerTrace = new System.Windows.Forms.TabPage();
            this.ZedGraphFingerPos = new ZedGraph.ZedGraphControl();
            this.TabControl = new System.Windows.Forms.TabControl();
            this.SerialPort = new System.IO.Ports.SerialPort(this.components);
            this.StatusStrip.SuspendLayout();
            this.PanelTop.SuspendLayout();
            this.TabPageGesture.SuspendLayout();
            this.TabPageFingerTrace.SuspendLayout();
            this.TabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonConnect
            // 
            this.ButtonConnect.BackColor = System.Drawing.SystemColors.Control;
            this.ButtonConnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonConnect.Location = new System.Drawing.Point(0, 0);
            this.ButtonConnect.Name = "ButtonConnect";
            this.ButtonConnect.Size = new System.Drawing.Size(175, 69);
            this.ButtonConnect.TabIndex = 44;
            this.ButtonConnect.Text = "Connect";
            this.ButtonConnect.UseVisualStyleBackColor = false;
            this.ButtonConnect.Click += new System.EventHandler(this.cmdOpenClose_Click);
            // 
            // StatusStrip
            // 
            this.StatusStrip.AutoSize = false;
            this.StatusStrip.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StatusStripPortStatus});
            this.StatusStrip.Location = new System.Drawing.Point(0, 597);
            this.StatusStrip.Name = "StatusStrip";
            this.StatusStrip.Size = new System.Drawing.Size(899, 32);
            this.StatusStrip.TabIndex = 51;
            this.StatusStrip.Text = "StatusStrip";
            // 
            // StatusStripPortStatus
            // 
            this.StatusStripPortStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.StatusStripPortStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StatusStripPortStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            this.StatusStripPortStatus.Name = "StatusStripPortStatus";
            this.StatusStripPortStatus.Size = new System.Drawing.Size(0, 27);
            // 
            // PanelTop
            // 
            this.PanelTop.Controls.Add(this.ButtonClear);
            this.PanelTop.Controls.Add(this.ButtonSerialSettings);
            this.PanelTop.Controls.Add(this.ButtonConnect);
            this.PanelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelTop.Location = new System.Drawing.Point(0, 0);
            this.PanelTop.Name = "PanelTop";
            this.PanelTop.Size = new System.Drawing.Size(899, 69);
            this.PanelTop.TabIndex = 52;
            // 
            // ButtonClear
            // 
            this.ButtonClear.BackColor = System.Drawing.SystemColors.Control;
            this.ButtonClear.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonClear.Location = new System.Drawing.Point(409, 0);
            this.ButtonClear.Name = "ButtonClear";
            this.ButtonClear.Size = new System.Drawing.Size(157, 69);
            this.ButtonClear.TabIndex = 46;
            this.ButtonClear.Text = "Clear";
            this.ButtonClear.UseVisualStyleBackColor = false;
            this.ButtonClear.Click += new System.EventHandler(this.ButtonClear_Click);
            // 
            // ButtonSerialSettings
            // 
            this.ButtonSerialSettings.BackColor = System.Drawing.SystemColors.Control;
            this.ButtonSerialSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonSerialSettings.Location = new System.Drawing.Point(181, 0);
            this.ButtonSerialSettings.Name = "ButtonSerialSettings";
            this.ButtonSerialSettings.Size = new System.Drawing.Size(222, 69);
            this.ButtonSerialSettings.TabIndex = 45;
            this.ButtonSerialSettings.Text = "Serial Settings";
            this.ButtonSerialSettings.UseVisualStyleBackColor = false;
            this.ButtonSerialSettings.Click += new System.EventHandler(this.ButtonSerialSettings_Click);
            // 
            // TabPageGesture
            // 
            this.TabPageGesture.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.TabPageGesture.Controls.Add(this.ImagePanel);
            this.TabPageGesture.Controls.Add(this.ListBoxGesture);
            this.TabPageGesture.Location = new System.Drawing.Point(4, 29);
            this.TabPageGesture.Name = "TabPageGesture";
            this.TabPageGesture.Size = new System.Drawing.Size(891, 492);
            this.TabPageGesture.TabIndex = 2;
            this.TabPageGesture.Text = "2-Finger Gesture";
            this.TabPageGesture.UseVisualStyleBackColor = true;
            // 
            // ImagePanel
            // 
            this.ImagePanel.Angle = 0F;
            this.ImagePanel.BackColor = System.Drawing.Color.DarkGray;
            this.ImagePanel.CanvasSize = new System.Drawing.Size(600, 400);
            this.ImagePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ImagePanel.Image = null;
            this.ImagePanel.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
            this.ImagePanel.Location = new System.Drawing.Point(0, 0);
            this.ImagePanel.Name = "ImagePanel";
            this.ImagePanel.Size = new System.Drawing.Size(627, 488);
            this.ImagePanel.TabIndex = 0;
            this.ImagePanel.Zoom = 1F;
            // 
            // ListBoxGesture
            // 
            this.ListBoxGesture.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ListBoxGesture.Dock = System.Windows.Forms.DockStyle.Right;
            this.ListBoxGesture.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ListBoxGesture.FormattingEnabled = true;
            this.ListBoxGesture.ItemHeight = 16;
            this.ListBoxGesture.Location = new System.Drawing.Point(627, 0);
            this.ListBoxGesture.Name = "ListBoxGesture";
            this.ListBoxGesture.Size = new System.Drawing.Size(260, 488);
            this.ListBoxGesture.TabIndex = 1;
            // 
            // TabPageFingerTrace
            // 
            this.TabPageFingerTrace.Controls.Add(this.ZedGraphFingerPos);
            this.TabPageFingerTrace.Location = new System.Drawing.Point(4, 29);
            this.TabPageFingerTrace.Name = "TabPageFingerTrace";
            this.TabPageFingerTrace.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageFingerTrace.Size = new System.Drawing.Size(891, 492);
            this.TabPageFingerTrace.TabIndex = 1;
            this.TabPageFingerTrace.Text = "1-Finger Trace";
            this.TabPageFingerTrace.UseVisualStyleBackColor = true;
            // 
            // ZedGraphFingerPos
            // 
            this.ZedGraphFingerPos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ZedGraphFingerPos.Location = new System.Drawing.Point(3, 3);
            this.ZedGraphFingerPos.Name = "ZedGraphFingerPos";
            this.ZedGraphFingerPos.ScrollGrace = 0D;
            this.ZedGraphFingerPos.ScrollMaxX = 0D;
            this.ZedGraphFingerPos.ScrollMaxY = 0D;
            this.ZedGraphFingerPos.ScrollMaxY2 = 0D;
            this.ZedGraphFingerPos.ScrollMinX = 0D;
            this.ZedGraphFingerPos.ScrollMinY = 0D;
            this.ZedGraphFingerPos.ScrollMinY2 = 0D;
            this.ZedGraphFingerPos.Size = new System.Drawing.Size(885, 486);
            this.ZedGraphFingerPos.TabIndex = 0;
            // 
            // TabControl
            // 
            this.TabControl.Controls.Add(this.TabPageFingerTrace);
            this.TabControl.Controls.Add(this.TabPageGesture);
            this.TabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TabControl.Location = new System.Drawing.Point(0, 75);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedIndex = 0;
            this.TabControl.Size = new System.Drawing.Size(899, 525);
            this.TabControl.TabIndex = 49;
            // 
            // SerialPort
            // 
            this.SerialPort.BaudRate = 230400;
            this.SerialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.SerialPort_DataReceived);
            // 
            // EvmGuiForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(899, 629);
            this.Controls.Add(this.PanelTop);
            this.Controls.Add(this.StatusStrip);
            this.Controls.Add(this.TabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "EvmGuiForm";
            this.Text = "TSC2013EVM GUI (v1.0)";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EvmGuiForm_FormClosed);
            this.Load += new System.EventHandler(this.EvmGuiForm_Load);
            this.StatusStrip.ResumeLayout(false);
            this.StatusStrip.PerformLayout();
            this.PanelTop.ResumeLayout(false);
            this.TabPageGesture.ResumeLayout(false);
            this.TabPageFingerTrace.ResumeLayout(false);
            this.TabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new EvmGuiForm());
        }

        
        #region Form initialization and closing
        /// <summary>
        /// ZedGraphInit must come first because the chart methods use TouchCurve.
        /// </summary>
        private void EvmGuiForm_Load(object sender, EventArgs e)
        {
            ZedGraphInit();

            ComPortCongfig.Read();

            // Tiger matches m_ImageIndex 0 in LoadImage, so the first gesture steps from the right
            // starting image.
            ImagePanel.Image = EvmGui.Properties.Resources.Tiger;

            m_IsPortOpen = false;
            StatusStripPortStatus.Text = "Disconnected";
            StatusStripPortStatus.BackColor = Color.Red;
        }

        private void EvmGuiForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Errors from Close are swallowed so that closing the form cannot fail on a port
            // problem.
            if (SerialPort.IsOpen)
            {
                try
                {
                    SerialPort.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        #region Receive Data Handlers
        /// <summary>
        /// This is a byte state machine over the newly read bytes. For example, DB 67 14 00 DE
        /// gives: head empties the buffer, 0x67 ('g'), 0x14 and 0x00 are stored, and the tail calls
        /// ParseData with "g\x14\x00", which UpdateGestureID treats as ZOOM_IN (20).
        /// </summary>
        private void HandlePacketAvailable(int count)
        {
            if (count > 0)
            {
                byte incomingdata;
                for (int i = 0; i < count; i++)
                {
                    incomingdata = SerialPortIncomingData[i];
                    // A head byte starts a frame only when it is not escaped. An unescaped head
                    // that arrives mid-frame throws away the partial frame and starts over.
                    if (m_ControlDetected == false && incomingdata == FRAME_HEAD_BYTE)
                    {
                        /* Reset m_BufferDataIn, Frame head detected*/
                        m_BufferDataIn.Remove(0, m_BufferDataIn.Length);
                        m_FrameHeadDetected = true;
                    }
                    else if (m_FrameHeadDetected == true)
                    {
                        if (m_ControlDetected == true)
                        {
                            /* control character detected in last byte, store this byte, clear control detection flag */
                            m_BufferDataIn.Append((char)incomingdata);
                            m_ControlDetected = false;
                        }
                        else
                        {
                            if (incomingdata == FRAME_CTRL_BYTE)
                                m_ControlDetected = true;   /* control character detected */
                            else if (incomingdata == FRAME_TAIL_BYTE)
                            {
                                /* Packet ready */
                                ParseData(m_BufferDataIn.ToString());
                                // After the tail, every byte is ignored until the next unescaped
                                // head byte.
                                m_FrameHeadDetected = false;
                            }
                            else
                            {
                                m_BufferDataIn.Append((char)incomingdata);  /* Store input byte */
                                m_ControlDetected = false;
                            }
                        }
                    }
                    else
                    {
                        /* to prevent the case that FRAME_CTRL_BYTE is read first and FRAME_HEAD_BYTE is read last */
                        if (m_ControlDetected == false && incomingdata == FRAME_CTRL_BYTE)
                        {
                            // Outside a frame, an escaped head byte (DC DB) does not start a
                            // frame.
                            m_ControlDetected = true;
                        }
                        else
                        {
                            // Any other byte clears the flag, so escapes pair up. For DC DC DB,
                            // the first DC sets the flag, the second clears it, and DB then starts
                            // a frame.
                            m_ControlDetected = false;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// An empty buffer (a head byte followed straight by a tail byte) is ignored. Calibration
        /// and unknown labels are accepted but do nothing, and finger frames of the wrong length
        /// are dropped.
        /// </summary>
        private void ParseData(string BufferDataIn)
        {
            if (BufferDataIn.Length > 0)
            {
                switch (BufferDataIn[0])
                {
                    case FRAME_LABEL_CALIBRATION:
                        break;
                    case FRAME_LABEL_FINGER_POS:
                        if (BufferDataIn.Length == SIZE_OF_FINGER_POS_FRAME)
                        {
                            UpdateFingerPosChart(BufferDataIn);
                        }
                        break;
                    case FRAME_LABEL_GESTURE_ID:
                        UpdateGestureID(BufferDataIn);
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region drawing functions
        /* Load image according to image index */
        private void LoadImage()
        {
            // Invoke runs the switch on the UI thread and makes the serial thread wait until it
            // finishes. An index outside 0 to 3 leaves the current image in place.
            ImagePanel.Invoke(new EventHandler((o, ev) =>
            {
                switch (m_ImageIndex)
                {
                    case 0:
                        ImagePanel.Image = EvmGui.Properties.Resources.Tiger;
                        break;
                    case 1:
                        ImagePanel.Image = EvmGui.Properties.Resources.Bear;
                        break;
                    case 2:
                        ImagePanel.Image = EvmGui.Properties.Resources.Panda;
                        break;
                    case 3:
                        ImagePanel.Image = EvmGui.Properties.Resources.Koala;
                        break;
                    default:
                        break;
                }
            }));
        }


        /// <summary>
        /// Wraps backwards: from 0 it goes to 3.
        /// </summary>
        private void DecImageIndex()
        {
            m_ImageIndex--;
            if (m_ImageIndex < 0)
            {
                m_ImageIndex = IMAGE_NUM - 1;
            }
        }

        /// <summary>
        /// Wraps forwards: from 3 it goes to 0.
        /// </summary>
        private void IncImageIndex()
        {
            m_ImageIndex++;
            if (m_ImageIndex > (IMAGE_NUM - 1))
            {
                m_ImageIndex = 0;
            }
        }
        #endregion

        private void LogGesture(string message)
        {
            ListBoxGesture.Invoke(new EventHandler(delegate
            {
                ListBoxGesture.Items.Add(message);
                // Selecting the last item keeps the newest gesture in view.
                ListBoxGesture.SelectedIndex = ListBoxGesture.Items.Count - 1;
            }));
        }

        private void UpdateGestureID(string data)
        {
            // Needs at least three characters, although only data[1] is read.
            if (data.Length > 2)
            {
                switch ((byte)data[1])
                {
                    // Up and left step back one image and down and right step forward, for both
                    // single and multi variants. Only the slow flicks are logged.
                    case ST_UP:
                    case MT_UP:
                    case MT_LEFT:
                    case ST_LEFT:
                        DecImageIndex();
                        LoadImage();
                        break;
                    case ST_DOWN:
                    case ST_RIGHT:
                    case MT_DOWN:
                    case MT_RIGHT:
                        IncImageIndex();
                        LoadImage();
                        break;
                    case ST_FLICK_SLOW_UP:
                        DecImageIndex();
                        LoadImage();
                        LogGesture("ST_FLICK_UP");
                        break;
                    case ST_FLICK_SLOW_LEFT:
                        DecImageIndex();
                        LoadImage();
                        LogGesture("ST_FLICK_LEFT");
                        break;
                    case ST_FLICK_SLOW_RIGHT:
                        IncImageIndex();
                        LoadImage();
                        LogGesture("ST_FLICK_RIGHT");
                        break;
                    case ST_FLICK_SLOW_DOWN:
                        IncImageIndex();
                        LoadImage();
                        LogGesture("ST_FLICK_DOWN");
                        break;
                    case ZOOM_IN:
                        ImagePanel.Invoke(new EventHandler(delegate
                        {
                            // Zoom steps compound. Two zoom-ins give 1.44, and one zoom-out
                            // divides by 1.2 again, so an in followed by an out returns to about
                            // 1.
                            ImagePanel.Zoom *= 1.2f;
                        }));
                        LogGesture("ZOOM_IN");
                        break;
                    case ZOOM_OUT:
                        ImagePanel.Invoke(new EventHandler(delegate
                        {
                            ImagePanel.Zoom /= 1.2f;
                        }));
                        LogGesture("ZOOM_OUT");
                        break;
                    case ROTATE_CLOCKWISE:
                        ImagePanel.Invoke(new EventHandler(delegate
                        {
                            // Angle changes by 10 per gesture and is not wrapped, so it can grow
                            // past 360 or below 0 until Clear resets it.
                            ImagePanel.Angle += 10;
                        }));
                        LogGesture("ROTATE_CLOCKWISE");
                        break;
                    case ROTATE_COUNTERCLOCKWISE:
                        ImagePanel.Invoke(new EventHandler(delegate
                        {
                            ImagePanel.Angle -= 10;
                        }));
                        LogGesture("ROTATE_COUNTERCLOCKWISE");
                        break;
                    default:
                        break;
                }
            }
        }

        #region graph functions
        public void AddPointToChart(Double x, Double y)
        {
            // Public, but it can be called from any thread because it marshals to the chart's
            // thread. Each point triggers its own axis update and full redraw.
            ZedGraphFingerPos.Invoke(new EventHandler(delegate
            {
                TouchCurve.AddPoint(x, y);
                ZedGraphFingerPos.AxisChange();
                ZedGraphFingerPos.Refresh();
            }));
        }

        private void UpdateFingerPosChart(string data)
        {
            int tempX, tempY;
            for (int i = 0; i < 3; i++)
            {
                // Each of the three slots is four bytes: X low, X high, Y low, Y high. For slot 0,
                // chars 0xD0 at index 1 and 0x07 at index 2 give X = 0x07D0 = 2000.
                tempX = data[i * 4 + 2];
                tempX = (tempX << 8) + data[i * 4 + 1];
                tempY = data[i * 4 + 4];
                tempY = (tempY << 8) + data[i * 4 + 3];
                // 0xFFFF in either coordinate skips the slot. All three slots go to the same
                // "Finger 1" curve.
                if (tempX != 0xffff && tempY != 0xffff)
                {
                    AddPointToChart(tempX, tempY);
                }
            }
        }

        private void ZedGraphInit()
        {
            TouchGraphPane = ZedGraphFingerPos.GraphPane;

            // Set titlename
            TouchGraphPane.Title.Text = "";
            TouchGraphPane.XAxis.Title.Text = "X";
            TouchGraphPane.YAxis.Title.Text = "Y";

            // Fixed 0 to 4100 ranges on both axes, matching the 16-bit coordinates read in
            // UpdateFingerPosChart.
            TouchGraphPane.XAxis.Scale.Min = 0;
            TouchGraphPane.XAxis.Scale.Max = 4100;
            TouchGraphPane.YAxis.Scale.Min = 0;
            TouchGraphPane.YAxis.Scale.Max = 4100;
            ZedGraphFingerPos.AxisChange();
            ZedGraphFingerPos.Refresh();

            //设置曲线的背景 
            TouchGraphPane.Chart.Fill = new Fill(Color.White, Color.LightGoldenrodYellow, 45.0F);
            TouchGraphPane.Fill = new Fill(Color.White, Color.SlateGray, 45.0F);

            pointList = new PointPairList();
            TouchCurve = TouchGraphPane.AddCurve("Finger 1", pointList, Color.Black, SymbolType.Circle);
            // Hiding the line and the symbol border leaves separate filled dots, so successive
            // touches are not joined.
            TouchCurve.Line.IsVisible = false;
            TouchCurve.Symbol.Border.IsVisible = false;
            TouchCurve.Symbol.Fill = new Fill(Color.Firebrick);
        }
        #endregion

        private void cmdOpenClose_Click(object sender, EventArgs e)
        {
            if (m_IsPortOpen)
            {
                try
                {
                    SerialPort.Close();
                }
                catch (Exception)
                {
                }
                ButtonConnect.Text = "Connect";
                // Disconnecting also wipes the chart, so the trace starts fresh on the next
                // connection.
                ZedGraphClear();
                m_IsPortOpen = false;
                StatusStripPortStatus.Text = "Disconnected";
                StatusStripPortStatus.BackColor = Color.Red;
            }
            else
            {
                string exceptionMsg = null;
                try
                {

                    // The port name is read from ComPortCongfig at each open, so a change made in
                    // Serial Settings applies on the next connect.
                    SerialPort.BaudRate = 230400;
                    SerialPort.PortName = ComPortCongfig.Port.PortName;
                    SerialPort.Open();
                    // Drops bytes queued before this session so that old partial frames are not
                    // parsed.
                    SerialPort.DiscardInBuffer();
                }
                catch (Exception ex)
                {
                    // Any open error is caught and shown here. The flag stays false so the next
                    // click tries to open again.
                    exceptionMsg = ex.Message;
                }

                if (exceptionMsg != null)
                {
                    MessageBox.Show(exceptionMsg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Any open error is shown and the flag stays false, so the next click tries to
                    // open again.
                    m_IsPortOpen = false;
                }
                else
                {
                    m_IsPortOpen = true;
                    ButtonConnect.Text = "Disconnect";
                    StatusStripPortStatus.Text = "Connected";
                    StatusStripPortStatus.BackColor = Color.Lime;
                }
            }
        }


        /// <summary>
        /// Runs without Invoke, so only call it on the UI thread; both of its callers are button
        /// handlers.
        /// </summary>
        private void ZedGraphClear()
        {
            TouchCurve.Clear();
            ZedGraphFingerPos.Refresh();
        }

        private void ButtonClear_Click(object sender, EventArgs e)
        {
            ZedGraphClear();
            ListBoxGesture.Items.Clear();
            // Resets zoom and angle but not m_ImageIndex, so the current image stays in place.
            ImagePanel.Zoom = 1;
            ImagePanel.Angle = 0;
        }

        private void ButtonSerialSettings_Click(object sender, EventArgs e)
        {

            ComportCongfigDialog dlg = new ComportCongfigDialog();
            // ShowDialog blocks until the dialog closes, so the dialog can be disposed straight
            // after.
            dlg.ShowDialog();
            dlg.Dispose();
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Runs on a thread that is not the UI thread. Read may return fewer bytes than
            // BytesToRead, so the returned count is what gets parsed.
            int count = SerialPort.BytesToRead;
            count = SerialPort.Read(SerialPortIncomingData, 0, count);
            HandlePacketAvailable(count);

        }
    }
}
