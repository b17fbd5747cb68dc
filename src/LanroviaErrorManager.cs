/*
 * Reports errors through message boxes captioned with ApplicationName, a modal dialog that returns
 * its "show next time" choice, an appended log file, and minidumps written with dbghelp.dll. The
 * log and the dump share a desktop base name stamped when the class is first used, so one run
 * keeps writing to the same pair of files. Every ShowErrorDialog overload fills in defaults (no
 * owner, error icon, no exception) and ends in the four-argument one, which passes the message to
 * WriteError and then shows it. The dump overloads narrow the same way to the three-argument
 * WriteDump, which chooses between the two native declarations.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Lanrovia.Common
{
    public static class LanroviaErrorManager
    {
        /// <summary>
        /// MiniDumpExceptionInformation structure.
        /// http://msdn.microsoft.com/en-us/library/ms680371(v=vs.85).aspx
        /// </summary>
        [StructLayout(LayoutKind.Sequential,Pack = 4)]
        public struct MiniDumpExceptionInformation
        {
            /// <summary>
            /// Sequential layout with Pack = 4 fixes the field offsets that the native
            /// MiniDumpWriteDump reads, so the order must stay as is. ClientPointers is marshalled
            /// as a 4-byte BOOL.
            /// </summary>
            public uint ThreadId;
            public IntPtr ExceptionPointers;
            [MarshalAs(UnmanagedType.Bool)]
            public bool ClientPointers;
        }

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/ms680360(v=vs.85).aspx
        /// </summary>
        [Flags]
        public enum Option : uint
        {
            /// <summary>
            /// The values mirror the native MINIDUMP_TYPE bit flags and are passed through as a
            /// uint, so they must not change. They can be combined with |; for example,
            /// WithFullMemory | WithHandleData is 0x6.
            /// </summary>
            Normal                             = 0x00000000,
            WithDataSegs                       = 0x00000001,
            WithFullMemory                     = 0x00000002,
            WithHandleData                     = 0x00000004,
            FilterMemory                       = 0x00000008,
            ScanMemory                         = 0x00000010,
            WithUnloadedModules                = 0x00000020,
            WithIndirectlyReferencedMemory     = 0x00000040,
            FilterModulePaths                  = 0x00000080,
            WithProcessThreadData              = 0x00000100,
            WithPrivateReadWriteMemory         = 0x00000200,
            WithoutOptionalData                = 0x00000400,
            WithFullMemoryInfo                 = 0x00000800,
            WithThreadInfo                     = 0x00001000,
            WithCodeSegs                       = 0x00002000,
            WithoutAuxiliaryState              = 0x00004000,
            WithFullAuxiliaryState             = 0x00008000,
            WithPrivateWriteCopyMemory         = 0x00010000,
            IgnoreInaccessibleMemory           = 0x00020000,
            ValidTypeFlags                     = 0x0003ffff,
        }

        /// <summary>
        /// 例外の情報を渡すかどうか
        /// http://msdn.microsoft.com/en-us/library/ms680360(v=vs.85).aspx
        /// </summary>
        public enum ExceptionInfo
        {
            /// <summary>
            /// 多機能Deb用 dwThreadId = 0
            /// </summary>
            None = 0,

            /// <summary>
            /// Present: ThreadId and ExceptionPointers contain security records.
            /// http://msdn.microsoft.com/en-us/library/ms680371(v=vs.85).aspx
            /// </summary>
            Present,
        }

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/ms680360(v=vs.85).aspx
        /// </summary>
        [DllImport("dbghelp.dll", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool MiniDumpWriteDump(
           IntPtr hProcess,
           uint processId,
           SafeHandle hFile,
           uint dumpType,
           ref MiniDumpExceptionInformation expParam,
           IntPtr userStreamParam,
           IntPtr callbackParam);

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/ms680360(v=vs.85).aspx
        /// </summary>
        [DllImport("dbghelp.dll", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern bool MiniDumpWriteDump(
           IntPtr hProcess,
           uint processId,
           SafeHandle hFile,
           uint dumpType, 
           IntPtr expParam, 
           IntPtr userStreamParam, 
           IntPtr callbackParam);

        /// <summary>
        /// The caption for every message box shown here. The static constructor sets a default that
        /// callers may replace.
        /// </summary>
        public static string ApplicationName { get; set; }

        /// <summary>
        /// 現在実行しているスレッドのスレッドIDを返す
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms683183%28v=vs.85%29.aspx
        /// </summary>
        /// <returns>Thread Id</returns>
        [DllImport("kernel32.dll")]
        static extern uint GetCurrentThreadId();

        public static event ErrorHandler ErrorEvent;
        
        /// <summary>
        /// Runs once per process before first use, so the file name keeps the minute of first use;
        /// a first use at 09:30 gives a name ending in _0930. Two processes started in the same
        /// minute share the same files.
        /// </summary>
        static LanroviaErrorManager()
        {
            errorLogFileName = string.Format("TorsaviaError_{0:yyyyMMdd_HHmm}", DateTime.Now);
            ApplicationName = "Torsavia OMP";
        }

        /// <summary>
        /// The base name has no extension; WriteLog appends .txt and the parameterless WriteDump
        /// appends .dmp.
        /// </summary>
        static string errorLogFileName;

        #region ShowErrorDialog

        public static void ShowErrorDialog(string message)
        {
            ShowErrorDialog(null, message, MessageBoxIcon.Error, null);
        }

        /// <summary>
        /// Blocks until the dialog closes and returns its check box state, which starts checked, so
        /// the result is true unless the user unticks it. Unlike ShowErrorDialog, this path does
        /// not call WriteError.
        /// </summary>
        public static bool ShowErrorDialogEx(string message)
        {
            using (FormErrorMotion form = new FormErrorMotion(message))
            {
                form.ShowDialog();
                return form.IsNextShow;
            }
        }

        public static void ShowErrorDialog(string message, MessageBoxIcon icon)
        {
            ShowErrorDialog(null, message, icon, null);
        }

        public static void ShowErrorDialog(IWin32Window parent, string message, MessageBoxIcon icon)
        {
            ShowErrorDialog(parent, message, icon, null);
        }

        public static void ShowErrorDialog(string message, Exception ex)
        {
            ShowErrorDialog(null, message, MessageBoxIcon.Error, ex);
        }

        public static void ShowErrorDialog(string message, MessageBoxIcon icon, Exception ex)
        {
            ShowErrorDialog(null, message, icon, ex);
        }

        /// <summary>
        /// The message goes to WriteError before the box is shown. A null parent, which all the
        /// shorter overloads pass, shows the box without an owner window.
        /// </summary>
        public static void ShowErrorDialog(IWin32Window parent, string message, MessageBoxIcon icon, Exception ex)
        {
            //ログに書き出しておく
            WriteError(message, ex, icon);

            //現状、エラーも何もログの意味を持たないので、分ける意味ないし
            string messageBoxMessage = message;

            //エラーを投げていく
            MessageBox.Show(parent, messageBoxMessage, ApplicationName, MessageBoxButtons.OK, icon); 
        }

        #endregion

        #region WriteError

        /// <summary>
        /// Both short overloads default the icon to Error; the first also passes no exception.
        /// </summary>
        public static void WriteError(string message)
        {
            LanroviaErrorManager.WriteError(message, null, MessageBoxIcon.Error);
        }

        public static void WriteError(string message, Exception ex)
        {
            LanroviaErrorManager.WriteError(message, ex, MessageBoxIcon.Error);
        }

        public static void WriteError(string message, Exception ex, MessageBoxIcon icon)
        {
            WriteLog(ex == null ? message : message + Environment.NewLine + ex);
            if (ErrorEvent != null) ErrorEvent(message, ex);
        }

        #endregion
 
        #region Write Log

        /// <summary>
        /// LOG を書き出すだけのもの
        /// </summary>
        /// <param name="message"></param>
        public static void WriteLog(string message)
        {
            // Any failure to build the path, open the file or write to it is caught here, so
            // WriteLog never throws to its caller.
            try
            {
                // Each call reopens the desktop file in append mode, so entries accumulate for the
                // whole run.
                string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), errorLogFileName) + ".txt";
                using (StreamWriter sw = new StreamWriter(filename, true))
                {
                    // Each entry is a header line with the local time, followed by the message on
                    // the next line.
                    sw.WriteLine("[Log:{0}]", DateTime.Now.ToString());
                    sw.WriteLine(message);
                }
            }
            catch (Exception e)
            {
                //多分現状ここで逃げる
            }
        }

        #endregion

        #region Write Dump

        /// <summary>
        /// {DLL : dbghelp.dll}Function into which output ExceptionInfo.(Result Determination of true or false)
        /// http://msdn.microsoft.com/en-us/library/ms680360(v=vs.85).aspx
        /// </summary>
        /// <param name="fileHandle">ターゲットファイルへのハンドル</param>
        /// <param name="options">ダンプストリームに記述される情報の種別を制御するbit field.</param>
        /// <param name="exceptionInfo">例外の情報を渡すかどうか</param>
        /// <returns>出力成功判定</returns>
        public static bool WriteDump(SafeHandle fileHandle, Option options, ExceptionInfo exceptionInfo)
        {
            Process process = Process.GetCurrentProcess();
            IntPtr handle = process.Handle;
            uint pid = (uint)process.Id;

            MiniDumpExceptionInformation exp;
            // The native structure takes the native thread id, so it comes from kernel32 rather
            // than from the managed thread.
            exp.ThreadId = GetCurrentThreadId();
            exp.ClientPointers = false;
            exp.ExceptionPointers = IntPtr.Zero;

            // If no exception pointer is available the field stays zero, and the next branch then
            // writes the dump without exception data even though Present was requested.
            if (exceptionInfo == ExceptionInfo.Present)
                exp.ExceptionPointers = Marshal.GetExceptionPointers();

            bool success = false;

            // With no exception pointer, the overload taking IntPtr passes a null parameter. The
            // ref overload would always pass the structure's address.
            if(exp.ExceptionPointers == IntPtr.Zero)
                success = MiniDumpWriteDump(
                            handle,
                            pid,
                            fileHandle,
                            (uint)options,
                            IntPtr.Zero,
                            IntPtr.Zero,
                            IntPtr.Zero);
            else
                success = MiniDumpWriteDump(
                            handle,
                            pid,
                            fileHandle,
                            (uint)options,
                            ref exp,
                            IntPtr.Zero,
                            IntPtr.Zero);

            // False means the native call failed. SetLastError is set on the import, so
            // Marshal.GetLastWin32Error called right after it gives the reason.
            return success;
        }

        /// <summary>
        /// {DLL : dbghelp.dll}例外の情報を渡さずにダンプを出力する
        /// </summary>
        /// <param name="fileHandle">ターゲットファイルへのハンドル</param>
        /// <param name="dumpType">ダンプストリームに記述される情報の種別を制御するbit field.</param>
        /// <returns></returns>
        public static bool WriteDump(SafeHandle fileHandle,Option dumpType)
        {
            // With None, the dump never carries exception information, even when this is called
            // inside a catch block.
            return WriteDump(fileHandle, dumpType, ExceptionInfo.None);
        }

        /// <summary>
        /// {DLL : dbghelp.dll}デスクトップにフルメモリのダンプファイルを出力する
        /// </summary>
        /// <returns></returns>
        public static bool WriteDump()
        {
            // Uses the same desktop base name as the log with .dmp. FileMode.Create overwrites a
            // dump left by an earlier call in the same run.
            var filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), errorLogFileName + ".dmp");
            using (var fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.Write))
            {
                // A full-memory dump holds the process's readable memory, so the file can grow as
                // large as the process itself. The stream closes the file only after the native
                // call returns.
                return WriteDump(fileStream.SafeFileHandle, Option.WithFullMemory);
            }
        }



        #endregion
    }
}
