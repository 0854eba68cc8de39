using System;
using System.IO;
using System.Windows.Forms;

namespace ElveRo.Evvotor.Converter
{
    public class Program
    {
        /// <summary>
        /// CalmeVo conversion
        /// </summary>
        /// Assumes an SPM repository is created
        /// <param name="args">
        /// 0 - Evvotor project name
        /// </param>
        /// <returns>0 on success</returns>
        public static int Main(string[] args)
        {
            int errorCode = 0;

            // Display about box and early exit unless the right command line is present
            if (args.Length == 0)
            {
                System.Console.WriteLine("Invalid command line");
                System.Console.WriteLine(" Usage: CalmeVo file [PG5=14xxx or 20xxx] [P1=1 or 0]");

                // Display splash screen if no command line is provided.
                AboutBox1 splash = new AboutBox1();
                splash.ShowDialog(null);
                return -1;
            }

            int pgVersion = 0;
            bool bP1 = false;

            // Parse the command line
            for (int i = 1; i < args.Length; i++)
            {
                string[] parms = args[i].Split('=');
                if (parms.Length > 1)
                {
                    if (parms[0].Equals("PG5", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            pgVersion = Convert.ToInt32(parms[1]);
                        }
                        catch ( FormatException )
                        {
                            // A PG5 value that is not a number falls back to 20000. An overflowing
                            // value throws OverflowException, which is not caught here.
                            pgVersion = 20000;
                        }
                    }
                    else if (parms[0].Equals("P1", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            // P1 is true only for the exact value 1. Any other number or text
                            // leaves it false.
                            bP1 = (Convert.ToInt32(parms[1]) == 1);
                        }
                        catch (FormatException)
                        {
                            bP1 = false;
                        }
                    }
                }
            }

            Console.WriteLine("EvvoTor goes BACnet conversion script start");

            // Validate the existance we will be converting
            if (!File.Exists(args[0]))
            {
                // The message only warns and does not return, so conversion is still attempted on
                // the missing file.
                MessageBox.Show(string.Format("File not found:\n\n{0}", args[0]),
                              "CalmeVo error",
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Error);
            }

            // If we are P1 file format then use the P1 generator
            if (bP1 == true)
            {
                // The P1 path also scans its log for errors. The other path closes its log without
                // doing that.
                EvvotorP1 convert = new EvvotorP1(args[0], pgVersion);
                errorCode = convert.Generate();
                ParseErrors(convert.LogFile);
            }
            else
            {
                CalmeVo convert = new CalmeVo(args[0], pgVersion);

                // Read in the symbole table and replace indirect references
                EvvoTor_Symbols symbols = new EvvoTor_Symbols(pgVersion, convert.LogFileStream);

                // Read in $.sy5 and check files for name replacements
                symbols.readSymbols(args[0], "_Global.sy5", false);  // Global application symbol file
                // The global symbols are read before the P1 symbol file, so this order must be
                // kept.
                symbols.readSymbols(args[0], "P1_IP_Symbol.sy5", true);       // P1 symbol file

                try
                {
                    // Convert the file
                    errorCode = convert.convert(symbols);
                }
                catch (Exception ex)
                {
                    // The "Error:" prefix is the marker that ParseErrors counts.
                    convert.LogFileStream.WriteLine("Error: " + ex.Message);
                    errorCode = -1;
                }
                // write end time to log file
                convert.LogFileStream.WriteLine("\nEvvoTor goes BACnet conversion script finished status={0} {1}", errorCode, DateTime.Now.ToString());

                // close the log file
                convert.LogFileStream.Close();
             }
            return errorCode;
        }

        // Check for errors in our log file
        public static void ParseErrors(string filename)
        {
            int errorCount = 0;
            try
            {
                // FileShare.ReadWrite lets the log be read even while another handle still has it
                // open for writing.
                FileStream fileHandle = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                using (TextReader tr = new StreamReader(fileHandle))
                {
                    string line;
                    while ((line = tr.ReadLine()) != null)
                    {
                        // local error check?
                        if (line.StartsWith("Error:"))
                        {
                            ++errorCount;
                        }
                    }
                    tr.Close();
                }
            }
            catch (Exception ex)
            {
                // an exception occured while reading file
                System.Console.WriteLine("The file {0} could not be read:", filename);
                System.Console.WriteLine(ex.Message);
            }

            // If any errors alert the user
            if (errorCount != 0)
            {
                // If the file cannot be read, errorCount stays 0 and no dialog is shown. Only the
                // console message remains.
                string message = string.Format("Found {0} errors during the convertion see\n\n{1} for details",
                    errorCount, filename );
                MessageBox.Show(message,
                                "Convertion errors",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);

            }
        }
    }
}
