// Stand-in for the Simple MAPI mail helper (VALLEVEX.Data.Tools.MAPI) that the report viewer uses
// to hand the report to the user's mail program: attachments are collected and MAPISendMail of
// mapi32.dll opens the mail window. Where there is no mapi32.dll (or no mail program) the send
// fails and LastError says why.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VALLEVEX.Data.Tools
{
    public class MAPI
    {
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        private const int SUCCESS_SUCCESS = 0;
        private const int MAPI_USER_ABORT = 1;

        private readonly List<string> attachments = new List<string>();
        private int lastErrorCode;
        private string lastException;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flg, int rsv);

        public void AddAttachment(string strAttachmentFileName)
        {
            attachments.Add(strAttachmentFileName);
        }

        /// <summary>Opens the mail program's window with the attachments; false when it could not.</summary>
        public bool SendMailPopup(string strSubject, string strBody)
        {
            lastException = null;
            MapiMessage msg = new MapiMessage();
            msg.subject = strSubject;
            msg.noteText = strBody;

            int size = Marshal.SizeOf(typeof(MapiFileDesc));
            IntPtr files = attachments.Count == 0 ? IntPtr.Zero : Marshal.AllocHGlobal(attachments.Count * size);
            try
            {
                for (int i = 0; i < attachments.Count; i++)
                {
                    MapiFileDesc file = new MapiFileDesc();
                    file.position = -1;
                    file.path = attachments[i];
                    file.name = System.IO.Path.GetFileName(attachments[i]);
                    Marshal.StructureToPtr(file, new IntPtr(files.ToInt64() + i * size), false);
                }
                msg.fileCount = attachments.Count;
                msg.files = files;

                lastErrorCode = MAPISendMail(IntPtr.Zero, IntPtr.Zero, msg, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            catch (Exception ex)
            {
                // No mapi32.dll here (DllNotFoundException / EntryPointNotFoundException).
                lastErrorCode = -1;
                lastException = ex.Message;
            }
            finally
            {
                if (files != IntPtr.Zero)
                {
                    for (int i = 0; i < attachments.Count; i++)
                        Marshal.DestroyStructure(new IntPtr(files.ToInt64() + i * size), typeof(MapiFileDesc));
                    Marshal.FreeHGlobal(files);
                }
            }

            return lastErrorCode == SUCCESS_SUCCESS || lastErrorCode == MAPI_USER_ABORT;
        }

        /// <summary>Why the last send failed.</summary>
        public string LastError
        {
            get
            {
                if (lastException != null)
                    return lastException;
                return "MAPI error " + lastErrorCode;
            }
        }
    }
}
