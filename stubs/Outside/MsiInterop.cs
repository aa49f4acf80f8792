// Stands in for the msi.dll P/Invoke declarations (WindowsInstaller.MsiInterop): the same calls and
// return codes, run by libmsi of Debian's msitools. A handle is the libmsi object's pointer.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WindowsInstaller
{
    public enum MsiDbPersistMode
    {
        ReadOnly = 0
    }

    public static class MsiInterop
    {
        private const uint ERROR_SUCCESS = 0;
        private const uint ERROR_INVALID_HANDLE = 6;
        private const uint ERROR_OPEN_FAILED = 110;
        private const uint ERROR_MORE_DATA = 234;
        private const uint ERROR_NO_MORE_ITEMS = 259;
        private const uint ERROR_BAD_QUERY_SYNTAX = 1615;
        private const uint ERROR_FUNCTION_FAILED = 1627;

        private const uint LIBMSI_DB_FLAGS_READONLY = 1;

        [DllImport("libmsi.so.0")]
        private static extern IntPtr libmsi_database_new(string path, uint flags, string persist, IntPtr error);
        [DllImport("libmsi.so.0")]
        private static extern IntPtr libmsi_query_new(IntPtr database, string query, IntPtr error);
        [DllImport("libmsi.so.0")]
        private static extern bool libmsi_query_execute(IntPtr query, IntPtr record, IntPtr error);
        [DllImport("libmsi.so.0")]
        private static extern IntPtr libmsi_query_fetch(IntPtr query, IntPtr error);
        // The marshaller frees the returned copy (free(), as g_free does).
        [DllImport("libmsi.so.0")]
        [return: MarshalAs(UnmanagedType.LPUTF8Str)]
        private static extern string libmsi_record_get_string(IntPtr record, uint field);

        // Read-only opening is the only mode provided.
        public static uint MsiOpenDatabase(string szDatabasePath, MsiDbPersistMode szPersist, out IntPtr phDatabase)
        {
            phDatabase = libmsi_database_new(szDatabasePath, LIBMSI_DB_FLAGS_READONLY, null, IntPtr.Zero);
            return phDatabase == IntPtr.Zero ? ERROR_OPEN_FAILED : ERROR_SUCCESS;
        }

        public static uint MsiDatabaseOpenView(IntPtr hDatabase, string szQuery, out IntPtr phView)
        {
            phView = IntPtr.Zero;
            if (hDatabase == IntPtr.Zero)
                return ERROR_INVALID_HANDLE;
            phView = libmsi_query_new(hDatabase, szQuery, IntPtr.Zero);
            return phView == IntPtr.Zero ? ERROR_BAD_QUERY_SYNTAX : ERROR_SUCCESS;
        }

        public static uint MsiViewExecute(IntPtr hView, IntPtr hRecord)
        {
            if (hView == IntPtr.Zero)
                return ERROR_INVALID_HANDLE;
            return libmsi_query_execute(hView, hRecord, IntPtr.Zero) ? ERROR_SUCCESS : ERROR_FUNCTION_FAILED;
        }

        // As in msi.dll, a fetch past the last row gives ERROR_NO_MORE_ITEMS and a zero record handle.
        public static uint MsiViewFetch(IntPtr hView, ref IntPtr phRecord)
        {
            if (hView == IntPtr.Zero)
                return ERROR_INVALID_HANDLE;
            phRecord = libmsi_query_fetch(hView, IntPtr.Zero);
            return phRecord == IntPtr.Zero ? ERROR_NO_MORE_ITEMS : ERROR_SUCCESS;
        }

        // pcchValueBuf holds the buffer size in characters and receives the length of the value;
        // a value that does not fit is cut and ERROR_MORE_DATA returned.
        public static uint MsiRecordGetString(IntPtr hRecord, uint iField, StringBuilder szValueBuf, ref uint pcchValueBuf)
        {
            if (hRecord == IntPtr.Zero)
                return ERROR_INVALID_HANDLE;
            string value = libmsi_record_get_string(hRecord, iField) ?? string.Empty;
            uint size = pcchValueBuf;
            pcchValueBuf = (uint)value.Length;
            szValueBuf.Length = 0;
            if (value.Length >= size)
            {
                if (size > 0)
                    szValueBuf.Append(value, 0, (int)size - 1);
                return ERROR_MORE_DATA;
            }
            szValueBuf.Append(value);
            return ERROR_SUCCESS;
        }
    }
}
