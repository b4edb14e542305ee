/*
 * Extracts three embedded PowerShell scripts into a new folder, checks each against a fixed
 * SHA-256 hash, and then runs the install script through Windows PowerShell. In verify-only mode
 * it stops after the checks and leaves a pass marker or an error file in the given folder. In
 * every other mode it shows failures in a message box and afterwards deletes the temporary folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;

internal class Setup
{
    /// <summary>
    /// Names and Hashes are parallel arrays: Hashes[i] is the lowercase hex SHA-256 of the resource
    /// Names[i], and each name serves as both the manifest resource name and the output file name.
    /// </summary>
    static string[] Names = { "AgeOfOaths-Launcher.ps1", "Boot-AgeOfOaths.ps1", "Install-AgeOfOaths.ps1" };
    static string[] Hashes = { "0b91b5492730c48f69b51c294220e447b6d00b7ddc99ef1b4cbfa20d3eed9111", "c0e70c1935031dbcb832a48544ba11b88283cc8eaed8103c6af1a95dc6748c63", "05371dc42ef0eeec364e812e70e6ab89c640b9631b851a46a8a9a5d160aa228c" };

    [STAThread]
    static int Main(string[] args)
    {
        string target = null;
        // Both modes need exactly two arguments, with the path second; any other non-empty
        // argument list is rejected below.
        bool verifyOnly = args.Length == 2 && args[0] == "--verify-only";
        bool preview = args.Length == 2 && args[0] == "--preview";
        try
        {
            if (args.Length != 0 && !verifyOnly && !preview)
            {
                throw new Exception("Unbekannte Setup-Option.");
            }
            // Without verify-only, a unique temp folder is named from a GUID in "N" format, which
            // is 32 hex digits without dashes.
            target = verifyOnly ? Path.GetFullPath(args[1]) : Path.Combine(Path.GetTempPath(), "AgeOfOaths-Setup-" + Guid.NewGuid().ToString("N"));
            // An existing folder is refused, so the verify-only path must not exist yet.
            if (Directory.Exists(target))
            {
                throw new Exception("Setup-Ziel existiert bereits.");
            }
            Directory.CreateDirectory(target);
            Assembly assembly = Assembly.GetExecutingAssembly();
            for (int index = 0; index < Names.Length; index++)
            {
                string path = Path.Combine(target, Names[index]);
                using (Stream stream = assembly.GetManifestResourceStream(Names[index]))
                using (FileStream fileStream = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
                {
                    if (stream == null)
                    {
                        throw new Exception("Setup-Datei fehlt.");
                    }
                    stream.CopyTo(fileStream);
                }
                using (SHA256 sha256 = SHA256.Create())
                using (FileStream fileStream = File.OpenRead(path))
                {
                    // BitConverter yields text like "0B-91-…", so the dashes are removed and the
                    // result is lowercased to match the Hashes format.
                    string hash = BitConverter.ToString(sha256.ComputeHash(fileStream)).Replace("-", "").ToLowerInvariant();
                    if (hash != Hashes[index])
                    {
                        throw new Exception("Setup-Datei ist beschädigt.");
                    }
                }
            }
            // Verify-only never starts PowerShell, and the finally block keeps its folder so the
            // caller can read the marker.
            if (verifyOnly)
            {
                File.WriteAllText(Path.Combine(target, "verified.txt"), "SETUP_EXE_PAYLOADS_PASS");
                return 0;
            }
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"WindowsPowerShell\v1.0\powershell.exe"));
            start.Arguments = "-STA -NoProfile -ExecutionPolicy Bypass -File \"" + Path.Combine(target, "Install-AgeOfOaths.ps1") + "\"";
            // The preview path is passed to the script as an absolute path.
            if (preview) start.Arguments += " -Preview \"" + Path.GetFullPath(args[1]) + "\"";
            start.UseShellExecute = false;
            start.CreateNoWindow = true;
            start.WindowStyle = ProcessWindowStyle.Hidden;
            // The call blocks until the script exits and then returns the script's exit code as
            // its own.
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
        catch (Exception ex)
        {
            // Verify-only reports errors only through error.txt, and only if the target folder was
            // created; every failure returns 1.
            if (verifyOnly)
            {
                if (target != null && Directory.Exists(target))
                {
                    File.WriteAllText(Path.Combine(target, "error.txt"), ex.Message);
                }
            }
            else
            {
                MessageBox.Show(ex.Message, "Age of Oaths – Einrichtung", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return 1;
        }
        finally
        {
            // Deletion happens only when the target lies under the temp path, and any error during
            // deletion is ignored.
            if (!verifyOnly && target != null && Path.GetFullPath(target).StartsWith(Path.GetFullPath(Path.GetTempPath()), StringComparison.OrdinalIgnoreCase))
            {
                try { Directory.Delete(target, true); } catch { }
            }
        }
    }
}
