/*
 * Downloads the text of a URL without blocking. BeginDownload starts the request and returns a
 * RequestState at once, and the work then continues on callback threads. RespCallback receives the
 * response and starts the first read. ReadCallBack decodes each chunk as UTF-8, appends it to
 * RequestData and starts the next read until the stream ends. The caller waits on AllDone and then
 * reads RequestData, and may set Cancel from another thread to stop the chain at the next
 * callback.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace branelor.Utils.Async
{
    public class AsyncHtmlDownloader
    {
        /// <summary>
        /// Length of each request's read buffer and the most bytes asked of one read; a 2500-byte
        /// body arrives as reads of at most 1024 bytes each, then a read of 0 ends it.
        /// </summary>
        public const int BUFFER_SIZE = 1024;

        /// <summary>
        /// An invalid or relative URL throws here; otherwise the returned state is only complete
        /// once AllDone is signalled.
        /// </summary>
        public RequestState BeginDownload(string url)
        {
            // asynchronously get a response
            Uri uri = new Uri(url);
            WebRequest wr = WebRequest.Create(uri);

            RequestState rs = new RequestState();
            rs.Request = wr;

            wr.BeginGetResponse(new AsyncCallback(RespCallback), rs);

            return rs;
        }

        private static void RespCallback(IAsyncResult ar)
        {
            RequestState myRequestState = (RequestState)ar.AsyncState;
            WebRequest myWebRequest = myRequestState.Request;
            WebResponse myWebResponse;
            try
            {
                myWebResponse = myWebRequest.EndGetResponse(ar);
            }
            catch (WebException)
            {
                // A network failure or an HTTP error status ends the download with no text.
                myRequestState.AllDone.Set();
                return;
            }

            // Cancel is checked only here and at each read, so a request cancelled while waiting
            // still receives its response, which is then closed unread.
            if (!myRequestState.Cancel)
            {
                Stream responseStream = myWebResponse.GetResponseStream();

                myRequestState.ResponseStream = responseStream;

                // BufferRead is reused by each read; this works because the next read starts only
                // after ReadCallBack has decoded the previous chunk.
                responseStream.BeginRead(
                    myRequestState.BufferRead, 0,
                    BUFFER_SIZE,
                    new AsyncCallback(ReadCallBack),
                    myRequestState);
            }
            else
            {
                myWebResponse.Close();
                myRequestState.AllDone.Set();
            }
        }

        private static void ReadCallBack(IAsyncResult asyncResult)
        {
            RequestState myRequestState = (RequestState)asyncResult.AsyncState;
            Stream responseStream = myRequestState.ResponseStream;

            if (!myRequestState.Cancel)
            {
                int read;
                try
                {
                    read = responseStream.EndRead(asyncResult);
                }
                catch (Exception x) when (x is IOException || x is WebException)
                {
                    // A dropped connection ends the download with the text received so far.
                    read = 0;
                }

                // Only a read of 0 bytes marks the end of the stream; a short read just continues
                // the loop.
                if (read > 0)
                {
                    // The decoder keeps the first bytes of a multi-byte UTF-8 character split
                    // across two reads until the rest arrives.
                    var chars = new char[myRequestState.StreamDecode.GetCharCount(myRequestState.BufferRead, 0, read)];
                    myRequestState.StreamDecode.GetChars(myRequestState.BufferRead, 0, read, chars, 0);
                    myRequestState.RequestData.Append(chars);

                    responseStream.BeginRead(
                        myRequestState.BufferRead, 0, BUFFER_SIZE,
                        new AsyncCallback(ReadCallBack), myRequestState);
                }
                else
                {
                    responseStream.Close();
                    // AllDone is set last, so RequestData is complete by the time the waiting
                    // caller wakes.
                    myRequestState.AllDone.Set();
                }
            }
            else
            {
                // Cancelling mid-download keeps whatever text RequestData already holds.
                responseStream.Close();
                myRequestState.AllDone.Set();
            }
        }
    }

    /// <summary>
    /// Carries one download's state between the callbacks; both the callback threads and the caller
    /// touch it, which is why Cancel is locked.
    /// </summary>
    public class RequestState
    {
        private bool cancelled = false;
        public StringBuilder RequestData;
        public byte[] BufferRead;
        public WebRequest Request;
        public Stream ResponseStream;
        /// <summary>
        /// A manual-reset event stays set once set, so a wait that starts after completion returns
        /// at once.
        /// </summary>
        public ManualResetEvent AllDone = new ManualResetEvent(false);
        private object syncRoot = new object();
        /// <summary>
        /// One stateful decoder per request, so partial characters from one response never mix with
        /// another's.
        /// </summary>
        public Decoder StreamDecode = Encoding.UTF8.GetDecoder();

        /// <summary>
        /// Request and ResponseStream stay null until BeginDownload and RespCallback fill them in.
        /// </summary>
        public RequestState()
        {
            BufferRead = new byte[AsyncHtmlDownloader.BUFFER_SIZE];
            RequestData = new StringBuilder(String.Empty);
            Request = null;
            ResponseStream = null;
        }

        //
        // Gets or sets a value indicating whether the current asynchronous request has been cancelled.
        // 
        public bool Cancel
        {
            get
            {
                lock (syncRoot)
                {
                    return cancelled;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    cancelled = value;
                }
            }
        }
    }
}
