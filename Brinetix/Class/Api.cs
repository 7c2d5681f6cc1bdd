/*
 * Posts JSON requests to a remote user service and turns the replies into simple results. Each
 * public method serializes its request object, sends it through ApiQuery to a method name appended
 * to the shared base URL, and reads the returned JObject's Success flag; LoginCheck and ForgotPass
 * also read the Result array. ApiQuery handles all user feedback, showing popups when there is no
 * internet, when the server reports an error message and when an exception occurs, and returns
 * null in each case. The public methods swallow their own exceptions and fall back to defaults, so
 * callers get false or an empty model instead of an error.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brinetix.Model;
using Brinetix.PopupPage;

namespace Brinetix.Class
{
    //-----------------------------------------------------------------------------------------
    // Apinin Bütün işlemleri buana api sınıfından çekip kullanıyoruz.
    //-----------------------------------------------------------------------------------------
    //-----------------------------------------------------------------------------------------
    //Api 443-port (https)
    //Client is the primary class used to send HTTP requests and receive HTTP response messages from a resource identified by a URI.
    //-----------------------------------------------------------------------------------------
    public class Api
    {
        //Api url(adres)
        public static string URL = "https://service.example/api/Default/";

        //Api Client.
        private static readonly HttpClient Client = new HttpClient();
        
        //Query Metod
        //Bu metoda gönderilen veriler apiye iletilir.
        //Apinin döndürdüğü cevap döner, hata varsa null döner.
        //uri = Seçilen Api metodu.
        //json = Request
        private static async Task<JObject> ApiQuery(string uri, string json)
        {
            JObject response = new JObject();

            try
            {
                // No request is sent when offline, and the caller gets null, the same value as for
                // a server failure, so only the popup tells the two cases apart.
                if (!App.Instance.CheckInternet())
                {
                    App.Instance.ShowPopup(new CustomAlert(AlertType.Error, "İnternet erişimi sağlanamadı."));
                    return null;
                }

                // The method name is appended directly to URL, so URL has to keep its trailing
                // slash for "LoginCheck" to become a separate path segment.
                var url = new Uri(URL + uri);


                // A blank or whitespace json leaves the content null, so the POST goes out with no
                // body.
                StringContent httpContent = null;
                if (!string.IsNullOrWhiteSpace(json))
                {
                    httpContent = new StringContent(json, Encoding.UTF8, "application/json");
                }

                var postResponse = await Client.PostAsync(url, httpContent);
                // A non-success status returns null without any popup, unlike the offline and
                // exception paths.
                if (postResponse.IsSuccessStatusCode)
                {
                    //Veri akışını okumak için get (API BAŞARILI CEVAP DÖNERSE)
                    using (Stream stream = await postResponse.Content.ReadAsStreamAsync())
                    {
                        using (var sr = new StreamReader(stream))
                        {
                            JObject res = JObject.Parse(sr.ReadToEnd());
                            JToken err = res["Error"];
                            string errorm = "";
                            // Only the last entry's Message survives the loop: with errors whose
                            // messages are "A" then "B", the popup shows "B".
                            foreach (JToken error in err)
                            {
                                errorm = error["Message"].Value<string>();
                            }

                            //Hatalı giriş varsa ekrana popup çıkart.
                            if (!string.IsNullOrEmpty(errorm))
                            {
                                // Any non-empty server message turns the whole reply into null,
                                // even if the body also carries a Result.
                                response = null;
                                App.Instance.ShowPopup(new CustomAlert(AlertType.Warning, errorm));
                            }
                            else //apiden gelen sonucu response(cevap) parametresine yolladık.
                                response = res;
                           

                        }

                    }

                }
                else
                {
                    //Veri okunmadığı durumda response alanını null olarak gönder.
                    response = null;
                }

                return response;
            }
            catch
            {
                // Network failures, unparseable bodies and any other exception inside the try end
                // here with the same generic connection popup.
                App.Instance.ShowPopup(new CustomAlert(AlertType.Error, "Sunucuya bağlanılamadı, lütfen tekrar deneyiniz."));
                return null;
            }

        }

        //Kullanıcı Giriş kontrolü yapılır.
        public static async Task<bool> LoginCheck(RequestUsersModel req)
        {
           


            // Success defaults to false, and that is what the method returns when the query fails
            // or throws before the flag is read.
            ApiResponse<ModelUsers> ApiResponse = new ApiResponse<ModelUsers>();

            //veritabanındaki kullanıcı verilerini eşlememizi sağlayan sınıf.
            ModelUsers modelUser = new ModelUsers();

            try
            {
                // Serialization runs on the thread pool, which keeps the calling thread free while
                // the request object is converted.
                var requestJson = await Task.Run(() => { return JsonConvert.SerializeObject(req); });

                var jRes = await ApiQuery("LoginCheck", requestJson);

                if (jRes != null)
                {
                    // Success is read before Result is walked, so an exception while mapping
                    // fields still returns the server's flag, with a partly filled user.
                    var res = jRes["Result"];

                    //Api den gelen sonuc bilgisini ApiResponse.Success değişkenine aktarıyoruz.
                    ApiResponse.Success = jRes["Success"].Value<bool>();

                    //Api den gelen kullanıcı verilerini eşledik.
                    foreach (var r in res)
                    {
                        // Each element overwrites the same model, so when Result holds several
                        // users the last one is kept.
                        modelUser.id = r["id"].Value<int>();
                        modelUser.username = r["username"].Value<string>();
                        modelUser.password = r["password"].Value<string>();
                        modelUser.email = r["email"].Value<string>();
                        modelUser.phone = r["phone"].Value<string>();
                        modelUser.ipadress = r["ipadress"].Value<string>();
                        modelUser.name = r["name"].Value<string>();
                        modelUser.surname = r["surname"].Value<string>();
                        // A missing or unconvertible birthday token throws here, and the mapping
                        // stops at this point.
                        modelUser.birthday = r["birthday"].Value<DateTime>();
                    }
                }
            }
            catch (Exception)
            {
  

            }

            // The shared user model is replaced on every call. When the query failed or Result was
            // empty, it gets an empty model with id 0 and null strings.
            App.Instance.usersModel = modelUser;

            return ApiResponse.Success;
        }

        /// <summary>
        /// Returns only the server's Success flag, which is false when ApiQuery returned null or
        /// anything threw.
        /// </summary>
        public static async Task<bool> RegisterControl(ModelUsers req)
        {
            ApiResponse<ModelUsers> ApiResponse = new ApiResponse<ModelUsers>();

            try
            {
                var requestJson = await Task.Run(() => { return JsonConvert.SerializeObject(req); });

                var jRes = await ApiQuery("RegisterControl", requestJson);

                if (jRes != null)
                {
                      ApiResponse.Success = jRes["Success"].Value<bool>();
                }
            }
            catch (Exception)
            {
            }
            return ApiResponse.Success;
        }

        /// <summary>
        /// Returns the whole response so that callers can read the recovered username, password and
        /// email from Data.
        /// </summary>
        public static async Task<ApiResponse<ModelUsers>> ForgotPass(ModelUsers req)
        {
            ApiResponse<ModelUsers> ApiResponse = new ApiResponse<ModelUsers>();

            //veritabanındaki kullanıcı verilerini eşlememizi sağlayan sınıf.
            ModelUsers modelUser = new ModelUsers();

            try
            {
                var requestJson = await Task.Run(() => { return JsonConvert.SerializeObject(req); });

                var jRes = await ApiQuery("ForgotPass", requestJson);

                if (jRes != null)
                {
                    var res = jRes["Result"];

                    //Api den gelen sonuc bilgisini ApiResponse.Success değişkenine aktarıyoruz.
                    ApiResponse.Success = jRes["Success"].Value<bool>();

                    //Api den gelen kullanıcı verilerini eşledik.
                    foreach (var r in res)
                    {                
                        // Only these three fields are copied, and the model's other properties
                        // keep their defaults.
                        modelUser.username = r["username"].Value<string>();
                        modelUser.password = r["password"].Value<string>();
                        modelUser.email = r["email"].Value<string>();

                    }
                    // Data is set only after the whole Result has been mapped, so a null reply or
                    // a mapping exception leaves it null.
                    ApiResponse.Data = modelUser;
                }
            }
            catch (Exception)
            {


            }

            return ApiResponse;
        }


        /// <summary>
        /// Uses the same contract as RegisterControl: it returns false on a null reply or an
        /// exception.
        /// </summary>
        public static async Task<bool> userAdd(ModelUsers req)
        {
            ApiResponse<ModelUsers> ApiResponse = new ApiResponse<ModelUsers>();

            try
            {
                var requestJson = await Task.Run(() => { return JsonConvert.SerializeObject(req); });

                var jRes = await ApiQuery("userAdd", requestJson);

                if (jRes != null)
                {
                    ApiResponse.Success = jRes["Success"].Value<bool>();
                }
            }
            catch (Exception)
            {
            }
            return ApiResponse.Success;
        }

        /// <summary>
        /// Returns the Success flag only, and App.Instance.usersModel is not refreshed here.
        /// </summary>
        public static async Task<bool> UserUpdate(ModelUsers req)
        {
            ApiResponse<ModelUsers> ApiResponse = new ApiResponse<ModelUsers>();

            try
            {
                var requestJson = await Task.Run(() => { return JsonConvert.SerializeObject(req); });

                var jRes = await ApiQuery("UserUpdate", requestJson);

                if (jRes != null)
                {
                    //Api den gelen sonuc bilgisini ApiResponse.Success değişkenine aktarıyoruz.
                    ApiResponse.Success = jRes["Success"].Value<bool>();
                }
            }
            catch (Exception)
            {
            }

            return ApiResponse.Success;
        }

    }
}
