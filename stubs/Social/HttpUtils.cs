// Stand-in for the social-integration SDK (IntegrationData.HttpUtils): the answer of a network API call.
using UnityEngine;

namespace IntegrationData
{
    public class HttpUtils
    {
        public enum HttpResponseType
        {
            Success,
            Fail
        }

        public class HttpResponse
        {
            public HttpResponseType Type;
            public WWW www;
        }
    }
}
