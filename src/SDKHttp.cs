/*
 * Sends one HTTP request per Start call and reports its outcome only through the RequestHandler
 * event, either on a new thread or on the caller's thread. Start packs the method, URL,
 * Authorization value and data for Run, which unpacks them in the same order for setUrl. setUrl
 * builds the request, sends it, reads the whole body, and calls every subscribed handler with the
 * body or an error text plus a BelreNiaSDK_Result. The request, stream and response objects are
 * instance fields, so concurrent requests on one instance write the same fields.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.IO;
using System.Threading;

namespace ZalreTix
{
    public class SDKHttp
    {
        #region CallBack
        /// <summary>
        /// req is the response body on success, or an exception or error text on failure; the
        /// return value becomes setUrl's result only on success.
        /// </summary>
        public delegate bool RequestDoWork(String req, BelreNiaSDK_Result result);
        #endregion
        /// <summary>
        /// Every subscriber receives every response, so handlers meant for one request unsubscribe
        /// themselves on their first call.
        /// </summary>
        public event RequestDoWork RequestHandler;
        private HttpWebRequest wreq;
        private System.IO.Stream PostDataStream;
        private System.IO.Stream respPostDataStream;
        private System.Net.HttpWebResponse wresp;
        private System.IO.StreamReader readerPost;


        /// <summary>
        /// ServerCertificateValidationCallback is process-wide, so this check covers all
        /// HttpWebRequest traffic and accepts a certificate only when there are no policy errors.
        /// Each new instance adds one more delegate.
        /// </summary>
        public SDKHttp()
        {
            ServicePointManager.ServerCertificateValidationCallback += (o, certificate, chain, errors) =>
            {
                return errors == SslPolicyErrors.None;

            };
        }

        /// <summary>
        /// Returns the handler's result when GetResponse succeeds, and false on every failure or
        /// when nobody is subscribed.
        /// </summary>
        private bool setUrl(string type,string url,string header,string data)
        {
            // Methods other than POST, GET and DELETE are not sent; the handlers get a failure.
            type = type.ToUpper();
            if (type.Equals("POST"))
            {
                UriBuilder resuri = new UriBuilder(url);

                wreq = (HttpWebRequest)WebRequest.Create(resuri.Uri);
                wreq.Method = type;
                wreq.ContentType = "application/x-www-form-urlencoded;";
                // Stays zero unless data is given, so a POST without data sends an empty body.
                wreq.ContentLength = 0;

                if (header != null)
                    wreq.Headers.Add("Authorization", header);

                if (data != null)
                {
                    // ContentLength counts UTF-8 bytes, not characters; for example "é" is 2
                    // bytes.
                    byte[] Postarraydata = Encoding.UTF8.GetBytes(data);
                    wreq.ContentLength = Postarraydata.Length;
                    try
                    {
                        PostDataStream = wreq.GetRequestStream();

                        PostDataStream.Write(Postarraydata, 0, Postarraydata.Length);
                        PostDataStream.Close();
                    }
                    catch (WebException webExcp)
                    {
                        // An unreachable server fails here, before any response: a network failure.
                        BelreNiaSDK.LogBox(webExcp.Message);
                        if (RequestHandler != null)
                            RequestHandler(webExcp.Message, new BelreNiaSDK_Result());
                        return false;
                    }
                }

            }
            else if(type.Equals("GET"))
            {
                if (data != null)
                {
                    // data is appended as is, so it must already be URL-encoded; for example
                    // appid=5 turns url into url?appid=5.
                    url += "?" + data;
                }

                UriBuilder resuri = new UriBuilder(url);

                wreq = (HttpWebRequest)WebRequest.Create(resuri.Uri);
                wreq.Method = type;
                wreq.ContentType = "application/json";

                if (header != null)
                    wreq.Headers.Add("Authorization", header);

            }else if(type.Equals("DELETE"))
            {
                // Unlike GET, no Authorization header is added for DELETE.
                if (data != null)
                {
                    url += "?" + data;
                }
                UriBuilder resuri = new UriBuilder(url);

                wreq = (HttpWebRequest)WebRequest.Create(resuri.Uri);
                wreq.Method = type;
                wreq.ContentType = "application/x-www-form-urlencoded";
            }
            else
            {
                if (RequestHandler != null)
                    RequestHandler("unsupported method " + type, new BelreNiaSDK_Result());
                return false;
            }

            BelreNiaSDK_Result r = new BelreNiaSDK_Result();


            bool result = false;
            // Every request waits 100 ms on the sending thread before it is sent.
            System.Threading.Thread.Sleep(100);

            try
            {
                // GetResponse throws a WebException for error status codes such as 404, which the
                // catch below turns into a handler call carrying that status.
                wresp = (HttpWebResponse)wreq.GetResponse();
                respPostDataStream = wresp.GetResponseStream();
                readerPost = new System.IO.StreamReader(respPostDataStream, Encoding.UTF8);
            }
            catch (WebException webExcp)
            {
                //log error
                BelreNiaSDK.LogBox(webExcp.Message);
                //GET the HttpWebResponse
                HttpWebResponse httpResponse = (HttpWebResponse)webExcp.Response;
                // No response at all, as with a DNS failure or timeout: the handler gets the
                // exception message and a result with default fields.
                if (httpResponse == null)
                {
                    if (RequestHandler != null)
                        RequestHandler(webExcp.Message, r);
                    return false;
                }

                //the status code
                HttpStatusCode httpStatusCode = httpResponse.StatusCode;
                Stream respStream = httpResponse.GetResponseStream();
                StreamReader reader = new StreamReader(respStream);
                //read Response
                string responseString = reader.ReadToEnd();
                httpResponse.Close();
                Console.WriteLine(responseString);
                //print the status code
                Console.WriteLine("Response Code: " + (int)httpStatusCode + " - " + httpStatusCode.ToString());

                
                if (RequestHandler != null)
                {
                    
                    // Here the handler sees the status in Code and the server's error body in
                    // returnMessage, while req holds the exception message; setUrl still returns
                    // false whatever the handler answers.
                    r.Code =(int)httpStatusCode;
                    r.returnMessage =  responseString;
                    result = RequestHandler(webExcp.Message, r);
                }
                return false;
            }

            r.Success = true;
            r.Code = (int)wresp.StatusCode;
            // Closing hands the connection back, whether or not a handler waits for the answer;
            // without it a host's connections run out.
            string answer = readerPost.ReadToEnd();
            wresp.Close();
            if(RequestHandler != null)
            {
                result = RequestHandler(answer, r);
            } 
            return result;
        }

        /// <summary>
        /// Thread entry point; expects the four-element array Start builds, in the order type, url,
        /// header, data.
        /// </summary>
        internal void Run(object obj)
        {
            string[] headers = (string[]) obj;
            setUrl(headers[0],headers[1], headers[2],headers[3]);
        }

        /// <summary>
        /// Always returns true, before the request finishes when threaded; outcomes arrive only
        /// through RequestHandler, and setUrl's return value is discarded in both modes. With
        /// noThread the handlers run on the caller's thread before Start returns.
        /// </summary>
        public bool Start(string type,string url, string header, string data, bool noThread = false)
		{
            if (noThread)
            {
                setUrl(type,url, header, data);
                return true;
            }

			Thread thread = new Thread(Run);
            string[] datas = {type,url,header,data};

            thread.Start(datas);

			return true;
		}
    }
}
