using Android.Webkit;
using Newtonsoft.Json.Linq;

namespace SelleDor
{
    public partial class WebFragment
    {
        partial class retrieveJSONCallback
        {
            /// <summary>
            /// The web view answers JSON-encoded; a script that returned JSON text is handed on as that text.
            /// </summary>
            public void OnReceiveValue(Java.Lang.Object value)
            {
                JToken result = JToken.Parse(value.ToString());
                completion(result.Type == JTokenType.String ? (string)result : value.ToString());
            }
        }

        partial class getJavascriptResultCallback
        {
            public void OnReceiveValue(Java.Lang.Object value)
            {
                completion(value == null ? null : value.ToString());
            }
        }
    }

    public partial class JavascriptResult
    {
        public void OnReceiveValue(Java.Lang.Object value)
        {
            Result = value == null ? null : value.ToString();
        }
    }
}
