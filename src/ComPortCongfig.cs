using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

namespace EvmGui
{
    /// <summary>
    /// Holds the chosen serial port, kept between starts in a plain text file beside the program.
    /// </summary>
    public static class ComPortCongfig
    {
        private const string FILE_NAME = "ComPort.txt";

        public static SerialPort Port = new SerialPort();

        private static string FilePath
        {
            get { return Path.Combine(Application.StartupPath, FILE_NAME); }
        }

        /// <summary>
        /// Loads the saved port name. With no file the default name stays.
        /// </summary>
        public static void Read()
        {
            if (File.Exists(FilePath))
            {
                string name = File.ReadAllText(FilePath).Trim();
                if (name.Length > 0)
                {
                    Port.PortName = name;
                }
            }
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, Port.PortName);
        }
    }
}
