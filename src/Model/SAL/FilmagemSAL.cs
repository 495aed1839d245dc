/*
 * Wraps HTTP calls to the web service. WSPost sends a JSON body with RestSharp and a 60-second
 * read/write timeout, and WSGet does a plain GET with HttpWebRequest. Both return the response
 * body as a string. Any exception is caught and its message is returned in place of a body, so
 * callers receive text either way and tell errors apart by content.
 */
using Newtonsoft.Json.Linq;
using RestSharp;
using System.IO;
using System.Net;
using System.Text;

namespace Filmagem.Model.SAL
{
  public class FilmagemSAL
  {
    private RestRequest CriarRequisicao(string body, string urlHost)
    {
      var request = new RestRequest(Method.POST);
      request.AddHeader("Content-Type", "application/json");
      request.AddHeader("Accept", "*/*");
      request.AddHeader("Cache-Control", "no-cache");
      // The Host header is set only when a UrlHost value is given; otherwise the header follows
      // the URL.
      if (!string.IsNullOrEmpty(urlHost))
        request.AddHeader("Host", urlHost);
      request.AddHeader("Accept-Encoding", "gzip, deflate, br");
      // Length counts UTF-8 bytes, not characters, so a body holding one 'ç' counts it as 2.
      request.AddHeader("Content-Length", Encoding.UTF8.GetByteCount(body).ToString());
      request.AddHeader("Connection", "keep-alive");
      request.AddJsonBody(body);
      request.ReadWriteTimeout = 60000;
      return request;
    }

    public string WSPost(string url, string body, string urlHost)
    {
      try
      {
        RestClient client = DefinirCliente(url);
        RestRequest request = CriarRequisicao(body, urlHost);
        return EnviarPost(client, request);
      }
      catch (System.Exception ex)
      {
        return ex.Message;
      }
    }

    private static string EnviarPost(RestClient client, RestRequest request)
    {
      IRestResponse response = client.Execute(request);
      // An HTTP error status does not throw here, so its body comes back like a normal reply.
      return response.Content.ToString();
    }

    private RestClient DefinirCliente(string url)
    {
      RestClient client = new RestClient(url);
      client.ReadWriteTimeout = 60000;
      return client;
    }

    public string WSGet(string requisicao)
    {
      try
      {
        using (WebResponse resposta = ExecutarGET(requisicao))
        {
          return ObterResposta(resposta);
        }
      }
      catch (System.Exception ex)
      {
        return ex.Message;
      }
    }

    private string ObterResposta(WebResponse resposta)
    {
      // The reader and stream are closed here, and the using in WSGet disposes the response
      // afterwards.
      Stream dataStream = resposta.GetResponseStream();
      StreamReader reader = new StreamReader(dataStream);
      string responseFromServer = reader.ReadToEnd();
      reader.Close();
      dataStream.Close();
      return responseFromServer;
    }

    private WebResponse ExecutarGET(string requisicao)
    {
      HttpWebRequest request = WebRequest.CreateHttp(requisicao);
      request.Method = "GET";
      // GetResponse throws on 4xx and 5xx status codes, and WSGet returns that exception's
      // message.
      return request.GetResponse();
    }
  }
}
