/*
 * Exposes only the identifier of a session.
 */
namespace Scada.WebEngine.WebLogic
{
    public interface ISession
    {
        string SessionId { get; }
    }
}
