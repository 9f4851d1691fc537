/*
 * A console serial terminal: it lists the serial ports, opens the one the user types at 9600 baud
 * 8N1, and echoes incoming text from a background polling thread. The main loop parses each input
 * line of whitespace-separated numbers into bytes and writes them followed by a carriage return.
 * Both threads share the one static port, which must be opened before the listener starts.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace ROV
{
    class Program
    {
        /// <summary>
        /// Static so the static listen thread can reach the same port.
        /// </summary>
        internal static SerialPort serial;

        static void Main(string[] args)
        {
            new Program();
        }

        public Program()
        {
            serial = new SerialPort();
            displayAvailableConnections();
            createSerial();

            Thread receiveThread = startReceiveThread();

            Console.WriteLine("Enter the string of data (space separated) to send out");            
            while (true)
            {
                String str = Console.ReadLine();
                // ReadLine returns null at end of input, which also ends the loop.
                if (str == null || str.Equals("quit"))
                {
                    break;
                }

                // A null separator splits on any whitespace; a blank line gives zero bytes but
                // still sends the carriage return.
                String[] arr = str.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                byte[] data = new byte[arr.Length];
                try
                {
                    for(int i=0;i<arr.Length;i++)
                    {
                        // Values outside 0–255 fail in ToByte, such as "300" or "-1"; text fails
                        // in ToInt16. Either way the whole line is dropped.
                        short temp = Convert.ToInt16(arr[i]);
                        data[i] = Convert.ToByte(temp);
                    }
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    Console.WriteLine(e.Message);
                    continue;
                }
                serial.Write(data, 0, data.Length);
                // Sends only the NewLine string, which is set to "\r"; "65 66" goes out as 0x41
                // 0x42 0x0D.
                serial.WriteLine("");
            }            

            // The listener is aborted before the port it polls is closed.
            receiveThread.Abort();
            serial.Close();

            Console.WriteLine("Done (press return)");
            Console.ReadLine();
         }    

        private void displayAvailableConnections()
        {            
            foreach (string s in SerialPort.GetPortNames())
            {
                Console.WriteLine(s);
            }
        }

        private void createSerial()
        {
            Console.WriteLine("Enter one of the above COM ports");
            serial.PortName = Console.ReadLine();
            serial.BaudRate = 9600;
            serial.Parity = Parity.None;
            serial.DataBits = 8;
            serial.StopBits = StopBits.One;
            serial.Handshake = Handshake.None;
            serial.DtrEnable = false;
            serial.NewLine = "\r";
            serial.ReadTimeout = 500; //0.5 seconds
            serial.WriteTimeout = 500; //0.5 seconds 
            Console.WriteLine("opening");
            serial.Open();
            Console.WriteLine("opened");
        }

        private System.Threading.Thread startReceiveThread()
        {
            System.Threading.Thread receiveThread = new System.Threading.Thread(new System.Threading.ThreadStart(listen));
            receiveThread.Start();
            return receiveThread;
        }

        public static void listen()
        {            
            while(true)
            {
                // Polls rather than blocking, sleeping 1 ms when nothing is buffered.
                if (serial.BytesToRead > 0 )
                {
                    Console.Write(serial.ReadExisting());                    
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
        }
    }
}
