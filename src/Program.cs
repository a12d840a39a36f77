/*
 * Chooses the startup path from the first command-line argument. With "-cooked" it tries a restore
 * from the storage card. If that restore doesn't succeed, it writes a startup shortcut that
 * relaunches the program with "-firststart", then exits without showing any window. With
 * "-firststart" it deletes that shortcut and opens the main form, as it also does with no argument
 * or any other argument.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace HTCWeatherMaster
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main(string[] args)
        {
            string sFile;

            if (args.Length > 0)
            {
                if (args[0] == "-cooked")
                {
                    //already syncing? use that first
                    if (File.Exists("\\Storage Card\\HTCWMAC.XML"))
                    {
                        // When the restore reports success, the method ends here and no shortcut
                        // is written.
                        if (MainForm.DoRestore())
                            return;
                    }
                    if (!File.Exists(@"\Windows\Startup\WeatherSet.lnk"))
                    {
                        sFile = @"\Windows\HTCWeatherMaster.exe -firststart";
                        // Prefixes the command with its character count and "#", so the
                        // 41-character command becomes "41#\Windows\HTCWeatherMaster.exe
                        // -firststart".
                        sFile = sFile.Length.ToString() + "#" + sFile;
                        using (FileStream f = new FileStream(@"\Windows\Startup\WeatherSet.lnk",
                            FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                        {
                            using (StreamWriter sw = new StreamWriter(f))
                            {
                                sw.WriteLine(sFile);
                            }
                        }
                    }
                    return;
                }
                else if (args[0] == "-firststart")
                {
                    // clear the attributes of the original lnk file and delete it,
                    // so Today doesn't show a broken link
                    sFile = @"\Windows\Startup\WeatherSet.lnk";
                    if (File.Exists(sFile))
                    {
                        FileInfo fi = new FileInfo(sFile);
                        // The attributes are reset to Normal first because File.Delete fails on a
                        // read-only file.
                        fi.Attributes = FileAttributes.Normal;
                        File.Delete(sFile);
                    }
                }
            }
            // Reached with no argument, with "-firststart", or with any unrecognised argument.
            Application.Run(new MainForm());
        }
    }
}
