/*
 * Finds a bundled application next to the running executable, unpacks it from a zip archive when
 * needed, and starts it with the current user's login details on the command line. A ZipTool
 * instance holds only an archive path: OpenArchive must come before UnPackTo, and Dispose just
 * clears the path. LLTUnpack decides from which of the executable and the archive exist whether to
 * extract, and StartLLT launches the executable only if it is present.
 */
using System;
using System.Linq;
using System.Text;

using System.IO;
using System.Diagnostics;
using Ionic.Zip;
using Lifelong.Silverlight.UI;
using System.Windows;

namespace LifelongWpf.Classes
{
    public class ZipTool : IDisposable
    {
        private string archFile = "";

        public void OpenArchive(string archivePath)
        {
            archFile = archivePath;
        }

        public void UnPackTo(string folderOut)
        {
            // Entry names are read as UTF-8, and every entry overwrites any existing file; the
            // archive is closed when the using block ends, even if extraction throws.
            using (ZipFile zip = Ionic.Zip.ZipFile.Read(archFile, new ReadOptions() { Encoding = Encoding.UTF8 }))
            {
                zip.ExtractAll(folderOut, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
            }
        }

        public void Dispose()
        {
            archFile = string.Empty;
        }

        public static string BasePath
        {
            get
            {
                // Resolves to the folder of the running process's main module, not to the current
                // working directory.
                return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            }
        }

        public static string LLTPath
        {
            get
            {
                return Path.Combine(BasePath, "LifelongTribute");
            }
        }

        /// <summary>
        /// Returns false only when extraction fails or neither the executable nor the archive
        /// exists; with the executable present and no archive it does nothing and returns true.
        /// </summary>
        public static bool LLTUnpack()
        {
            bool success = true;
            if (!File.Exists(LLTPath + @"\Lifelong Tribute.exe"))
            {
                if (File.Exists(LLTPath + @"\lifelong_tribute.zip"))
                {
                    ZipTool zip = new ZipTool();
                    try
                    {
                        zip.OpenArchive(Path.Combine(ZipTool.BasePath, @"LifelongTribute\lifelong_tribute.zip"));
                        zip.UnPackTo(LLTPath);
                    }
                    catch
                    {
                        MessageBox.Show("Cannot run application. Try again or reinstall application.", UIHelper.MainWindow.Title);
                        success = false;
                    }
                    finally
                    {
                        zip.Dispose();
                    }
                    try
                    {
                        // The archive is deleted only after a successful extraction and a failed
                        // delete is ignored, so a leftover archive is extracted again on the next
                        // call, over the existing files.
                        if (success) File.Delete(LLTPath + @"\lifelong_tribute.zip");
                    }
                    catch { }
                }
                else
                {
                    MessageBox.Show("Cannot found application. Please reinstall Lifelong Publisher.", UIHelper.MainWindow.Title);
                    success = false;
                }
            }
            else
            {
                if (File.Exists(LLTPath + @"\lifelong_tribute.zip"))
                {
                    
                    // With the executable already present, a leftover archive gets up to two
                    // extraction attempts; only a failure on the second shows a message, and the
                    // loop stops at the first success.
                    for (int i = 0; i < 2; i++)
                    {
                        ZipTool zip = new ZipTool();
                        try
                        {
                            zip.OpenArchive(Path.Combine(ZipTool.BasePath, @"LifelongTribute\lifelong_tribute.zip"));
                            zip.UnPackTo(LLTPath);
                            success = true;
                        }
                        catch
                        {
                            if (i > 0)
                                MessageBox.Show("Cannot run application. Try again or reinstall application.", UIHelper.MainWindow.Title);
                            success = false;
                        }
                        finally
                        {
                            zip.Dispose();
                        }
                        try
                        {
                            if (success) File.Delete(LLTPath + @"\lifelong_tribute.zip");
                        }
                        catch { }
                        if (success) break;
                    }
                }
            }
            return success;
        }

        public static void StartLLT()
        {
            if (File.Exists(LLTPath + @"\Lifelong Tribute.exe"))
            {
                Process process = new Process();
                process.StartInfo = new ProcessStartInfo(LLTPath + @"\Lifelong Tribute.exe");
                // Arguments are added when either value is non-empty; a null value is passed as an
                // empty quoted string.
                if (!string.IsNullOrEmpty(UIHelper.CurrentUser.LLTLogin) ||
                    !string.IsNullOrEmpty(UIHelper.CurrentUser.LLTPassword))
                {
                    process.StartInfo.Arguments = string.Format("-login {0} -password {1}",
                        QuoteArgument(UIHelper.CurrentUser.LLTLogin), QuoteArgument(UIHelper.CurrentUser.LLTPassword));
                }
                process.StartInfo.WorkingDirectory = LLTPath;
                process.Start();
            }
        }

        /// <summary>
        /// Wraps a value in double quotes by the Windows rule for parsing quoted arguments: a run
        /// of backslashes is doubled only before a quote or the closing quote, and each quote gets
        /// one extra backslash. For a\"b the result is "a\\\"b", and for c:\d\ it is "c:\d\\".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value ?? string.Empty)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                sb.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(ch);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
      }
}
