/*
 * Interface for handling an incoming GameSparks script message as a request.
 */
using GameSparks.Api.Messages;

namespace BRADADEX.WebService {
    public interface IRequest {
        void HandleRequest(ScriptMessage message);
    }
}
