using System;
using System.Text;
using System.Collections.Generic;

namespace ElveRo.Evvotor.Converter.Utils
{
    /// <summary>
    /// Talks to the SitePlan Manager window through registered window messages, global atoms and
    /// WM_COPYDATA. Every call fails softly when the window is not found.
    /// </summary>
    public static class SPM
    {
        // Based on the SitePlan Manager API

        #region Private Fields

        private const UInt32 WM_COPYDATA = 0x004A;
        /// <summary>
        /// RegisterWindowMessage returns the same ID for the same string in every process, so both
        /// sides agree on these message numbers.
        /// </summary>
        private static UInt32 msgFilePartOfDevice = Win32Class.RegisterWindowMessage("Saia52.FilePartOfDevice");
        private static UInt32 msgGetDevicePath = Win32Class.RegisterWindowMessage("Saia52.GetDevicePath");
        private static UInt32 msgAddOrDeleteFile = Win32Class.RegisterWindowMessage("Saia52.AddOrDeleteFile");
        private const String SpmWClass = "Saia52:SpmWClass";

        #endregion

        #region Public Functions

        public static String GetDevicePath()
        {
            // Find the SitePlan Manager Window
            //
            UIntPtr hSPM = FindSPMWindow();
            if (hSPM == UIntPtr.Zero)
                return String.Empty;

            // The SitePlan Manager will return an atom (a reference to a global string)
            // generating this atom the integration API has added us as global user.
            UInt16 atom = (UInt16)(UInt32)Win32Class.SendMessage(hSPM, msgGetDevicePath, UIntPtr.Zero, UIntPtr.Zero);
            if (atom == 0)
                return String.Empty;

            // Retrieve the atom (reference to string) for our process by calling the Win32 API function GlobalGetAtomName.
            // It retrieves the name of the global atom.
            // Note: We are responsible to free the global atom!
            StringBuilder sbAtomName = new StringBuilder(1024);
            UInt32 cnt = Win32Class.GlobalGetAtomName(atom, sbAtomName, 1024);

            // Free the atom
            if (atom != 0)
                Win32Class.GlobalDeleteAtom(atom);

            // If the atom was not retrieved, then does this process has not a matched (SitePlan Manager) device file!
            if (cnt == 0)
                return String.Empty;

            return sbAtomName.ToString();
        }

        public static String GetDevicePath(String fileName)
        {
            // Split the fileName
            List<String> list = Misc.SplitFileName(fileName);

            // If length is smaller than 3, then graph base is not correctly set
            if (list.Count < 3)
                return String.Empty;

            // Modify the parentfolder by the internal name extension of a SitePlan Manager Device file.
            // Attention, this is a workaround because there is not yet a function to retrieve the device
            // paths from the SitePlan Manager.
            list[list.Count - 1] = list[list.Count - 2] + ".saia5pc";

            // Merge the fileName again
            return Misc.MergeFileName(list);
        }

        public static Boolean IsFilePartOfDevice(String fileName)
        {
            // Find the SitePlan Manager Window
            //
            UIntPtr hSPM = FindSPMWindow();
            if (hSPM == UIntPtr.Zero)
                return false;

            // Get the devide path
            String devicePath = GetDevicePath(fileName);
            if (devicePath == String.Empty)
                return false;

            // Generate atoms from fileName and devicePath by calling the Win32 API function GlobalAddAtom
            // The SitePlan Manager use atoms to specify filenames.
            // Note: We are responsible to free the global atom! But not directly!
            UInt16 aHighWord = Win32Class.GlobalAddAtom(fileName);
            UInt16 aLowWord = Win32Class.GlobalAddAtom(devicePath);

            // Send message to SitePlan Manager
            UIntPtr ret = Win32Class.SendMessage(hSPM, msgFilePartOfDevice, (UIntPtr)aHighWord, (UIntPtr)((UInt32)aLowWord << 16));

            return (ret != UIntPtr.Zero);
        }

        public static int SendMessageToSPM(int appID, String sMessage)
        {
            // Find the SitePlan Manager Window
            //
            UIntPtr hSPM = FindSPMWindow();
            if (hSPM == UIntPtr.Zero)
                return -1;

            // Send message to SitePlan Manager
            COPYDATASTRUCT cds;
            cds.dwData = (UIntPtr)(UInt32)appID;
            // The length counts the bytes of the ANSI form of lpData plus a terminator.
            cds.cbData = (UInt32)(Encoding.Default.GetByteCount(sMessage) + 1);
            cds.lpData = sMessage;

            return Win32Class.SendMessageCOPYDATA(hSPM, WM_COPYDATA, UIntPtr.Zero, ref cds);
        }

        public static Boolean AddFile(String path, Boolean bLink, Boolean bSymbol)
        {
            // Find the SitePlan Manager Window
            //
            UIntPtr hSPM = FindSPMWindow();
            if (hSPM == UIntPtr.Zero)
                return false;

            // Check if the specified file is part of a device
            String devicePath = GetDevicePath(path);
            if (devicePath == String.Empty)
                return false;

            // Set flags
            Int32 wParam = (bLink == true) ? 0 : 2;
            if (bSymbol == true)
                wParam |= 4;

            // Generate atoms from path and devicePath by calling the Win32 API function GlobalAddAtom
            // The SitePlan Manager use atoms to specify filenames.
            // Note: We are responsible to free the global atom! But not directly!
            UInt16 aHighWord = Win32Class.GlobalAddAtom(devicePath);
            UInt16 aLowWord = Win32Class.GlobalAddAtom(path);
            // The device-path atom goes in the low word and the file-path atom in the high word.
            // The receiver is left to free both.
            UInt32 lParam = (UInt32)aHighWord | ((UInt32)aLowWord << 16);

            // Send message to SitePlan Manager.
            // The the SitePlan Manager should add the specified file to the currently opened device file
            // The behaviour can be controlled by providing flags in the wParam parameter. 
            UIntPtr ret = Win32Class.SendMessage(hSPM, msgAddOrDeleteFile, (UIntPtr)(UInt64)wParam, (UIntPtr)lParam);

            return (ret != UIntPtr.Zero);
        }

        public static bool LogMessageToSpm(String message)
        {
            return SPGDisplayMessage(message, 0);
        }

        public static bool LogErrorToSpm(String message)
        {
            return SPGDisplayMessage(message, 2);
        }

        public static bool LogWarningToSpm(String message)
        {
            return SPGDisplayMessage(message, 1);
        }

        #endregion

        #region Private Functions

        private static UIntPtr FindSPMWindow()
        {
            return Win32Class.FindWindow(SpmWClass, null);
        }

        private static Boolean SPGDisplayMessage(String sMessage, int msgType)
        {
            // Find the SitePlan Manager Window
            //
            UIntPtr hSPM = FindSPMWindow();
            if (hSPM == UIntPtr.Zero)
                return false;

            // Show to the SitePlan Manager
            COPYDATASTRUCT cds; 
            // The constant plus msgType selects the message kind: 0 for info, 1 for warning, 2 for
            // error, as used by the Log helpers above.
            cds.dwData = (UIntPtr)(0xAAAA0000 + (UInt32)msgType);
            cds.cbData = (UInt32)(Encoding.Default.GetByteCount(sMessage) + 1);
            cds.lpData = sMessage;

            Win32Class.SendMessageCOPYDATA(hSPM, WM_COPYDATA, UIntPtr.Zero, ref cds);

            // Always returns true once the window is found. The reply to WM_COPYDATA is not
            // checked.
            return true;
        }

        #endregion
    }
}
