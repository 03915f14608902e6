/*
 * Holds one HttpClient, which the static constructor creates on first use of the class, shared by
 * every caller.
 */
using System.Net.Http;

namespace LorreVex.Report.API.Application
{
    // SocketFinalizerを発生させないように各テスト間でHttpClientのインスタンスを共有するために使用する。
    // 参考記事：https://stackoverflow.com/questions/67548518/solving-socket-not-closed-in-xunit-test
    public static class HttpClientHolder
    {
        public static HttpClient HttpClient { get; }

        static HttpClientHolder()
        {
            HttpClient = new HttpClient();
        }
    }
}
