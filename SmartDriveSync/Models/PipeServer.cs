/*
 * Answers a shell extension's requests over a message-mode named pipe, named after the given base
 * and the current session id. Each accepted connection runs in an async callback that first arms a
 * new listening instance. It then loops reading whole messages, dispatching on a leading 32-bit
 * request code, and writing back a reply that starts with a 32-bit status: 0 success, 1 bad
 * format, 2 unknown request. Strings travel as a 16-bit character count followed by UTF-16
 * characters. Evaluator calls for directories and status are serialized by evaluatorLock, and
 * every connection is removed from the notification event list when it ends.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using JalneTia.PcSync.Logic.ShellExtension.Contracts;
using JalneTia.PcSync.Logic.Utilities.Contracts;
using System.Collections;
using System.Text;

namespace SmartDriveSync.Models
{
    public class PipeServer
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Sent back to the client in the NegotiateVersion reply.
        /// </summary>
        private const uint ProtocolVersion = 1;

        private readonly IShellExtensionRequests syncStatusEvaluator;
        private readonly IShellExtensionNotificationEventList eventList;

        /// <summary>
        /// Serializes GetDirectories and GetSyncStatus calls made from concurrent connection
        /// callbacks.
        /// </summary>
        private readonly object evaluatorLock;

        private string pipeName;
        private uint clientVersion;

        public PipeServer(IShellExtensionRequests syncStatusEvaluator, IShellExtensionNotificationEventList eventList)
        {
            this.syncStatusEvaluator = syncStatusEvaluator;
            this.eventList = eventList;

            this.evaluatorLock = new object();
        }

        private bool IsStop { get; set; }

        public void Stop()
        {
            Logger.Debug("Stop");
            // Only sets the flag. No further instances are armed, and an active read loop ends
            // once its current read returns.
            this.IsStop = true;
        }

        public void Start(string pipename)
        {
            Logger.Debug("Start");

            var sessionId = Process.GetCurrentProcess().SessionId;
            // The session id keeps the pipes of different Windows sessions apart: base name Sync
            // in session 2 gives Sync_2.
            this.pipeName = string.Format(CultureInfo.InvariantCulture, "{0}_{1}", pipename, sessionId);
            this.StartListeningPipe();
        }

        /// <summary>
        /// Null and empty text both encode as two zero bytes. The count is in UTF-16 code units, so
        /// "abc" becomes two length bytes for 3 followed by 6 character bytes. BitConverter uses
        /// machine byte order, which is little-endian on usual Windows hardware.
        /// </summary>
        private static void AddString(ArrayList ret, string text)
        {
            if (text == null)
            {
                ret.AddRange(BitConverter.GetBytes((ushort)0));
                return;
            }

            var count = BitConverter.GetBytes((ushort)text.Length);
            ret.AddRange(count);
            var bytes = Encoding.Unicode.GetBytes(text);
            ret.AddRange(bytes);
        }

        /// <summary>
        /// A separator record has the same layout as a menu item: four flag bytes, here 0,1,0,0
        /// with the second byte marking the separator, then five empty strings. That makes 14 bytes
        /// in all.
        /// </summary>
        private static void AddMenuSeparator(ArrayList ret)
        {
            ret.Add((byte)0);
            ret.Add((byte)1);
            ret.Add((byte)0);
            ret.Add((byte)0);
            AddString(ret, string.Empty);
            AddString(ret, string.Empty);
            AddString(ret, string.Empty);
            AddString(ret, string.Empty);
            AddString(ret, string.Empty);
        }

        private static void AddMenuItem(
            ArrayList ret,
            bool isEnabled,
            string id,
            string verb,
            string menuText,
            string menuDescription,
            string bitmapPath)
        {
            // The first flag byte is the enabled state, and the other three are zero, so the
            // separator byte is clear.
            ret.Add(isEnabled ? (byte)1 : (byte)0);
            ret.Add((byte)0);
            ret.Add((byte)0);
            ret.Add((byte)0);
            AddString(ret, id);
            AddString(ret, verb);
            AddString(ret, menuText);
            AddString(ret, menuDescription);
            AddString(ret, bitmapPath);
        }

        private void WaitForConnectionCallback(IAsyncResult asyncResult)
        {
            // The using disposes the stream after the finally block, on every exit path.
            using (var conn = (NamedPipeServerStream)asyncResult.AsyncState)
            {
                try
                {
                    // Completes the accept, and throws if the pipe was closed while waiting, which
                    // the outer catch logs. The next instance is armed before this client is
                    // served, so others can connect meanwhile, up to 254 instances.
                    conn.EndWaitForConnection(asyncResult);

                    if (!asyncResult.IsCompleted)
                    {
                        return;
                    }

                    // start listening on the pipe again
                    this.StartListeningPipe();

                    // receive clients request
                    var buffer = new byte[8192];
                    while (!this.IsStop)
                    {
                        // read the request from the client. Once the client has written the byte stream, the read returns.
                        int inCount = conn.Read(buffer, 0, buffer.Length);
                        // A read of 0 bytes means the client closed its end.
                        if (inCount == 0 || this.IsStop)
                        {
                            // client has disconnected
                            break;
                        }

                        // In message mode, a message larger than the buffer arrives in pieces, and
                        // the buffer doubles each time it fills. A 20,000-byte message reads 8192
                        // bytes, grows to 16,384 and reads 8192 more, then grows to 32,768 and
                        // reads the last 3616. The grown buffer is kept for later messages on this
                        // connection.
                        while (!conn.IsMessageComplete)
                        {
                            if (inCount == buffer.Length)
                            {
                                Array.Resize(ref buffer, buffer.Length * 2);
                            }

                            int moreCount = conn.Read(buffer, inCount, buffer.Length - inCount);
                            if (moreCount == 0)
                            {
                                break;
                            }

                            inCount += moreCount;
                        }

                        // Each handler returns a complete reply, which is written back as one
                        // message.
                        byte[] outBuffer = this.HandleRequest(buffer, inCount, conn);
                        if (outBuffer.Length == 0)
                        {
                            break;
                        }

                        conn.Write(outBuffer, 0, outBuffer.Length);
                    }

                    try
                    {
                        // Lets the client read the last reply before the stream is disposed. An
                        // IOException, as when the client has disconnected, is only logged at
                        // debug level.
                        conn.WaitForPipeDrain();
                    }
                    catch (IOException ex)
                    {
                        Logger.Debug("WaitForPipeDrain: " + ex.Message);
                    }
                }
                catch(Exception ex)
                {
                    Logger.Error("WaitForConnectionCallback", ex);
                }
                finally
                {
                    // Runs on every exit, including for connections that never sent GetDirectories
                    // and so were never added.
                    this.eventList.Remove(conn);
                }
            }
        }

        private void StartListeningPipe()
        {
            Logger.Debug("StartListeningPipe");

            if (this.IsStop)
            {
                return;
            }

            // Allows up to 254 server instances of this name, each exchanging whole messages, with
            // an asynchronous wait for the client.
            var namedPipeStream = new NamedPipeServerStream(this.pipeName, PipeDirection.InOut, 254, PipeTransmissionMode.Message, PipeOptions.Asynchronous);

            try
            {
                // The stream itself is passed as state so the callback can finish the wait on it.
                namedPipeStream.BeginWaitForConnection(this.WaitForConnectionCallback, namedPipeStream);
            }
            catch (Exception ex)
            {
                Logger.Error("StartListeningPipe", ex);
            }
        }

        private byte[] HandleRequest(byte[] inbuffer, int incount, NamedPipeServerStream conn)
        {
            // Every request begins with a 4-byte request code; anything shorter is answered with
            // status 1 without further reading.
            if (incount < 4)
            {
                Logger.Debug("Request too short");
                return new byte[] { 1, 0, 0, 0 };   // ERROR_BAD_FORMAT = 1
            }

            // Codes not in the switch, including values outside the enum, are answered with status
            // 2.
            var request = (RequestType)BitConverter.ToUInt32(inbuffer, 0);

            switch(request)
            {
                case RequestType.NegotiateVersion:
                    return this.HandleRequestNegotiateVersion(inbuffer, incount);

                case RequestType.GetDirectories:
                    return this.HandleRequestGetDirectories(inbuffer, incount, conn);

                case RequestType.GetStatus:
                    return this.HandleRequestGetStatus(inbuffer, incount);

                case RequestType.GetContextMenu:
                    return this.HandleRequestGetContextMenu(inbuffer, incount);

                case RequestType.InvokeContextMenuItem:
                    return this.HandleRequestInvokeContextMenuItem(inbuffer, incount);

                default:
                    Logger.Debug("Unknown request");
                    return new byte[] { 2, 0, 0, 0 };   // ERROR_INVALID_FUNCTION = 2
            }
        }

        /// <summary>
        /// The request is the code plus a 4-byte client version, 8 bytes. The reply is status 0
        /// followed by ProtocolVersion, i.e. bytes 00 00 00 00 01 00 00 00.
        /// </summary>
        private byte[] HandleRequestNegotiateVersion(byte[] inbuffer, int incount)
        {
            if (incount < 8)
            {
                return new byte[] { 1, 0, 0, 0 };   // ERROR_BAD_FORMAT = 1
            }

            this.clientVersion = BitConverter.ToUInt32(inbuffer, 4);
            Logger.Debug("Client version: " + this.clientVersion);

            var outBuffer = new ArrayList(new byte[] { 0, 0, 0, 0 });   // ERROR_SUCCESS = 0

            var version = BitConverter.GetBytes(ProtocolVersion);
            outBuffer.AddRange(version);

            return outBuffer.ToArray(typeof(byte)) as byte[];
        }

        /// <summary>
        /// The request is the code, a 16-bit length, then the string, at least 6 bytes. The string
        /// is registered with this connection in the event list. If the declared length runs past
        /// the received bytes, GetString throws and the outer catch ends the connection.
        /// </summary>
        private byte[] HandleRequestGetDirectories(byte[] inbuffer, int incount, NamedPipeServerStream conn)
        {
            if (incount < 6)
            {
                return new byte[] { 1, 0, 0, 0 };   // ERROR_BAD_FORMAT = 1
            }

            var textLength = BitConverter.ToUInt16(inbuffer, 4);
            var text = Encoding.Unicode.GetString(inbuffer, 6, textLength * 2);
            this.eventList.Add(conn, text);

            var directories = new List<string>();

            if (this.syncStatusEvaluator != null)
            {
                lock (this.evaluatorLock)
                {
                    // Without an evaluator, the list stays empty and the reply is the bare status.
                    directories = this.syncStatusEvaluator.GetDirectories();
                }
            }

            // The reply is the status followed by each directory as a length-prefixed string, with
            // no count; the client reads until the message ends.
            var outBuffer = new ArrayList(new byte[] { 0, 0, 0, 0 });   // ERROR_SUCCESS = 0

            foreach (var dir in directories)
            {
                AddString(outBuffer, dir);
            }

            return outBuffer.ToArray(typeof(byte)) as byte[];
        }

        /// <summary>
        /// The request is the code, a 4-byte file type, a 16-bit length and the string, at least 10
        /// bytes. The reply is 5 bytes: status 0 and one status byte, which is 0 when there is no
        /// evaluator.
        /// </summary>
        private byte[] HandleRequestGetStatus(byte[] inbuffer, int incount)
        {
            if (incount < 10)
            {
                return new byte[] { 1, 0, 0, 0 };   // ERROR_BAD_FORMAT = 1
            }

            var filetype = BitConverter.ToUInt32(inbuffer, 4);
            var textLength = BitConverter.ToUInt16(inbuffer, 8);
            var text = Encoding.Unicode.GetString(inbuffer, 10, textLength * 2);

            // send answer
            var outBuffer = new ArrayList(new byte[] { 0, 0, 0, 0 });   // ERROR_SUCCESS = 0

            byte status = 0;

            if (this.syncStatusEvaluator != null)
            {
                lock (this.evaluatorLock)
                {
                    // The evaluator's result is narrowed to a single byte.
                    status = (byte)this.syncStatusEvaluator.GetSyncStatus(text, filetype);
                }
            }

            outBuffer.Add(status);

            return outBuffer.ToArray(typeof(byte)) as byte[];
        }

        /// <summary>
        /// The request is the code followed by any number of length-prefixed paths. The reply is
        /// status 0 followed by one record per menu item, built by AddMenuItem or AddMenuSeparator.
        /// </summary>
        private byte[] HandleRequestGetContextMenu(byte[] inbuffer, int incount)
        {
            if (incount < 6)
            {
                return new byte[] { 1, 0, 0, 0 };   // ERROR_BAD_FORMAT = 1
            }

            // read list of paths
            var text = new List<string>();

            var outBuffer = new ArrayList(new byte[] { 0, 0, 0, 0 });   // ERROR_SUCCESS = 0

            var readPos = 4;
            // Example: one path "abc" makes a 12-byte request. At readPos 4 the length 3 fits
            // (4+2+6 = 12), so it is read and readPos becomes 12, ending the loop. A record whose
            // length overruns the message is skipped and moves readPos past the end, which also
            // ends the loop.
            while (readPos + 2 < incount)
            {
                var textLength = BitConverter.ToUInt16(inbuffer, readPos);
                if (readPos + 2 + textLength * 2 <= incount)
                {
                    var textLine = Encoding.Unicode.GetString(inbuffer, readPos + 2, textLength * 2);
                    text.Add(textLine);
                }

                readPos += 2 + textLength * 2;
            }

            try
            {
                // Any exception from the evaluator, including a null evaluator here, is logged,
                // and the reply keeps whatever records were added before it.
                foreach (var menuItem in this.syncStatusEvaluator.GetContextMenu(text))
                {
                    if (menuItem.IsSeparator)
                    {
                        AddMenuSeparator(outBuffer);
                    }
                    else
                    {
                        // The action is sent as its enum name, which InvokeContextMenuItem parses
                        // back.
                        AddMenuItem(
                            outBuffer,
                            menuItem.IsEnabled,
                            menuItem.Action.ToString(),
                            menuItem.Verb,
                            menuItem.MenuText,
                            menuItem.MenuDescription,
                            menuItem.BitmapFileName);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("HandleRequestGetContextMenu", e);
            }

            return outBuffer.ToArray(typeof(byte)) as byte[];
        }

        /// <summary>
        /// The request is the code, a length-prefixed action id, then length-prefixed paths, at
        /// least 8 bytes. The reply is always the bare success status, even when the id does not
        /// parse or the action throws.
        /// </summary>
        private byte[] HandleRequestInvokeContextMenuItem(byte[] inbuffer, int incount)
        {
            if (incount < 8)
            {
                return new byte[] { 1, 0, 0, 0 };   // ERROR_BAD_FORMAT = 1
            }

            // read list of paths
            var text = new List<string>();

            var outBuffer = new ArrayList(new byte[] { 0, 0, 0, 0 });   // ERROR_SUCCESS = 0

            var readPos = 4;
            var actionText = string.Empty;

            var idLength = BitConverter.ToUInt16(inbuffer, readPos);
            // If the id length overruns the message, actionText stays empty and readPos moves past
            // the end, so no paths are read and nothing executes.
            if (readPos + 2 + idLength * 2 <= incount)
            {
                actionText = Encoding.Unicode.GetString(inbuffer, readPos + 2, idLength * 2);
            }

            readPos += 2 + idLength * 2;

            while (readPos + 2 < incount)
            {
                var textLength = BitConverter.ToUInt16(inbuffer, readPos);
                if (readPos + 2 + textLength * 2 <= incount)
                {
                    var textLine = Encoding.Unicode.GetString(inbuffer, readPos + 2, textLength * 2);
                    text.Add(textLine);
                }

                readPos += 2 + textLength * 2;
            }

            Logger.Debug("Id=" + actionText);

            ContextMenuAction contextMenuAction;
            // Enum.TryParse is case-sensitive here and also accepts numeric strings; an unknown id
            // does nothing.
            if (Enum.TryParse(actionText, out contextMenuAction))
            {
                try
                {
                    this.syncStatusEvaluator.ExecuteContextMenuAction(text, contextMenuAction);
                }
                catch (Exception e)
                {
                    Logger.Error("HandleRequestInvokeContextMenuItem", e);
                }
            }

            return outBuffer.ToArray(typeof(byte)) as byte[];
        }
    }
}
