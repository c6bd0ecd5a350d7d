/*
 * Talks to the REST service through one shared instance that keeps the bearer token from the last
 * successful login. AuthenticateUserAndGetToken stores that token, and GetJewlleryMaster and
 * SendOrder send it as their Authorization header, so a login has to succeed first or they send an
 * empty token. Every call makes its own HttpClient. The login, master data and order calls block
 * on Wait and turn network failures into an empty string or BadRequest, while the image call is
 * awaited and sends no token.
 */
using Newtonsoft.Json;
using BelvoLin.JewelleryMasterModels;
using ElleVel.Models;
using System;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Security.Policy;
using System.Threading.Tasks;
using ExceptionHandlingUtils = ElleVel.Classes.Utils.ExceptionHandlingUtils;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;

namespace ElleVel.Classes
{
    internal class RestClient
    {
        #region singleton object
        /// <summary>
        /// SecurityProtocol is a process-wide setting, so creating the instance makes later HTTPS
        /// connections that go through ServicePointManager use TLS 1.2 as well.
        /// </summary>
        private RestClient() 
        {
            singletonRef = this;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

        }

        public static RestClient GetInstance()
        {
            // The instance is created on the first call and reused afterward, so the token and the
            // logged-in user persist from one call to the next.
            if (singletonRef == null)
            {
                singletonRef = new RestClient();
            }
            return singletonRef;
        }

        private static RestClient singletonRef;
        /// <summary>
        /// This field is set only by a successful login and stays null until then, so user_login
        /// needs a login first.
        /// </summary>
        private LoginModel user;
        #endregion

        #region member variables

        private AzureUploadObject _azureData;


        public AzureUploadObject azureInfo
        {
            get
            {
                return _azureData;
            }
            set
            {
                _azureData = value;
            }
        }
        public string user_login
        {
            get
            {
                return user.Login;
            }
            
        }


        #endregion

        #region public methods

        /// <summary>
        /// Makes a request to authenticate a <paramref name="login"/> and <paramref name="password"/>.
        /// If all good it will generate a token that we need for all other requests and store it on verificationToken
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public string AuthenticateUserAndGetToken(string login, string password, out HttpStatusCode resultCode)
        {
            //Send credentials via POST to get=generate token
            string jsonMediaType = "application/json";

            // The password goes into the JSON body in plain form, next to the login.
            LoginModel u = new LoginModel
            {
                Login = login, Password = password
            };
            string userSerialized = JsonConvert.SerializeObject(u);

            //Create Request
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, SettingsManager.REST_SERVICE_LOGIN_URL);
            //Create content for the Request, in this case a user as Json
            request.Content = new StringContent(userSerialized, System.Text.Encoding.UTF8, jsonMediaType);
            using (HttpClient client = new HttpClient())
            {
                // SendAsync starts the request, and Wait then blocks the calling thread until it
                // ends. A network failure surfaces from Wait as an exception.
                Task<HttpResponseMessage> response = client.SendAsync(request);

                try
                {
                    response.Wait();
                }
                catch (Exception exception)
                {
                    ExceptionHandlingUtils.HandleWaitExceptions(exception);
                    Eto.Forms.MessageBox.Show("Couldn't reach the server.");
                    // A failure to reach the server is reported as BadRequest, the same code that
                    // a server rejection of that kind would return.
                    resultCode = HttpStatusCode.BadRequest;
                    return string.Empty;
                }


                if (response.Result.IsSuccessStatusCode)
                {
                    // The whole response body is taken as the token, with no parsing.
                    Task<string> token = response.Result.Content.ReadAsStringAsync();
                    token.Wait();
                    verificationToken = token.Result;
                    this.user = u;
                }

                // The status is returned on failure too, so the caller can tell 401 apart from
                // other errors.
                resultCode = response.Result.StatusCode;
            }
            // On a failed status the earlier token and user are kept and the token is returned
            // unchanged.
            return verificationToken;

        }


        /// <summary>
        /// Obtains required masterjewelery data : alloys and postiion lists
        /// </summary>
        /// <returns></returns>
        public string GetJewlleryMaster()
        {
            //Create Request
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, SettingsManager.REST_SERVICE__JEWELERY_MASTER_URL);
            // Stays empty on a non-success status, which is the same value a network failure
            // gives, so the caller cannot tell these two cases apart.
            string result = string.Empty;

            // The token from the last successful login is sent as the bearer credential. Before
            // any login it is the empty string.
            using (HttpClient client = new HttpClient())
            {
                //Set Authorization header with the Bearer token
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", verificationToken);
                Task<HttpResponseMessage> response = client.SendAsync(request);
                try
                {
                    response.Wait();
                }
                catch (Exception exception)
                {
                    ExceptionHandlingUtils.HandleWaitExceptions(exception);
                    Eto.Forms.MessageBox.Show("Couldn't get required data from serwer");
                    return string.Empty;
                }

                if (response.Result.IsSuccessStatusCode)
                {
                    Task<string> content = response.Result.Content.ReadAsStringAsync();
                    content.Wait();
                    result = content.Result;
                }


            }
            return result;
        }

        /// <summary>
        /// Posts a multipart form with four text fields: the parts as JSON, the file name of
        /// zipPath without its folder, the cancelled flag as "True" or "False", and the job number.
        /// The zip itself is not attached. For example, zipPath jobs/A12.zip gives zipName A12.zip.
        /// </summary>
        public HttpStatusCode SendOrder(IEnumerable<PartManager> parts ,string zipPath, string jobNumber,  bool cancelled=false)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            StringContent entity = new StringContent(PartsToOrderBody(parts));
            StringContent zipFileName = new StringContent(System.IO.Path.GetFileName(zipPath));
            StringContent wasCancelled = new StringContent(cancelled.ToString());
            StringContent CADnumber = new StringContent(jobNumber);

            form.Add(entity, "entity");
            form.Add(zipFileName, "zipName");
            form.Add(wasCancelled, "wasCancelled");
            form.Add(CADnumber, "CADNumber");

            using (HttpClient client = new HttpClient())
            {
                // PostAsync resolves the relative path against this base, so if the base does not
                // end in a slash, its last path segment is replaced.
                client.BaseAddress = new Uri(SettingsManager.REST_SERVICE_URL);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", verificationToken);


                Task<HttpResponseMessage> response = client.PostAsync("api/file/postorder", form);
                try
                {
                    response.Wait();
                }
                catch (Exception exception)
                {
                    ExceptionHandlingUtils.HandleWaitExceptions(exception);
                    // A cancelled send stays silent when the network fails, but both cases return
                    // BadRequest.
                    if (!cancelled)
                    {
                        Eto.Forms.MessageBox.Show("Server does not respond, please check your connection.");
                    }

                    return HttpStatusCode.BadRequest;
                }
                // Whatever status the server sends, success or not, is passed back unchanged.
                return response.Result.StatusCode;
            }
        }

        /// <summary>
        /// Parts with no alloy code are left out, so the JSON array can be shorter than parts. For
        /// example, three parts with one null code give two items. Mesh, image, weight and bounding
        /// box are not sent.
        /// </summary>
        private string PartsToOrderBody(IEnumerable<PartManager> parts)
        {
            List<ElleVel.Models.QuotationPartModel> quoteItems = new List<ElleVel.Models.QuotationPartModel>();
            foreach (PartManager part in parts)
            {
                if (part.Alloys_Code == null)
                {
                    continue;
                }
                quoteItems.Add(new ElleVel.Models.QuotationPartModel
                {
                    AlloysCode = part.Alloys_Code,
                    Volume = part.Volume,
                    Price = part.Price,
                    Quantity = part.QTY,
                    PrintFee = part.PrintFee,
                    Comment = part.Comment
                });
            }
            string body = JsonConvert.SerializeObject(quoteItems);
            return body;
        }


        /// <summary>
        /// A non-success status yields null, while a network error propagates as an exception to
        /// the awaiting caller. No message is shown in either case.
        /// </summary>
        public async Task<Eto.Drawing.Image> GetRandomImageForScreen(ApplicableScreen screenID)
        {
         
            Eto.Drawing.Bitmap image = null;

            using (var client = new HttpClient())
            {
             
                // The integer value of the enum goes into the query string, so Upload gives
                // ?screenID=4.
                var response = await client.GetAsync(SettingsManager.REST_SERVICE_GET_IMAGE + "?screenID="+(int)screenID);
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                    
                }
                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    image = new Eto.Drawing.Bitmap(stream);
                }
            }
            return image;
        }

        #endregion

        #region member properties
        /// <summary>
        /// Starts empty and is replaced only by the body of a successful login response.
        /// </summary>
        private string verificationToken = string.Empty;
        #endregion
    }
}
