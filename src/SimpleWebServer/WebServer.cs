/*
 * Serves HTTP requests from one callback that turns each request into the bytes of its response.
 * The constructor registers the URL prefixes and starts the listener. Run queues a pool thread
 * that blocks in GetContext and hands each request to another pool work item, which writes the
 * callback's bytes and always closes the response stream. Stop stops and closes the listener,
 * after which a failing GetContext ends the loop through its catch.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace SimpleWebServer
{
    public class WebServer
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<HttpListenerRequest, byte[]> _responderMethod;

        public static string[] GetLocalPrefixes(int port)
        {
            List<string> prefixes = new List<string>();
            prefixes.Add("http://localhost:" + port.ToString() + "/");
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var ni in interfaces)
            {
                var ipProps = ni.GetIPProperties();
                foreach (var ip in ipProps.UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        prefixes.Add("http://" + ip.Address.ToString() + ":" + port.ToString() + "/");
                    }
                }
            }
            return prefixes.ToArray();
        }

        public WebServer(string[] prefixes, Func<HttpListenerRequest, byte[]> method)
        {
            if (!HttpListener.IsSupported)
            {
                throw new NotSupportedException("Needs Windows XP SP2, Server 2003 or later.");
            }

            // URI prefixes are required, for example 
            // "http://localhost:80/index/".
            if (prefixes == null || prefixes.Length == 0)
            {
                throw new ArgumentException("prefixes");
            }

            // A responder method is required
            if (method == null)
            {
                throw new ArgumentException("method");
            }

            // A malformed prefix makes Prefixes.Add throw out of the constructor.
            foreach (string s in prefixes)
            {
                _listener.Prefixes.Add(s);
            }

            _responderMethod = method;

            try
            {
                _listener.Start();
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                // A failed start is shown to the user and the object is still built; Run then
                // stops at once because IsListening is false. Mono throws a SocketException, not
                // an HttpListenerException, when the port is taken; both are Win32Exceptions.
                System.Windows.Forms.MessageBox.Show(e.Message + ": code " + e.ErrorCode.ToString());
            }
        }

        /// <summary>
        /// Same as the other constructor with the arguments in the opposite order, so prefixes can
        /// be listed inline.
        /// </summary>
        public WebServer(Func<HttpListenerRequest, byte[]> method, params string[] prefixes)
            : this(prefixes, method) { }

        public void Run()
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                Console.WriteLine("Webserver running...");
                try
                {
                    while (_listener.IsListening)
                    {
                        // GetContext runs on the accept loop as the work item's state argument, so
                        // the next request is awaited while this one is handled; the responder can
                        // therefore run on several threads at once.
                        ThreadPool.QueueUserWorkItem((c) =>
                        {
                            var ctx = c as HttpListenerContext;
                            try
                            {
                                byte[] buf = _responderMethod(ctx.Request);
                                // The length is set before the first write, which sends the
                                // headers.
                                ctx.Response.ContentLength64 = buf.Length;
                                ctx.Response.OutputStream.Write(buf, 0, buf.Length);
                            }
                            catch { } // suppress any exceptions
                            finally
                            {
                                // always close the stream
                                ctx.Response.OutputStream.Close();
                            }
                        }, _listener.GetContext());
                    }
                }
                catch { } // suppress any exceptions
            });
        }

        public void Stop()
        {
            _listener.Stop();
            _listener.Close();
        }

    }
}
