using System;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

namespace FluxRevision {
    /// <summary>
    /// Self-update handling. The program runs from a hidden copy of itself whose file name starts
    /// with "~".
    /// </summary>
    static class TelneLix {
        public static string VERSION = "4.11";
        static Thread updateThread;
        /// <summary>
        /// Crea una copia di lavoro del programma, se necessario
        /// </summary>
        /// <returns>true, se è stata copiata una versione</returns>
        public static bool CreateWorkingCopy() {
            if (AmITilde()) {
                return false;
            }
            else {
                String tildeFile = GetTildeFile();
                // controllo se ancora esiste la copia di lavoro
                if (File.Exists(tildeFile)) {
                    // Gives the exiting copy half a second to release its file before deletion.
                    Thread.Sleep(500);
                    File.Delete(tildeFile);
                    return true;
                }
                else {
                    // File.Copy fails if the target exists, which is why existence is checked
                    // first.
                    File.Copy(Application.ExecutablePath, tildeFile);
                    File.SetAttributes(tildeFile, FileAttributes.Hidden);

                    Process p = new Process();
                    p.StartInfo.FileName = tildeFile;
                    p.Start();

                    return true;
                }
            }
        }

        /// <summary>
        /// Cancello la copia di lavoro del programma, se attiva
        /// </summary>
        public static void DeleteWorkingCopy() {
            if (AmITilde()) {
                String originalFile = GetOriginalFile();
                Process p = new Process();
                p.StartInfo.FileName = originalFile;
                p.Start();
                try {
                    updateThread.Abort();
                }
                catch (Exception) { }
            }
        }

        public static void LaunchUpdateThread(int seconds) {
            updateThread = new Thread(CheckForUpdate);
            // seconds is boxed here and unboxed as Int32 in CheckForUpdate.
            updateThread.Start(seconds);
        }

        private static bool AmITilde() {
            String exeName = GetExeName();
            if (exeName.StartsWith("~"))
                return true;
            return false;
        }

        private static string GetOriginalFile() {
            // Substring(1) drops the leading "~".
            return System.IO.Path.Combine(Application.StartupPath, GetExeName().Substring(1));
        }

        private static string GetTildeFile() {
            return System.IO.Path.Combine(Application.StartupPath, "~" + GetExeName());
        }

        private static string GetExeName() {
            return System.IO.Path.GetFileName(Application.ExecutablePath);
        }

        /// <summary>
        /// Waits in one-second steps, then checks. Any failure, including network errors, is
        /// silently ignored.
        /// </summary>
        public static void CheckForUpdate(Object o) {
            try {
                Int32 seconds = (Int32)o;
                for (int i = 0; i < seconds; i++) {
                    Thread.Sleep(1000);
                }
                GetNetelneLix("https://www.cytaro.com/downloads");
            }
            catch (Exception) { }
        }

        private static bool GetNetelneLix(string url) {
            if (!url.EndsWith("/"))
                url += "/";
            string appName = GetExeName();
            // ".exe" and "~" are stripped so the original and the copy look up the same entry.
            if (appName.EndsWith(".exe"))
                appName = appName.Substring(0, appName.Length - 4);
            if (appName.StartsWith("~"))
                appName = appName.Substring(1);
            String[] xml = GetXmlVersionFile(url + "version.xml");
            double version;
            string path;
            if (GetVersionFromXml(appName, xml, out version, out path)) {
                if (path.StartsWith("/"))
                    path = path.Substring(1);

                string s = url + path;
                // With '.' as the decimal separator, VERSION parses the same in every culture.
                NumberFormatInfo provider = new NumberFormatInfo();
                provider.NumberDecimalSeparator = ".";

                double actualVersion = double.Parse(VERSION, provider);
                if (version > actualVersion) {
                    DialogResult result = MessageBox.Show(Form.ActiveForm, "An update of the software is available (" + version + "). Do you want to upgrade?", "Upgrade", MessageBoxButtons.YesNo);
                    if (result == DialogResult.Yes) {
                        // The download is written to appName + ".exe" in the startup folder. When
                        // running as the "~" copy, that is the original file rather than the
                        // running one.
                        if (DownloadFile(s, appName + ".exe")) {
                            result = MessageBox.Show(Form.ActiveForm, "Software successfully upgraded to version " + version + ". Please restart the application.", "Upgrade");
                        }
                        else {
                            MessageBox.Show("Update failed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }
                    }
                }
            }
            // Always returns false, whatever the outcome.
            return false;
        }

        private static bool DownloadFile(string path, string applicationName) {
            WebClient client = new WebClient();
            try {
                String destPath =
                    Path.Combine(Application.StartupPath, applicationName);
                client.DownloadFile(path, destPath);
            }
            catch (Exception e) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A line-based scan rather than an XML parse, so every tag must sit on its own line. After
        /// a matching name line inside an application element, following version and path lines are
        /// read until some other line appears. "&lt;version&gt;4.12&lt;/version&gt;" gives 4.12.
        /// Returns true only if version &gt; 0 and path is non-empty.
        /// </summary>
        private static bool GetVersionFromXml(string applicationName, String[] xml, out double version, out string path) {
            bool isRightApp = false;
            bool foundApp = false;
            version = -1;
            path = "";

            foreach (String s in xml) {
                if (isRightApp) {
                    if (s.Contains("<name>" + applicationName + "</name>")) {
                        foundApp = true;
                        continue;
                    }
                }

                if (foundApp) {
                    if (s.Contains("<version>")) {
                        String v = s.Trim().Replace("<version>", "").Replace("</version>", "");
                        NumberFormatInfo provider = new NumberFormatInfo();
                        provider.NumberDecimalSeparator = ".";
                        version = double.Parse(v, provider);
                    }
                    else if (s.Contains("<path>")) {
                        path = s.Trim().Replace("<path>", "").Replace("</path>", "");
                    }
                    else
                        foundApp = false;
                }

                if (s.Contains("<application>")) {
                    isRightApp = true;
                }
                if (s.Contains("</application>")) {
                    isRightApp = false;
                }
            }

            if (version > 0 && path.Length > 0)
                return true;
            else
                return false;
        }

        private static String[] GetXmlVersionFile(String url) {
            List<String> lines = new List<string>();

            WebClient client = new WebClient();
            Stream stream = client.OpenRead(url);
            StreamReader reader = new StreamReader(stream);
            String line;
            do {
                line = reader.ReadLine();
                if (line != null)
                    lines.Add(line);
            } while (line != null);
            reader.Close();
            stream.Close();
            return lines.ToArray();
        }

    }
}
