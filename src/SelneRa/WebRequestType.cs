/*
 * HTTP method of a web request: POST (0) or GET (1).
 */
namespace SelneRa
{
    public enum WebRequestType
    {
        POST,
        GET
    }
}
