
/*
 * Interface with a cookie getter plus connect and disconnect operations.
 */
namespace bramerio.SDK
{
    public interface IController
    {
        int GetCookie();
        void Connect();
        void Disconnect();
    }
}
