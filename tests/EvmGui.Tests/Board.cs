using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using EvmGui;

namespace EvmGui.Tests
{
    /// <summary>
    /// Shows an EvmGuiForm as Main does and feeds it bytes the way SerialPort_DataReceived does:
    /// copied into SerialPortIncomingData, then HandlePacketAvailable(count).
    /// </summary>
    internal sealed class Board : IDisposable
    {
        public readonly EvmGuiForm Form;

        public Board()
        {
            Form = new EvmGuiForm();
            Form.Show();
        }

        public T Field<T>(string name)
        {
            return (T)typeof(EvmGuiForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public void SetField(string name, object value)
        {
            typeof(EvmGuiForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, value);
        }

        public void Receive(params byte[] bytes)
        {
            Array.Copy(bytes, Field<byte[]>("SerialPortIncomingData"), bytes.Length);
            typeof(EvmGuiForm).GetMethod("HandlePacketAvailable", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { bytes.Length });
        }

        /// <summary>
        /// Head, the payload with head, control and tail bytes escaped, then tail.
        /// </summary>
        public static byte[] Frame(char label, params byte[] payload)
        {
            List<byte> frame = new List<byte> { 0xDB, (byte)label };
            foreach (byte b in payload)
            {
                if (b == 0xDB || b == 0xDC || b == 0xDE)
                {
                    frame.Add(0xDC);
                }
                frame.Add(b);
            }
            frame.Add(0xDE);
            return frame.ToArray();
        }

        public void Dispose()
        {
            Form.Dispose();
        }
    }
}
